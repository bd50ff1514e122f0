/*
 * Character selection screen: it forwards play, buy and share to IndySelector and leaves for the
 * home menu or the gacha screen. IsClosable lets Escape return home. It is cleared when an action
 * leaves the screen or a purchase is pending, and set again on enable or when the purchase
 * callback returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndySelectMenuController : MonoBehaviour {

    public GameObject Banner, ButtonsHolder, CharacterName;

    public IndySelector CharactersManager;

    public bool IsClosable = true;
    public void PlayWithSelectedCharacter()
    {
        IsClosable = false ;
        CharactersManager.OnPlayButtonClicked();
    }

    public void PurchaseSelectedCharacter()
    {
        IsClosable = false;
        // OnPurchaseComplete sets IsClosable again, so Escape stays blocked until the purchase
        // flow reports back.
        CharactersManager.OnBuyclicked(OnPurchaseComplete);
    }

    void OnPurchaseComplete(object param)
    {
        IsClosable = true;
    }

    public void GoToHomeMenu()
    {
        IsClosable = false;
        // The level is rebuilt with false before returning to the home menu.
        GameManager.Instance.GameView.GamePlay.BuildLevel(false);
        GameManager.Instance.ReturnToHomeMenu(true);
    }

    public void ShareCharacter()
    {
        CharactersManager.OnShareClicked();
    }

    public void GotoGacha()
    {
        IsClosable = false;
        AnalyticsManager.Instance.TrackDesign("CharacterGacha", null, new Dictionary<string, object> { { "Placement", "SelectCharacter" } });
        GameManager.Instance.MenuController.GoToCatGatcha();
    }

    void OnEnable()
    {
        IsClosable = true;
    }

    void OnDisable()
    {
        IsClosable = false;
    }

    void Update()
    {
        // Escape returns home only when no MonoBehaviourPopup is displayed; GoToHomeMenu clears
        // IsClosable so it runs once.
        if (IsClosable && !MonoBehaviourPopup.APopIsDisplayed && Input.GetKeyUp(KeyCode.Escape))
        {
            GoToHomeMenu();
        }
    }

    /// <summary>
    /// Hides the banner, buttons and name while a reward popup is up; ShowUIAfterRewardPopup
    /// restores all three.
    /// </summary>
    public void HideUIForRewardPopup()
    {
        Banner.SetActive(false);
        ButtonsHolder.SetActive(false);
        CharacterName.SetActive(false);
    }
    public void ShowUIAfterRewardPopup()
    {
        Banner.SetActive(true);
        ButtonsHolder.SetActive(true);
        CharacterName.SetActive(true);
    }
}
