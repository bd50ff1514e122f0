using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   LocalizationKey - the key of the text; the Text is on the same object.
/// <summary>
/// Puts the localized text of its key into the Text beside it.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextLocalizer : MonoBehaviour
{
    public string LocalizationKey;

    public void LocalizeText()
    {
        Text text = GetComponent<Text>();
        text.text = LocalizationManager.Instance.Localize(LocalizationKey);
        HypercubeUtils.SwitchToLocalFont(text);
    }
}
