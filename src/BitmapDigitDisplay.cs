/*
 * Draws a number or short string as a row of sprite Images, one pooled child per character, with
 * an optional EndingSprite at the right end. Setting Value or TextValue rebuilds the row. Holders
 * are filled from the last character backward and sized as sprite rect times Scale. They are then
 * positioned within the parent's width according to Alignement. GetDisplayedDigits hands out the
 * active holders in that right-to-left order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BitmapDigitDisplay : MonoBehaviour {
	public Sprite[] Digits;
    public List<SpecialCharacterSprite> SpecialChars;
	
	public Sprite EndingSprite;
	public TextAlignment Alignement;
	public float Spacing;
	public bool DisplayOnSet = true;
	
	public float Scale = 10;
	public int MaxDigits = 8;
    public int TrailingZeros = 3;
    /// <summary>
    /// Starting at int.MinValue makes the first ordinary Value assignment differ, so it triggers a
    /// rebuild.
    /// </summary>
    private long _value = int.MinValue;

    int _displayedDigits = 0;
    private string _textValue = string.Empty;
    /// <summary>
    /// If this array is already set, Awake creates nothing and the existing holders are used.
    /// </summary>
    public DigitDisplayer[] _digitHolders;

    void Awake()
    {
        if (_digitHolders == null)
        {
            _digitHolders = new DigitDisplayer[MaxDigits];
            for (int i = 0; i < MaxDigits; i++)
            {
                // Each holder is an inactive child with an Image. Later rebuilds only reuse and
                // reactivate these children.
                GameObject copy = new GameObject("digit" + i, typeof(Image));
                copy.transform.parent = gameObject.transform;
                copy.SetActive(false);
                copy.transform.localScale = Vector3.one;
                _digitHolders[i] = new DigitDisplayer();
                _digitHolders[i].Obj = copy;
            }
        }
    }
    public long Value
    {
        get
        {
            return _value;
        }
        set
        {
            if (value != _value)
            {
                _value = value;
                _textValue = _value.ToString();
                // Left-pads with zeros to at least TrailingZeros characters. With 3, the value 7
                // shows "007", while 1234 is unchanged.
                while (_textValue.Length < TrailingZeros)
                {
                    _textValue = "0" + _textValue;
                }
                UpdateDigits();
            }
        }
    }

    public string TextValue
    {
        get { return _textValue; }
        set
        {
            if (_textValue != value)
            {
                _textValue = value;
                UpdateDigits();
            }
        }
    }


    void UpdateDigits()
    {
        // The setters can run before Awake, so the holders are created on demand here.
        if (_digitHolders == null)
            Awake();

        foreach (DigitDisplayer digitHolder in _digitHolders)
        {
            digitHolder.Obj.SetActive(false);
        }

        _displayedDigits = 0;
        float width = 0;

        // Add Ending sprite first
        if (EndingSprite != null)
        {
            // When there is an ending sprite, it takes holder 0, which is always placed rightmost.
            GameObject digitCopy = _digitHolders[_displayedDigits].Obj;
            RectTransform copyRect = digitCopy.transform as RectTransform;
            Image image = digitCopy.GetComponent<Image>();
            image.sprite = EndingSprite;
            _digitHolders[_displayedDigits].Width = EndingSprite.rect.width * Scale;
            digitCopy.SetActive(true);
            image.SetNativeSize();
            copyRect.sizeDelta = new Vector2(EndingSprite.rect.width * Scale, EndingSprite.rect.height * Scale);
            width += _digitHolders[_displayedDigits].Width;
            _displayedDigits++;
        }

        // Add value
        for (int i = _textValue.Length - 1; i >= 0; i--)
        {
            GameObject digitCopy = _digitHolders[_displayedDigits].Obj;
            RectTransform copyRect = digitCopy.transform as RectTransform;
            Image image = digitCopy.GetComponent<Image>();
            // Characters are read from the end of the string, so holder order runs right to left.
            Sprite toDisplay = GetSpriteOfChar(_textValue[i]);
            image.sprite = toDisplay;
            _digitHolders[_displayedDigits].Width = toDisplay.rect.width * Scale;
            digitCopy.SetActive(true);

            image.SetNativeSize();

            copyRect.sizeDelta = new Vector2(toDisplay.rect.width * Scale, toDisplay.rect.height * Scale);
            width += _digitHolders[_displayedDigits].Width;
            _displayedDigits++;
            // When the holders run out, the remaining leading characters are dropped. With
            // MaxDigits 8 and an ending sprite, only the rightmost 7 characters show.
            if (_displayedDigits >= _digitHolders.Length) break;
        }


        RectTransform parent = (gameObject.transform as RectTransform);
        float size = parent.rect.width;
        // xOffset is half the parent's width, the distance from its centre to either edge.
        float xOffset = size / 2;
        float xLocation = 0;
        if (Alignement == TextAlignment.Right || Alignement == TextAlignment.Center)
        {
            if (Alignement == TextAlignment.Right)
                xLocation = xOffset;
            else
            {
                // Center counts the gaps into the total width and starts at half of it. Two
                // 20-wide sprites with Spacing 5 give 45, so their centres land at 12.5 and -12.5.
                width += (_displayedDigits - 1) * Spacing;
                xLocation = width / 2;
            }

            for (int i = 0; i < _displayedDigits; i++)
            {
                if (i != 0)
                    xLocation -= Spacing;
                GameObject currentDigit = _digitHolders[i].Obj;
                RectTransform digitTransform = (currentDigit.transform as RectTransform);
                // anchoredPosition places each sprite's centre, so half its width is taken off
                // before stepping left past it.
                digitTransform.anchoredPosition = new Vector2(xLocation - _digitHolders[i].Width / 2, 0);
                xLocation -= _digitHolders[i].Width;
            }
        }
        else if (Alignement == TextAlignment.Left)
        {
            xLocation = xOffset * -1;
            // Left walks the holders in reverse, so the first character starts at the left edge.
            for (int i = _displayedDigits - 1; i >= 0; i--)
            {
                if (i != _displayedDigits - 1)
                    xLocation += Spacing;
                GameObject currentDigit = _digitHolders[i].Obj;
                RectTransform digitTransform = (currentDigit.transform as RectTransform);
                digitTransform.anchoredPosition = new Vector2(xLocation + _digitHolders[i].Width / 2, 0);
                xLocation += _digitHolders[i].Width;
            }
        }
    }


    private Sprite GetSpriteOfChar(char character)
    {
        // Digit characters index Digits by their value, so Digits must hold the sprites for 0 to 9
        // in that order.
        if (char.IsDigit(character))
            return Digits[character - '0'];

        foreach (var specialchar in SpecialChars)
        {
            // Only the first character of each Char string is compared, and the first match in the
            // list wins.
            if (character == specialchar.Char[0])
            {
                return specialchar.Sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// The list is in holder order, with the rightmost character or ending sprite first.
    /// </summary>
    public List<GameObject> GetDisplayedDigits()
    {
        List<GameObject> toRet = new List<GameObject>();
        for (int i = 0; i < _displayedDigits; i++)
        {
            toRet.Add(_digitHolders[i].Obj);
        }
        return toRet;
    }
}
[System.Serializable]
public class DigitDisplayer
{
    [SerializeField]
    public GameObject Obj;
    [SerializeField]
    public float Width;
}
[System.Serializable]
public class SpecialCharacterSprite
{
    [SerializeField]
    public Sprite Sprite;
    [SerializeField]
    public string Char;
}
