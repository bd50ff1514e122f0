/*
 * Base class for popups that records whether a popup is shown in one static flag and, while
 * IsClosable is set, sends an Escape key release to HandleAndroidBackButton.
 */
using UnityEngine;

public abstract class MonoBehaviourPopup : MonoBehaviour 
{
    public bool IsClosable = true;
    public static bool APopIsDisplayed = false;
    public virtual void OnEnable()
    {
        APopIsDisplayed = true;
    }

    public virtual void OnDisable()
    {
        APopIsDisplayed = false;
    }

    void Update()
    {
        if (IsClosable && Input.GetKeyUp(KeyCode.Escape) && gameObject.activeInHierarchy)
        {
            HandleAndroidBackButton();
        }
    }

    // Proper Behaviour for your Android back button
    public virtual void HandleAndroidBackButton()
    {}
}
