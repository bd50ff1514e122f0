// Stand-in for the Supersonic (old ironSource) ads plugin, outside code, global namespace: init succeeds, a rewarded
// video is always available and plays for VideoSeconds of game time unless the back key (Escape) closes it first,
// and an interstitial loads and shows; the SDK's events come on the next frames, one a frame, as the device plugin
// would send them. Written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class Supersonic
{
    private static readonly Supersonic _agent = new Supersonic();
    private static readonly Queue<Action> _pending = new Queue<Action>();
    private const float VideoSeconds = 1f;
    private static float _videoEnd;

    private bool _rewardedVideoReady;
    private bool _interstitialInitialized;
    private bool _interstitialLoading;
    private bool _interstitialReady;

    public static Supersonic Agent { get { return _agent; } }

    public void start()
    {
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    public void onPause()
    {
    }

    public void onResume()
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        Later(() =>
        {
            Host.Notice("Supersonic: rewarded video initialized");
            _rewardedVideoReady = true;
            SupersonicEvents.RaiseRewardedVideoInitSuccess();
            SupersonicEvents.RaiseVideoAvailabilityChanged(true);
        });
    }

    public void initInterstitial(string appKey, string userId)
    {
        Later(() =>
        {
            _interstitialInitialized = true;
            SupersonicEvents.RaiseInterstitialInitSuccess();
        });
    }

    public bool isRewardedVideoAvailable()
    {
        return _rewardedVideoReady;
    }

    public void showRewardedVideo(string placementName)
    {
        if (!_rewardedVideoReady)
        {
            Host.Notice("Supersonic: no rewarded video to show (" + placementName + ")");
            Later(() => SupersonicEvents.RaiseRewardedVideoShowFail(new SupersonicError(509, "No ads to show")));
            return;
        }
        Host.Notice("Supersonic: rewarded video shown (" + placementName + "), " + VideoSeconds + " s; Escape closes it");
        Later(SupersonicEvents.RaiseRewardedVideoAdOpened);
        Later(() =>
        {
            SupersonicEvents.RaiseVideoStart();
            _videoEnd = Time.time + VideoSeconds;
            Host.OnFrame += PlayVideo;
        });
    }

    // A frame of the playing video, before the game's scripts: it takes the back key, which closes it unrewarded.
    private static void PlayVideo()
    {
        if (Input.TakeKey(KeyCode.Escape))
        {
            Host.OnFrame -= PlayVideo;
            Host.Notice("Supersonic: rewarded video closed before its end, not rewarded");
            Later(SupersonicEvents.RaiseRewardedVideoAdClosed);
        }
        else if (Time.time >= _videoEnd)
        {
            Host.OnFrame -= PlayVideo;
            Later(SupersonicEvents.RaiseVideoEnd);
            Later(() => SupersonicEvents.RaiseRewardedVideoAdRewarded(new SupersonicPlacement()));
            Later(SupersonicEvents.RaiseRewardedVideoAdClosed);
        }
    }

    public void loadInterstitial()
    {
        if (!_interstitialInitialized || _interstitialLoading)
        {
            return;
        }
        _interstitialLoading = true;
        Later(() =>
        {
            _interstitialLoading = false;
            _interstitialReady = true;
            Host.Notice("Supersonic: interstitial loaded");
            SupersonicEvents.RaiseInterstitialReady();
        });
    }

    public bool isInterstitialReady()
    {
        return _interstitialReady;
    }

    public void showInterstitial(string placementName)
    {
        if (!_interstitialReady)
        {
            Host.Notice("Supersonic: no interstitial to show (" + placementName + ")");
            Later(() => SupersonicEvents.RaiseInterstitialShowFailed(new SupersonicError(509, "No ads to show")));
            return;
        }
        _interstitialReady = false;
        Host.Notice("Supersonic: interstitial shown (" + placementName + ")");
        Later(SupersonicEvents.RaiseInterstitialOpen);
        Later(SupersonicEvents.RaiseInterstitialShowSuccess);
        Later(SupersonicEvents.RaiseInterstitialClose);
    }

    private static void Later(Action action)
    {
        _pending.Enqueue(action);
        Host.OnFrame -= Tick;
        Host.OnFrame += Tick;
    }

    private static void Tick()
    {
        if (_pending.Count > 0)
        {
            _pending.Dequeue()();
        }
        if (_pending.Count == 0)
        {
            Host.OnFrame -= Tick;
        }
    }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    /// <summary>
    /// This event is never raised in this stub, and neither are the interstitial init-fail,
    /// load-fail and click events, because init and load always succeed here. The SDK raises them
    /// when an init or a load fails or when the player clicks an ad.
    /// </summary>
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;
    public static event Action<SupersonicError> onRewardedVideoShowFailEvent;

    public static event Action onInterstitialInitSuccessEvent;
    public static event Action<SupersonicError> onInterstitialInitFailedEvent;
    public static event Action onInterstitialReadyEvent;
    public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action<SupersonicError> onInterstitialShowFailedEvent;
    public static event Action onInterstitialClickEvent;
    public static event Action onInterstitialOpenEvent;
    public static event Action onInterstitialCloseEvent;

    internal static void RaiseRewardedVideoInitSuccess() { onRewardedVideoInitSuccessEvent?.Invoke(); }
    internal static void RaiseRewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RaiseRewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RaiseVideoStart() { onVideoStartEvent?.Invoke(); }
    internal static void RaiseVideoEnd() { onVideoEndEvent?.Invoke(); }
    internal static void RaiseVideoAvailabilityChanged(bool available) { onVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RaiseRewardedVideoAdRewarded(SupersonicPlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void RaiseRewardedVideoShowFail(SupersonicError error) { onRewardedVideoShowFailEvent?.Invoke(error); }
    internal static void RaiseInterstitialInitSuccess() { onInterstitialInitSuccessEvent?.Invoke(); }
    internal static void RaiseInterstitialReady() { onInterstitialReadyEvent?.Invoke(); }
    internal static void RaiseInterstitialShowSuccess() { onInterstitialShowSuccessEvent?.Invoke(); }
    internal static void RaiseInterstitialShowFailed(SupersonicError error) { onInterstitialShowFailedEvent?.Invoke(error); }
    internal static void RaiseInterstitialOpen() { onInterstitialOpenEvent?.Invoke(); }
    internal static void RaiseInterstitialClose() { onInterstitialCloseEvent?.Invoke(); }
}

public class SupersonicError
{
    private readonly int _code;
    private readonly string _description;

    public SupersonicError(int code, string description)
    {
        _code = code;
        _description = description;
    }

    public int getCode() { return _code; }
    public int getErrorCode() { return _code; }
    public string getDescription() { return _description; }
}

// Passed with the rewarded event; the game reads nothing from it.
public class SupersonicPlacement
{
}
