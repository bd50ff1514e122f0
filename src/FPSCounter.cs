using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows on its Text the frames per second measured over each interval of real time, so a paused
/// game (time scale 0) is still measured.
/// </summary>
[RequireComponent(typeof(Text))]
public class FPSCounter : MonoBehaviour
{
    public float UpdateInterval = 0.5f;

    private Text _text;
    private int _frames;
    private float _elapsed;

    void Awake()
    {
        _text = GetComponent<Text>();
    }

    void Update()
    {
        _frames++;
        _elapsed += Time.unscaledDeltaTime;
        if (_elapsed >= UpdateInterval)
        {
            _text.text = Mathf.RoundToInt(_frames / _elapsed) + " FPS";
            _frames = 0;
            _elapsed = 0f;
        }
    }
}
