using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup asking the user to update the app
/// </summary>
public class UpdatePopup : MonoBehaviourPopup
{
    public Button CloseButton;
    public Button Actionbutton;
    public Text UpdateText;

    private string _updateURL;
    private bool _forceUpdate = false;

    /// <summary>
    /// Initializes update popup
    /// </summary>
    /// <param name="updateURL">Update URL of the app in the store.</param>
    /// <param name="forceUpdate">If set to <c>true</c> the notification cannot be dismissed and stays open after opening the update URL. Otherwise it can be dismissed and closes after opening the update URL.</param>
    public void Init(string updateURL, bool forceUpdate)
    {
        _forceUpdate = forceUpdate;
        IsClosable = !forceUpdate;
        _updateURL = updateURL;

        UpdateText.text = LocalizationManager.Instance.Localize("need_client_update_body");

        // Clearing listeners first stops repeated Init calls from stacking handlers, so a single click
        // never runs the close callback twice.
        CloseButton.onClick.RemoveAllListeners();
        if (!forceUpdate)
        {
            this.CloseButton.gameObject.SetActive(true);
            CloseButton.onClick.AddListener(OnCloseBTNClicked);   
        }
        else
        {
            // A forced update hides the close button, so the action button is the only control
            // left.
            this.CloseButton.gameObject.SetActive(false);
        }

        Actionbutton.onClick.RemoveAllListeners();
        Actionbutton.onClick.AddListener(OnActionBTNClicked);  
    }

    private void OnCloseBTNClicked()
    {
        HyperCubeCanvas.Instance.OnUpdatePopClosed();
    }

    private void OnActionBTNClicked()
    {
        Application.OpenURL(_updateURL);
        // When the update is forced, the popup stays open after the store URL opens.
        if (!_forceUpdate)
        {
            HyperCubeCanvas.Instance.OnUpdatePopClosed();
        }
    }

    /// <summary>
    /// Closes the update pop.
    /// </summary>
    public override void HandleAndroidBackButton()
    {
        HyperCubeCanvas.Instance.OnUpdatePopClosed();
    }
}
