using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This class produces visual effect and sound on button. Attach it to a Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonFXScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region Public Variables

    /// <summary>
    /// Button scale on click
    /// </summary>
    [Tooltip("Only if ScaleDown is selected")]
    [SerializeField]
    private Vector3 _scaleOnClick = new Vector3(0.95f, 0.95f, 1f);

    #endregion Public Variables

    #region Private Variables

    /// <summary>
    /// Button component of the object
    /// </summary>
    [SerializeField]
    private Button _button;

    /// <summary>
    /// Target GO that has to have the visual effect. 
    /// </summary>
    [Tooltip("Default on Button -> targetGraphic")]
    [SerializeField]
    private GameObject _targetGO;

    /// <summary>
    /// What visual effect has to be applied to the button
    /// </summary>
    [SerializeField]
    private VisualEffect _visualEffect;

    /// <summary>
    /// Button path on the sound manager
    /// </summary>
    [SerializeField]
    private string _soundPathEffect = "Sound/SoundFX/button_click";

    /// <summary>
    /// Button initial scale
    /// </summary>
    private Vector3 _initialScale;

    /// <summary>
    /// Has an input down happened on this button
    /// </summary>
    private bool pointerWasDown = false;

    #endregion Private Variables

    #region MonoBehaviour Functions

    /// <summary>
    /// Initializing the needed values
    /// </summary>
    private void Start()
    {
        ResolveComponents();
        pointerWasDown = false;
        // The resting scale is captured once here, and pointer-up always returns to it.
        _initialScale = _targetGO.transform.localScale;
        _button.onClick.AddListener(PlaySound);
    }

    private void ResolveComponents()
    {
        if (_button == null)
            _button = GetComponent<Button>();
        if (_targetGO == null)
        {
            _targetGO = _button.targetGraphic.gameObject;
        }
    }
    #endregion MonoBehaviour Functions

    #region Helper Functions

    /// <summary>
    /// Applying the transform change on pointer down
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        ResolveComponents();

        // Disabled buttons get no press effect and do not mark a press.
        if (!_button.IsInteractable())
            return;

        pointerWasDown = true;

        switch (_visualEffect)
        {
            case VisualEffect.ScaleDown:
                _targetGO.transform.DOScale(_scaleOnClick, 0.05f).SetEase(Ease.OutQuad);
                break;
            case VisualEffect.Identitiy:
            default:
                break;
        }
    }

    /// <summary>
    /// Applying the transform change on pointer up
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        ResolveComponents();

        if (!_button.IsInteractable())
            return;

        switch (_visualEffect)
        {
            case VisualEffect.ScaleDown:
                _targetGO.transform.DOScale(_initialScale, 0.05f).SetEase(Ease.OutQuad);
                break;
            case VisualEffect.Identitiy:
            default:
                break;
        }

        // A mouse release this frame clears the flag in Update instead; otherwise, as with touch,
        // it is cleared here.
        if (!Input.GetMouseButtonUp(0))
            pointerWasDown = false;
    }

    private void Update()
    {
        if (pointerWasDown && Input.GetMouseButtonUp(0))
        {
            pointerWasDown = false;
        }
    }

    /// <summary>
    /// Playing the sound on the sound managager
    /// </summary>
    public void PlaySound()
    {
        if (!_button.IsInteractable())
            return;

        if (string.IsNullOrEmpty(_soundPathEffect))
            // Its null when assets are not reloaded.
            _soundPathEffect = "Sound/SoundFX/button_click";

        // The sound plays on click, not on press, so a press dragged off the button makes no
        // sound.
        SoundManager.instance.PlaySound(_soundPathEffect);
    }

    #endregion Helper Functions
}
