/*
 * Shows a localized cancelled-continue notice; closing it by button or Android back hides it, then
 * invokes the optional callback given to Show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ContinueCancelledPopup : MonoBehaviourPopup
{
    public Text Message;
    public Text Button_Text;

    private EventHandler _closeCallback;

    public void ClosePopup()
    {
        gameObject.SetActive(false);
        if(_closeCallback != null)
        {
            _closeCallback(this, new EventArgs());
        }
    }

    public void Show(EventHandler callback = null)
    {
        // Replaced on each Show, so only the latest caller is notified.
        _closeCallback = callback;
        Message.text = LocalizationManager.Instance.Localize("cancelcontinue_message");
        Button_Text.text = LocalizationManager.Instance.Localize("ok_button");
        gameObject.SetActive(true);
    }

    public override void HandleAndroidBackButton()
    {
        ClosePopup();
    }
}
