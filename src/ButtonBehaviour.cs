/*
 * Adds press feedback and a disabled look to a UI button. Pressing an interactable button can play
 * a click sound and tweens TargetGO to ScaleOnClick over 0.05 s; releasing it tweens back to the
 * scale captured in Start. The Interactable setter toggles the Button and, only when the value
 * really changes, swaps Image materials across TargetGO's whole hierarchy and sets the label's
 * alpha to 1 or 0.5.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Material DisabledMaterial;
    public bool PlayClickSound = true;
    public bool AnimatedPressed = true;
    public Vector3 ScaleOnClick = new Vector3(0.95f, 0.95f, 1f);
    public Button TargetBtn;
    public GameObject TargetGO;
    public Text ButtonText;
    public bool AllowAlphaText = true;
    public bool AllowGreying = true;

    Vector3 _initialScale;

    void Start()
    {
        if (TargetBtn == null)
            TargetBtn = GetComponent<Button>();
        if (TargetGO == null)
            TargetGO = gameObject;
        // Captured once, so each release tween returns to the authored scale rather than to a
        // mid-tween value.
        _initialScale = (TargetGO.transform as RectTransform).localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!TargetBtn.IsInteractable())
            return;
        if (PlayClickSound)
        {
            SoundManager.instance.PlayClicSound();
        }
        if (AnimatedPressed)
        {
            TargetGO.transform.DOScale(ScaleOnClick, 0.05f).SetEase(Ease.OutQuad);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!TargetBtn.IsInteractable())
            return;
        // Runs even when AnimatedPressed is false; the down handler then did not scale, so this
        // tween only reasserts the initial scale.
        TargetGO.transform.DOScale(_initialScale, 0.05f).SetEase(Ease.OutQuad);
    }

    public bool Interactable
    {
        get { return TargetBtn.interactable; }
        set
        {
            // These fallbacks repeat Start's because the setter can be called before Start has
            // run.
            if (TargetBtn == null)
                TargetBtn = GetComponent<Button>();
            if (TargetGO == null)
                TargetGO = gameObject;
            // Setting the same value twice does nothing, so the material walk runs only on a real
            // change.
            if (value != TargetBtn.interactable)
            {
                TargetBtn.interactable = value;
                var img = TargetGO.GetComponent<Image>();
                if (AllowGreying && img != null)
                    img.material = value ? null : DisabledMaterial;
                if (AllowAlphaText && ButtonText != null)
                {
                    var color = ButtonText.color;
                    color.a = value ? 1f : 0.5f;
                    ButtonText.color = color;
                }
                // The walk starts at TargetGO itself, so its own Image is assigned again along
                // with every descendant's.
                if (AllowGreying)
                    ChangeMaterial(TargetGO.transform, value ? null : DisabledMaterial);

            }
        }
    }

    /// <summary>
    /// Depth-first walk that gives every Image on trans and below it the same material.
    /// </summary>
    private void ChangeMaterial(Transform trans, Material mat)
    {
        var img = trans.GetComponent<Image>();
        if (img != null)
        {
            img.material = mat;
        }
        if (trans.childCount > 0)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                ChangeMaterial(trans.GetChild(i), mat);
            }
        }
    }

}
