/*
 * Switches a settings caption between its localized on and off text keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButtonScript : MonoBehaviour
{
    public Button TargetButton;
    public LocalizedTextField CaptionText;
    public Sprite UpImage_On;
    public Sprite UpImage_Off;

    public string OnString = "settings_on";
    public string OffString = "settings_off";

    /// <summary>
    /// Changes only the caption key; the button and the sprite fields are not used here.
    /// </summary>
    public void SetState(bool state)
    {
        if (state)
        {
            CaptionText.LocalizedText = OnString;
        }
        else
        {
            CaptionText.LocalizedText = OffString;
        }
    }
}
