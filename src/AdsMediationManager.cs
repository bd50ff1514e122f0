/*
 * Routes ad display for the game: rewarded videos and interstitials through the Supersonic agent,
 * and a bottom banner through Google Mobile Ads. A display request stores the placement and
 * callback, fades out master volume and asks HyperCubeCanvas for a black screen; once it is up, a
 * 4 second "ResetAds" watchdog is scheduled on CallbackInvoker and the SDK is asked to show the
 * ad. SDK events subscribed in OnEnable update per-request flags and cancel the watchdog. A
 * completion path hides the black screen, restores volume, calls the stored callback once and
 * clears the request state. If no SDK event arrives within 4 seconds, ClearAndResetAds ends
 * pending requests with failure. Initialize must be called once the instance exists.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

using System.Collections.Generic;

public class AdsMediationManager : MonoBehaviour
{
    /// <summary>
    /// When non-empty it is added as a test device to every banner request built by InitBanner.
    /// </summary>
    public static string TestDeviceId;

    private static AdsMediationManager _instance;

    private static string _ironSourceAppkey;

    /// <summary>
    /// Per-request video flags, set by SDK events and read by TriggerVideoCallback to build the
    /// callback result and analytics event.
    /// </summary>
    private bool _wastheVideoDisplayed;
    private bool _wastheVideoWatchedTillEnd;
    private bool _videoClosed;
    private string _currentVideoPlacementId;
    /// <summary>
    /// Non-null while a video request is pending; DisplayRewardedVideo refuses new requests until
    /// it is cleared.
    /// </summary>
    private HyperCubePlatform.RewardedVideoCallback _videoCB;
    private HyperCubePlatform.AdWarmupCallback _rewardedVideoWarmupCB;

    /// <summary>
    /// Counts re-initialisation attempts made by WarmUpInterstitial; once it reaches 10 no more are
    /// made, and Initialize does not reset it.
    /// </summary>
    private int _interstitialInitAttempts;
    /// <summary>
    /// True while a loadInterstitial started by WarmUpInterstitial is outstanding, so a second load
    /// is not started.
    /// </summary>
    private bool _warmingUpInterstitial;
    private bool _interstitialInitialized;
    private bool _interstitialDisplayed;
    private string _currentInterstitialPlacementId;
    private HyperCubePlatform.AdWarmupCallback _interstitialCB;

    private HyperCubePlatform.AdDisplayCallback _bannerCB;
    private BannerView _bannerView;
    private AdRequest _bannerRequester;
    private bool _bannerDisplayed;
    private bool _bannerLoaded;
    private string _bannerPlacementId;

    public static AdsMediationManager Instance { get { return _instance; } }

    private void Awake()
    {
        _instance = this;       
    }

    private void OnEnable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;
        SupersonicEvents.onRewardedVideoShowFailEvent += VideoFailedDisplay;

        SupersonicEvents.onInterstitialInitSuccessEvent += InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialInitFailedEvent += InterstitialInitFailEvent;
        SupersonicEvents.onInterstitialReadyEvent += InterstitialReadyEvent;
        SupersonicEvents.onInterstitialLoadFailedEvent += InterstitialLoadFailedEvent;
        SupersonicEvents.onInterstitialShowSuccessEvent += InterstitialShowSuccessEvent;
        SupersonicEvents.onInterstitialShowFailedEvent += InterstitialShowFailEvent;
        SupersonicEvents.onInterstitialClickEvent += InterstitialAdClickedEvent;
        SupersonicEvents.onInterstitialOpenEvent += InterstitialAdOpenedEvent;
        SupersonicEvents.onInterstitialCloseEvent += InterstitialAdClosedEvent;
    }

    private void OnDisable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
        SupersonicEvents.onRewardedVideoShowFailEvent -= VideoFailedDisplay;

        SupersonicEvents.onInterstitialInitSuccessEvent -= InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialInitFailedEvent -= InterstitialInitFailEvent;
        SupersonicEvents.onInterstitialReadyEvent -= InterstitialReadyEvent;
        SupersonicEvents.onInterstitialLoadFailedEvent -= InterstitialLoadFailedEvent;
        SupersonicEvents.onInterstitialShowSuccessEvent -= InterstitialShowSuccessEvent;
        SupersonicEvents.onInterstitialShowFailedEvent -= InterstitialShowFailEvent;
        SupersonicEvents.onInterstitialClickEvent -= InterstitialAdClickedEvent;
        SupersonicEvents.onInterstitialOpenEvent -= InterstitialAdOpenedEvent;
        SupersonicEvents.onInterstitialCloseEvent -= InterstitialAdClosedEvent;

        // The banner is destroyed on disable and marked not loaded, so the next RequestBanner
        // after re-enabling builds a new one.
        if (_bannerView != null)
        {
            _bannerView.Hide();
            _bannerView.Destroy();
            _bannerView = null;
            _bannerRequester = null;
            _bannerLoaded = false;
        }
    }

    /// <summary>
    /// Interstitials stay marked uninitialized until InterstitialInitSuccessEvent, which then
    /// starts the first load.
    /// </summary>
    public void Initialize()
    {
        _ironSourceAppkey = HyperCubeSettings.Instance.IronSourceAndroidAppKey;

        Debug.Log("Initialize Iron Source");
        Supersonic.Agent.start();
        Supersonic.Agent.shouldTrackNetworkState(true);
        _interstitialInitialized = false;
        Supersonic.Agent.initRewardedVideo(_ironSourceAppkey, NativeFeaturesManager.Instance.GetDeviceUID());
        Supersonic.Agent.initInterstitial(_ironSourceAppkey, NativeFeaturesManager.Instance.GetDeviceUID());
    }


    #region REWARDED_VIDEOS
    private void VideoEndEvent()
    {
        Debug.Log("Video finished playing");
    }

    /// <summary>
    /// Playback start cancels the watchdog and sets the flag that makes the callback report the
    /// video as displayed.
    /// </summary>
    private void VideoStartEvent()
    {
        CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
        Debug.Log("Video start playing");
        _wastheVideoDisplayed = true;
    }

    /// <summary>
    /// A show failure ends the request at once with whatever flags were set, normally (false,
    /// false).
    /// </summary>
    private void VideoFailedDisplay(SupersonicError obj)
    {
        Debug.Log("Failed display video");
        TriggerVideoCallback();
    }

    private void VideoAvailabilityChangedEvent(bool obj)
    {
        Debug.Log("Video availibility changed : is available = " + obj);
    }

    private void RewardedVideoAdClosedEvent()
    {
        Debug.Log("video closed");
        _videoClosed = true;
        // Close is handled 0.5 s later under the tag "EndVideoHandler", leaving time for a
        // rewarded event that follows the close; that event cancels this call and completes the
        // request itself. If it never arrives, the callback gets watchedTillEnd false.
        CallbackInvoker.Instance.InvokeCallback(HandleVideoCloseEvent, null, 0.5f, "EndVideoHandler");
    }

    private void HandleVideoCloseEvent(object param)
    {
        if (!_wastheVideoWatchedTillEnd)
        {
            Debug.Log("User didn't watch rewarded video till end");
        }
        TriggerVideoCallback();
    }

    private void RewardedVideoAdRewardedEvent(SupersonicPlacement obj)
    {
        CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
        CallbackInvoker.Instance.CancelScheduledCallback("EndVideoHandler");
        Debug.Log("User watched rewarded video till end");
        _wastheVideoWatchedTillEnd = true;
        // If the reward arrives before the close, only the flag is set here and the later close
        // path completes the request.
        if (_videoClosed)
        {
            TriggerVideoCallback();
        }
    }

    private void RewardedVideoAdOpenedEvent()
    {
        CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
        Debug.Log("RewardedVideo ad view is about to be opened");
    }

    private void RewardedVideoInitFailEvent(SupersonicError obj)
    {
        Debug.LogWarning("Init rewarded video error : " + obj.getDescription() + " errC :: " + obj.getErrorCode());
    }

    private void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("Init rewarded video success");
    }


    public bool IsRewardedVideAvailable()
    {
        return Supersonic.Agent.isRewardedVideoAvailable();
    }

    /// <summary>
    /// While a request is pending this returns without calling the new callback. Availability is
    /// not checked here; IsRewardedVideAvailable is the separate check.
    /// </summary>
    public void DisplayRewardedVideo(string placementId, HyperCubePlatform.RewardedVideoCallback callback)
    {
        Debug.Log("Asking for video display : " + placementId);
        if (_videoCB != null)
        {
            Debug.LogWarning("Ad not cleared, wait for reinit before requesting another video");
            return;
        }

        _currentVideoPlacementId = placementId;
        _wastheVideoDisplayed = false;
        _videoClosed = false;
        _wastheVideoWatchedTillEnd = false;

        _videoCB = callback;
        HyperCubeCanvas.Instance.EnableBlackScreen(BlackScreenEnabledForVideo);
        SoundManager.instance.FadeOffMasterVolume();
    }

    /// <summary>
    /// If none of the opened, start or rewarded events cancels the "ResetAds" call within 4
    /// seconds, ClearAndResetAds ends the request.
    /// </summary>
    private void BlackScreenEnabledForVideo(object param)
    {
        if (_currentVideoPlacementId != null)
        {
            CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
            CallbackInvoker.Instance.InvokeCallback(ClearAndResetAds, null, 4f, "ResetAds");
            Supersonic.Agent.showRewardedVideo(_currentVideoPlacementId);
        }
        else
        {
            Debug.LogError("Placement id is null when asking to display video");
            TriggerVideoCallback();
        }
    }

    /// <summary>
    /// The black screen and volume are restored even when no callback is pending. Analytics:
    /// watched till end logs WatchRewardedAd, displayed only logs ClosedRewardedAd, neither logs
    /// nothing; all request state is then cleared.
    /// </summary>
    private void TriggerVideoCallback()
    {
        HyperCubeCanvas.Instance.DisableBlackScreen();
        SoundManager.instance.FadeOnMasterVolume();

        if (_videoCB != null)
        {
            _videoCB(_wastheVideoDisplayed, _wastheVideoWatchedTillEnd);

            if (_wastheVideoWatchedTillEnd)
            {
                AnalyticsManager.Instance.TrackDesign("WatchRewardedAd", null, new Dictionary<string, object>() { { "PlacementID", _currentVideoPlacementId } });
            }
            else if (_wastheVideoDisplayed)
            {
                AnalyticsManager.Instance.TrackDesign("ClosedRewardedAd", null, new Dictionary<string, object>() { { "PlacementID", _currentVideoPlacementId } });
            }

            _currentVideoPlacementId = null;
            _videoClosed = false;
            _wastheVideoDisplayed = false;
            _wastheVideoWatchedTillEnd = false;
            _videoCB = null;
        }
    }
    #endregion // REWARDED_VIDEOS

    #region INTERSTITIALS
    /// <summary>
    /// Loading of the next interstitial starts before the callback runs.
    /// </summary>
    private void InterstitialAdClosedEvent()
    {
        Debug.Log("Interstitial closed");
        _warmingUpInterstitial = false;
        Supersonic.Agent.loadInterstitial();
        TriggerInterstitialCallback();
    }

    private void InterstitialAdOpenedEvent()
    {
        CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
        Debug.Log("Interstitial opened");
    }

    private void InterstitialAdClickedEvent()
    {
        Debug.Log("Interstitial clicked");
        AnalyticsManager.Instance.TrackDesign("InterstitialClicked", null, new Dictionary<string, object>() { { "PlacementID", _currentInterstitialPlacementId } });
    }

    /// <summary>
    /// Marking it not displayed makes the callback report failure.
    /// </summary>
    private void InterstitialShowFailEvent(SupersonicError obj)
    {
        Debug.Log("Fail display interstitial");
        _interstitialDisplayed = false;
        TriggerInterstitialCallback();
    }

    private void InterstitialShowSuccessEvent()
    {
        Debug.Log("Success display interstitial");
        CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
        AnalyticsManager.Instance.TrackDesign("InterstitialDisplayed", null, new Dictionary<string, object>() { { "PlacementID", _currentInterstitialPlacementId } });
        _interstitialDisplayed = true;
    }

    /// <summary>
    /// Clearing the flag lets the next IsAnInterstitialAvailable start a new load.
    /// </summary>
    private void InterstitialLoadFailedEvent(SupersonicError obj)
    {
        _warmingUpInterstitial = false;
    }

    private void InterstitialReadyEvent()
    {
        Debug.Log("Interstitial ready for display");
    }

    private void InterstitialInitFailEvent(SupersonicError obj)
    {
        Debug.LogError("Interstitial Load Failed / code: " + obj.getCode() + ", description : " + obj.getDescription());
        _interstitialInitialized = false;
    }

    /// <summary>
    /// A successful init immediately starts loading an interstitial.
    /// </summary>
    private void InterstitialInitSuccessEvent()
    {
        Debug.Log("Interstitial Init Success");
        _interstitialInitialized = true;
        WarmUpInterstitial();
    }

    /// <summary>
    /// Besides returning current readiness, a not-ready result starts a warm-up when no load is
    /// running, so a false now may become true on a later call.
    /// </summary>
    public bool IsAnInterstitialAvailable()
    {
        bool readyForDisplay = Supersonic.Agent.isInterstitialReady();
        if (!readyForDisplay && !_warmingUpInterstitial)
        {
            WarmUpInterstitial();
        }
        return readyForDisplay;
    }

    /// <summary>
    /// Two phases: while not initialized it re-initializes, up to 10 attempts in total; once
    /// initialized it starts one load unless one is outstanding. Example: after 10 failed inits,
    /// calls do nothing.
    /// </summary>
    private void WarmUpInterstitial()
    {
        if (!_interstitialInitialized && _interstitialInitAttempts < 10)
        {
            _interstitialInitAttempts++;
            Supersonic.Agent.initInterstitial(_ironSourceAppkey, NativeFeaturesManager.Instance.GetDeviceUID());
            return;
        }

        if (!_warmingUpInterstitial && _interstitialInitialized)
        {
            _warmingUpInterstitial = true;
            Supersonic.Agent.loadInterstitial();
        }
    }

    /// <summary>
    /// Unlike video, a not-ready interstitial is answered at once with false; a request made while
    /// another is pending replaces the stored callback.
    /// </summary>
    public void DisplayInterstitial(string placementId, HyperCubePlatform.AdWarmupCallback callback = null)
    {
        Debug.Log("Asking for interstitial display : " + placementId);
        if (!Supersonic.Agent.isInterstitialReady())
        {
            Debug.LogWarning("Interstitial not ready");
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        _interstitialCB = callback;
        _currentInterstitialPlacementId = placementId;
        HyperCubeCanvas.Instance.EnableBlackScreen(BlackScreenEnabledForInterstitial);
        SoundManager.instance.FadeOffMasterVolume();
    }

    private void BlackScreenEnabledForInterstitial(object param)
    {
        if (_currentInterstitialPlacementId != null)
        {
            CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
            CallbackInvoker.Instance.InvokeCallback(ClearAndResetAds, null, 4f, "ResetAds");
            Supersonic.Agent.showInterstitial(_currentInterstitialPlacementId);
        }
        else
        {
            Debug.LogError("Placement id is null when asking to display interstitial");
            TriggerInterstitialCallback();
        }
    }

    /// <summary>
    /// The callback receives _interstitialDisplayed, set true by show success and false by show
    /// failure or the watchdog.
    /// </summary>
    private void TriggerInterstitialCallback()
    {
        HyperCubeCanvas.Instance.DisableBlackScreen();
        SoundManager.instance.FadeOnMasterVolume();

        if (_interstitialCB != null)
        {
            _currentInterstitialPlacementId = null;
            _interstitialCB(_interstitialDisplayed);
            _interstitialCB = null;
        }
    }
    #endregion // INTERSTITIALS

    #region BANNERS
    /// <summary>
    /// The load result arrives asynchronously through OnBannerLoaded or BannerFailedToLoad, each of
    /// which reports to the stored callback.
    /// </summary>
    private void InitBanner()
    {
        Debug.Log("Initializing banner");
        // A banner still loading for an earlier request is destroyed before its replacement is built.
        if (_bannerView != null)
        {
            _bannerView.Destroy();
        }
        _bannerView = new BannerView(HyperCubeSettings.GetBannerId(), AdSize.SmartBanner, AdPosition.Bottom);
        _bannerView.OnAdLoaded += OnBannerLoaded;
        _bannerView.OnAdFailedToLoad += BannerFailedToLoad;
        _bannerView.OnAdOpening += OnBannerClicked;
        _bannerView.OnAdClosed += OnBannerClosed;
        _bannerView.OnAdLeavingApplication += OnBannerMadeLeaveApp;

        AdRequest.Builder builder = new AdRequest.Builder();
        if (!String.IsNullOrEmpty(TestDeviceId))
        {
            builder.AddTestDevice(TestDeviceId);
        }
        _bannerRequester = builder.Build();

        _bannerView.LoadAd(_bannerRequester);
    }

    private void OnBannerMadeLeaveApp(object sender, EventArgs e)
    {
        Debug.Log("User leaving from app");
    }

    private void OnBannerClosed(object sender, EventArgs e)
    {
        Debug.Log("Banner Closed");
        _bannerDisplayed = false;
    }

    private void OnBannerClicked(object sender, EventArgs e)
    {
        Debug.Log("Banner Clicked");
        AnalyticsManager.Instance.TrackDesign("BannerClicked", null, new Dictionary<string, object>() { { "PlacementID", _bannerPlacementId } });
    }

    /// <summary>
    /// The failed view is destroyed so the next RequestBanner builds and loads a fresh one; the
    /// callback receives false.
    /// </summary>
    private void BannerFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("Banner failed to load");
        _bannerLoaded = false;
        _bannerDisplayed = false;

        if (_bannerView != null)
        {
            _bannerView.Hide();
            _bannerView.Destroy();
            _bannerView = null;
            _bannerRequester = null;
        }

        ReportBannerState();
    }

    /// <summary>
    /// A loaded banner is shown immediately and reported as displayed.
    /// </summary>
    private void OnBannerLoaded(object sender, EventArgs e)
    {
        Debug.Log("Banner loaded");
        _bannerLoaded = true;

        if (_bannerView != null)
        {
            AnalyticsManager.Instance.TrackDesign("BannerDisplayed", null, new Dictionary<string, object>() { { "PlacementID", _bannerPlacementId } });
            _bannerView.Show();
            _bannerDisplayed = true;
            ReportBannerState();
        }
        else
        {
            Debug.LogError("Cannot display banner on load, banner view is null");
        }
    }

    /// <summary>
    /// Three cases: not loaded builds and loads a new banner with the answer coming later; loaded
    /// with a view shows it and answers true now; loaded without a view answers false. A callback
    /// from an earlier request is replaced.
    /// </summary>
    public void RequestBanner(string placementId, HyperCubePlatform.AdDisplayCallback callback = null)
    {
        Debug.Log("Requesting banner");
        _bannerPlacementId = placementId;
        _bannerCB = callback;
        _bannerDisplayed = false;

        if (!_bannerLoaded)
        {
            InitBanner();
        }
        else if (_bannerView != null)
        {
            _bannerView.Show();
            _bannerDisplayed = true;
            ReportBannerState();

        }
        else
        {
            Debug.LogError("Failed to show banner");
            ReportBannerState();
        }
    }

    /// <summary>
    /// The view stays loaded, so the next RequestBanner shows it again without reloading.
    /// </summary>
    public void HideBanner()
    {
        if (_bannerView != null)
        {
            _bannerView.Hide();
        }
    }


    /// <summary>
    /// Each callback is called at most once, then dropped.
    /// </summary>
    private void ReportBannerState()
    {
        if (_bannerCB != null)
        {
            Debug.Log("calling cb with result :: " + _bannerDisplayed);
            _bannerCB(_bannerDisplayed);
            _bannerCB = null;
        }
        else
        {
            Debug.Log("no cb to call with result :: " + _bannerDisplayed);
        }
    }
    #endregion // BANNERS


    /// <summary>
    /// Flags are cleared before each completion so pending callbacks receive failure: interstitial
    /// gets false, video gets (false, false). The interstitial is also marked uninitialized, so
    /// WarmUpInterstitial re-initializes it if fewer than 10 attempts were made.
    /// </summary>
    private void ClearAndResetAds(object param)
    {
        _interstitialDisplayed = false;
        TriggerInterstitialCallback();
        _warmingUpInterstitial = false;
        _interstitialInitialized = false;
        _currentInterstitialPlacementId = null;
        _interstitialCB = null;
        WarmUpInterstitial();

        _wastheVideoDisplayed = false;
        _wastheVideoWatchedTillEnd = false;
        TriggerVideoCallback();
        _videoClosed = false;
        _currentVideoPlacementId = null;
        _videoCB = null;
        _rewardedVideoWarmupCB = null;
    }

    /// <summary>
    /// The watchdog is cancelled whenever the app loses focus, which can happen while a full-screen
    /// ad is in front.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
            CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
    }

    /// <summary>
    /// Pause and resume are forwarded to the SDK; resuming also cancels the watchdog.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
            CallbackInvoker.Instance.CancelScheduledCallback("ResetAds");
        }
    }
}
