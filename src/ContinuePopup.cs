/*
 * Offers a way to continue a run, either by paying coins or by watching a rewarded video, or a
 * free continue when ads are disabled. Init picks which buttons appear and cancels at once if
 * neither is allowed. Every path ends by hiding the popup and then calling either
 * HandleContinueGame or InitiateGameEnd through CancelContinue. While the coin shop is open, its
 * events mark the popup as not closable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinuePopup : MonoBehaviourPopup
{
    public Button ContinueWCoins;
    public Button ContinueWAd;
    public BitmapDigitDisplay coinsCost;
    public Sprite FreeSprt;
    public Sprite FreeSprtPressed;
    public Sprite VideoSprt;
    public Sprite VideoSprtPressed;

    public override void OnEnable()
    {
        base.OnEnable();
        // Subscribed on enable and removed on disable, so these handlers only run while the popup
        // is active.
        GameManager.Instance.OnCoinShopClosed += OnCoinShopClosed;
        GameManager.Instance.OnCoinShopOpened += OnCoinShopOpened;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        GameManager.Instance.OnCoinShopClosed -= OnCoinShopClosed;
        GameManager.Instance.OnCoinShopOpened -= OnCoinShopOpened;
    }

    public void Init(bool canCoinBuy = false, bool canWatchAd = false)
    {
        var noAds = GameManager.Instance.AreAdsDisabled();
        var ss = new SpriteState();
        if(noAds)
        {
            ss.pressedSprite = FreeSprtPressed;
            // With ads disabled the video button becomes a free continue, so it is shown even when
            // the caller passed false.
            canWatchAd = true;
            ContinueWAd.gameObject.GetComponent<Image>().sprite = FreeSprt;
        }
        else
        {
            ss.pressedSprite = VideoSprtPressed;
            ContinueWAd.gameObject.GetComponent<Image>().sprite = VideoSprt;
        }
        ContinueWAd.spriteState = ss;
        // Checked after the sprites are set; with no option left the run ends immediately.
        if(!canCoinBuy && !canWatchAd)
        {
            CancelContinue();
            return;
        }
        coinsCost.Value = LocalRegistryManager.GetLocalRegistry().Config.ContinueCost;
        ContinueWCoins.gameObject.SetActive(canCoinBuy);
        ContinueWAd.gameObject.SetActive(canWatchAd);
    }

    public void ContinueWithCoins()
    {
        var spent = GameManager.Instance.SpendCurrency(LocalRegistryManager.GetLocalRegistry().Config.ContinueCost, "Continue", "Continue"); 
        // When spending fails the popup stays open and nothing else happens.
        if(spent)
        {
            gameObject.SetActive(false);
            GameManager.Instance.HandleContinueGame();
        }
    }

    public void ContinueWithAd()
    {
        if (GameManager.Instance.AreAdsDisabled())
        {
            //Analytics event
            AnalyticsManager.Instance.TrackDesign("Continue", null, new System.Collections.Generic.Dictionary<string, object>() { { "button", "free" } });      
            gameObject.SetActive(false);
            GameManager.Instance.HandleContinueGame();
        }
        else
        {
            HyperCubePlatform.Instance.DisplayRewardedVideo("ContinueReward", AdFinishedCallback);
        }
    }

    private void AdFinishedCallback(bool adDisplayed, bool rewardValidated)
    {
        // A validated reward continues the run; an ad shown without a reward opens a message whose
        // close cancels; an ad that never showed cancels at once.
        if(rewardValidated)
        {
            //Analytics event
            AnalyticsManager.Instance.TrackDesign("Continue", null, new System.Collections.Generic.Dictionary<string, object>() { { "button", "video" } });

            GameManager.Instance.HandleContinueGame();
        }
        else if (adDisplayed)
        {
            HyperCubeCanvas.Instance.ShowMessagePopup("cancelcontinue_message", OnMessageClosed, "ok_button", false, true, null, "ok_button");
        }
        else
        {
            CancelContinue();
        }

        // Runs for every outcome, after the chosen branch.
        gameObject.SetActive(false);
    }

    void OnMessageClosed(object param)
    {
        CancelContinue();
    }

    public void CancelContinue()
    {
        gameObject.SetActive(false);
        GameManager.Instance.InitiateGameEnd();
    }

    public override void HandleAndroidBackButton()
    {
        CancelContinue();        
    }

    private void OnCoinShopOpened()
    {
        // Cleared while the coin shop is open and restored when it closes.
        IsClosable = false;
    }

    void OnCoinShopClosed()
    {
        IsClosable = true;
    }
}
