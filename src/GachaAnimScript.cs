/*
 * Handles side effects of the gacha animation: it lowers the music frequency while active, copies
 * the ambientLight field into the scene lighting, and runs the door shake, torch sound and
 * end-of-animation notification.
 */
using UnityEngine;
using DG.Tweening;

public class GachaAnimScript : MonoBehaviour {
    public AudioSource TorchSound;

    public Transform CameraQuakeRoot;
    public Color ambientLight;

    /// <summary>
    /// Reset to cyan on enable so that the first Update applies the field, unless the field is
    /// exactly cyan.
    /// </summary>
    private Color _lastSetColor = Color.cyan;

    public void OnEnable()
    {
        _lastSetColor = Color.cyan;
        GameManager.Instance.GameView.GamePlay.FadeMusicFrequency(true,3f);
    }

    public void OnDisable()
    {
        GameManager.Instance.GameView.GamePlay.FadeMusicFrequency(false, 0.5f);
    }

    void Update()
    {
        if (ambientLight != _lastSetColor)
        {
            _lastSetColor = ambientLight;
            RenderSettings.ambientLight = ambientLight;
        }
    }

    public void OpenDoor()
    {
        // Only acts while the current state on layer 0 has a positive speed.
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).speed > 0)
        {
            CameraQuakeRoot.DOShakePosition(3f, 0.12f, 10, 90, false, true);
        }
    }

    public void LightTorch()
    {
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).speed > 0)
        {

            TorchSound.Play();
        }
    }

    public void EndOfAnim()
    {
        GameManager.Instance.Gacha.OnGachaDisplayed();
    }
}
