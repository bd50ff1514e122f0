/*
 * Scales the image once, at Awake, by the screen aspect relative to 9:16.
 */
using UnityEngine;

public class FitImageOnScreen : MonoBehaviour {

    void Awake()
    {
        var baseScale = (transform as RectTransform).localScale;
        float screenRatio = (float)Screen.width / Screen.height;
        // Example: 1080x2340 gives 0.4615 / 0.5625 ≈ 0.82, shrinking the image; 1080x1920 gives 1.
        float ratio = screenRatio / (9.0f / 16.0f);
        (transform as RectTransform).localScale = baseScale * ratio;
    }
}
