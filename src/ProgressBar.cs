/*
 * Sizes a UI RectTransform bar to a fraction of FullWidth and rescales an optional child strip of
 * dents so it spans the full width.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public Transform DentsTransform;
    public float FullWidth = 100;

    private float _numDents = 5;
    /// <summary>
    /// Starting at -1 means any first Value other than -1 triggers a redraw.
    /// </summary>
    private float _value = -1;

    public float NumDents
    {
        get
        {
            return _numDents;
        }
        set
        {
            _numDents = value;
            UpdateVisual();
        }
    }

    public float Value
    {
        get
        {
            return _value;
        }
        set
        {
            // Only a changed value redraws, while setting NumDents always redraws.
            if(_value != value)
            {
                _value = value;
                UpdateVisual();
            }            
        }
    }

    public void UpdateVisual()
    {
        // Value acts as a fraction: FullWidth 100 and Value 0.25 put the right edge 25 units from
        // the left edge.
        float barSize = FullWidth * _value;
        Vector3 newOffsetMax = (transform as RectTransform).offsetMax;
        Vector3 offsetMin = (transform as RectTransform).offsetMin;
        newOffsetMax.x = offsetMin.x + barSize;
        (transform as RectTransform).offsetMax = newOffsetMax;
        if(DentsTransform != null)
        {
            // With FullWidth 100 and 5 dents the scale is 100/320 = 0.3125.
            float newDentWidth = FullWidth / (64 * _numDents);
            DentsTransform.localScale = new Vector3(newDentWidth, 1, 1);

            Vector3 newDentsOffsetMax = (DentsTransform as RectTransform).offsetMax;
            // The strip's width becomes 64 times NumDents units (320 here), which the scale
            // shrinks back to exactly FullWidth.
            newDentsOffsetMax.x = (DentsTransform as RectTransform).offsetMin.x + FullWidth / newDentWidth;
            (DentsTransform as RectTransform).offsetMax = newDentsOffsetMax;
        }

    }

    void Start()
    {

    }

    void Update()
    {

    }
}
