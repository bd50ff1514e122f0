/*
 * Gives a Text component SubstituteFont whenever its text contains any listed character and
 * PrefferedFont otherwise, rechecking on every frame where the text changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontAdapter : MonoBehaviour {
    public Font PrefferedFont;
    public Font SubstituteFont;

    /// <summary>
    /// Starts null, so the first Update with any text applies a font.
    /// </summary>
    private string _prevText;


    private Text _text;


    private void Awake()
    {
        _text = gameObject.GetComponent<Text>();
    }

    private void Update()
    {
        if (_text.text != _prevText)
        {
            Apply();
        }
    }

    internal void Apply()
    {
        // Fetched again so Apply also works when called before Awake.
        _text = gameObject.GetComponent<Text>();
        _prevText = _text.text;
        var preffered = true;
        foreach (var c in _prevText)
        {
            switch (c)
            {
                case 'š':
                case 'ø':
                case 'æ':
                case 'å':
                case 'ý':
                case 'ş':
                case 'İ':
                    preffered = false;
                    break;
            }

            if (!preffered) break;
        }

        _text.font = preffered ? PrefferedFont : SubstituteFont;
    }
}
