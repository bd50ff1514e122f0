/*
 * Shrinks a UI Text's font size, between MinSize and MaxSize, until its preferred width or height
 * fits its RectTransform. The largest fitting size is found by binary search. Sizing runs on Start
 * and again on each later enable. The static helpers resize every fitted Text under a root, or
 * only switch unfitted ones to the local font.
 */
using UnityEngine;
using ABC;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BestFitStaticFont : MonoBehaviour
{
    /// <summary>
    /// OnEnable runs before Start on first activation, so this flag leaves that first sizing to
    /// Start.
    /// </summary>
    bool _hasStarted = false;
    Text _text;
    public FittingType FitType = FittingType.FitWidth;

    public int MinSize = 10;
    public int MaxSize = 30;

    void Start()
    {
        UpdateSize();
        _hasStarted = true;
    }

    public void UpdateSize()
    {
        if (_text == null)
            _text = GetComponent<Text>();

        // The font is switched before any measuring, because preferred sizes are read from the
        // Text as it currently is.
        HypercubeUtils.SwitchToLocalFont(_text);
        // Start at 100% font size
        _text.fontSize = MaxSize;

        RectTransform localTransform = (RectTransform)transform;
        if (FitType == FittingType.FitWidth)
        {
            FitWidth(localTransform);
        }
        else if (FitType == FittingType.FitHeight)
        {
            FitHeight(localTransform);
        }
        else // If width doesnt work, use height
        {
            // With overflow on, preferredWidth is the single-line width, so the width fit is tried
            // first.
            _text.horizontalOverflow = HorizontalWrapMode.Overflow;
            FitWidth(localTransform);

            float maxWidth = localTransform.rect.width;
            // Even the width fit is too wide, so wrapping is allowed and the height decides
            // instead.
            if (_text.preferredWidth > maxWidth)
            {
                _text.horizontalOverflow = HorizontalWrapMode.Wrap;
                // Wrapped text may fit larger than the width's fit, so the height search starts
                // again from the maximum.
                _text.fontSize = MaxSize;
                FitHeight(localTransform);
            }
        }
    }

    private void FitHeight(RectTransform localTransform)
    {
        int maxTry = 0;
        float textRectHeight = localTransform.rect.height;
        // Text that fits at MaxSize skips the search and keeps MaxSize.
        if (_text.preferredHeight > textRectHeight)
        {
            int iMin = MinSize;
            int iMax = MaxSize;

            while (iMin < iMax)
            {
                maxTry++;
                // The loop stops after 1000 passes, logs a warning and keeps the current iMin.
                if (maxTry > 1000)
                {
                    Debug.LogWarning("Huge calculations in width");
                    break;
                }
                // The midpoint rounds up so that iMin = mid always narrows the range; rounding
                // down would loop once iMax = iMin + 1. With 10..30: 20 fits gives 20..30, then 25
                // too tall gives 20..24, and so on.
                int mid = (iMax + iMin + 1) / 2;
                _text.fontSize = mid;
                float preferredHeight = _text.preferredHeight;
                if (preferredHeight > textRectHeight)
                {
                    iMax = mid - 1;
                }
                else
                {
                    iMin = mid;
                }
            }
            // This is the largest size found to fit. If none fits, it is MinSize, which is never
            // itself measured.
            _text.fontSize = iMin;
        }
    }

    private void FitWidth(RectTransform localTransform)
    {
        float maxWidth = localTransform.rect.width;
        int maxTry = 0;
        if (_text.preferredWidth > maxWidth)
        {
            int iMin = MinSize;
            int iMax = MaxSize;

            while (iMin < iMax)
            {
                maxTry++;
                if (maxTry > 1000)
                {
                    Debug.LogWarning("Huge calculations in height");
                    break;
                }
                // Same search as FitHeight, but measured against the rect's width.
                int mid = (iMax + iMin + 1) / 2;
                _text.fontSize = mid;
                float prefWidth = _text.preferredWidth;
                if (prefWidth > maxWidth)
                {
                    iMax = mid - 1;
                }
                else
                {
                    iMin = mid;
                }
            }
            _text.fontSize = iMin;
        }
    }

    void OnEnable()
    {
        if (_hasStarted)
        {
            UpdateSize();
        }
    }

    public static void UpdateFontSizes(GameObject root)
    {
        // Passing true includes inactive children, so hidden texts are updated as well.
        Text[] texts = root.GetComponentsInChildren<Text>(true);
        if (texts == null) return;

        foreach (Text text in texts)
        {
            BestFitStaticFont fit = text.GetComponent<BestFitStaticFont>();
            if (fit != null)
            {
                fit.UpdateSize();
            }
            else
            {
                HypercubeUtils.SwitchToLocalFont(text);
            }
        }
    }
    public static void UpdateFontSize(Text text)
    {
        BestFitStaticFont fit = text.GetComponent<BestFitStaticFont>();
        if (fit == null) return;
        fit.UpdateSize();
    }

}
