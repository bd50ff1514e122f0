/*
 * Draws one language button and reports a click to GameManager. The current language is shown
 * highlighted and disabled, so only the other languages can be picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelector : MonoBehaviour
{
    
    public Sprite NormalSprite;
    public Sprite SelectedSprite;

    public Color NormalNameColor;
    public Color SelectedNameColor;
    
    public Text LanguageName;
    public Image ButtonSprite;

    public Button ThisButton;


    private string _languageCode;
    
    public void Init(string languageCode, string languageName,bool isSelected = false)
    {
        ThisButton.interactable = true;
        _languageCode = languageCode;
        LanguageName.text = languageName;
        if (isSelected)
        {
            LanguageName.color = SelectedNameColor;
            ButtonSprite.sprite = SelectedSprite;
            ThisButton.interactable = false;
        }
        else
        {
            LanguageName.color = NormalNameColor;
            ButtonSprite.sprite = NormalSprite;
            ThisButton.interactable = true;
            // Listeners are cleared first so that calling Init again on a reused button does not
            // stack handlers.
            ThisButton.onClick.RemoveAllListeners();
            ThisButton.onClick.AddListener(OnLanguageSelected);
        }
    }

    public void OnLanguageSelected()
    {
        // The button is unhooked and disabled before the change, so a second click cannot request
        // the language again.
        ThisButton.onClick.RemoveAllListeners();
        ThisButton.interactable = false;
        GameManager.Instance.ChangeLanguageTo(_languageCode);
    }
}
