/*
 * Sets a UI Text's colour and can make it blink between that colour and yellow.
 */
using UnityEngine;
using UnityEngine.UI;

public class PoppingTextScript : MonoBehaviour {

    private Text textComponent;
    private bool _blink;
    private Color _blinkColor = new Color(1, 1, 0);
    private Color _color;
    private float _lastBlink;
    private bool _blinking;
        
    void Update()
    {
        if (_blink)
        {
            // Toggles at most once per frame and resets to zero, so time beyond 0.1 s in a long
            // frame is dropped.
            _lastBlink = _lastBlink + Time.deltaTime;
            if (_lastBlink >= 0.1f)
            {
                // _blinking starts false, so the first toggle, 0.1 s after blinking starts, shows
                // the blink colour.
                textComponent.color = _blinking ? _color : _blinkColor;
                _blinking = !_blinking;
                _lastBlink = 0f;
            }
        }
    }

    public void SetColor(Color color, bool blink)
    {
        // The Text is looked up here, so SetColor must run before blinking; Update reads
        // textComponent only while _blink is true.
        ResolveComponents();
        _blink = blink;
        _color = color;
        textComponent.color = _color;
    }

    void ResolveComponents()
    {
        textComponent = HypercubeUtils.FindComponent<Text>(gameObject, "Text");
    }
}
