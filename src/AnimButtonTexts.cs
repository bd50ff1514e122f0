/*
 * Moves a button's label between a rest position and a pressed position in response to pointer
 * events, so the text appears pushed in while the button is held. Pointer down moves it to AnimPoz
 * and sets a holding flag. Leaving the button returns it to OriginPoz but keeps the flag, so
 * coming back while still pressed moves it to AnimPoz again. Pointer up clears the flag and
 * restores OriginPoz. No move happens while the button is not interactable or no text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class AnimButtonTexts : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
    public RectTransform TextToAnimate;
    public Button TargetButton;
    bool isHolding = false;

    public Vector2 OriginPoz = Vector2.zero;

    public Vector2 AnimPoz = Vector2.zero;

    void Awake()
    {
        if (TargetButton == null)
            TargetButton = GetComponent<Button>();
    }

    void OnEnable()
    {
        // Clears any hold left from before the object was disabled, so a later pointer enter does
        // not press the label.
        isHolding = false;
        if (TargetButton != null && TargetButton.IsInteractable() && TextToAnimate != null)
        {
            TextToAnimate.anchoredPosition = OriginPoz;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isHolding = true;
        if (TargetButton != null && TargetButton.IsInteractable() && TextToAnimate != null)
        {
            TextToAnimate.anchoredPosition = AnimPoz;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (TargetButton != null && TargetButton.IsInteractable() && TextToAnimate != null)
        {
            TextToAnimate.anchoredPosition = OriginPoz;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isHolding = false;
        if (TargetButton != null && TargetButton.IsInteractable() && TextToAnimate != null)
        {
            TextToAnimate.anchoredPosition = OriginPoz;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TargetButton != null && TargetButton.IsInteractable() && isHolding && TextToAnimate != null)
        {
            TextToAnimate.anchoredPosition = AnimPoz;
        }
    }
}
