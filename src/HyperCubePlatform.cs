/*
 * Fronts ads, saves, the support mail and local notifications through one eagerly built singleton.
 * Each ad request first asks the config whether the placement's space is active. An inactive space
 * answers the caller's callback at once with false and never reaches the mediation layer. Each
 * shown ad is recorded in the local registry, which is saved right away, so the strategies can
 * read the last display time and play index. Saving always writes to disk first and reaches the
 * backend only when asked and no server command is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The platform facade: ads through AdsMediationManager, gated by the config's ad strategies and
/// recorded in the registry; saving locally and to the backend; support page; notifications.
/// </summary>
public class HyperCubePlatform
{
    /// <summary>
    /// Used by the banner request; the flag says whether a banner was actually shown.
    /// </summary>
    public delegate void AdDisplayCallback(bool adDisplayed);
    public delegate void AdWarmupCallback(bool success);
    /// <summary>
    /// rewardValidated is forwarded unchanged from the mediation layer; this class only uses
    /// adDisplayed to decide on recording.
    /// </summary>
    public delegate void RewardedVideoCallback(bool adDisplayed, bool rewardValidated);
    public delegate void OfferCompleteDelegate(bool success, Offer offer);

    private const string SupportAddress = "mailto:support@example.com";

    private HyperCubePlatform()
    {
    }

    /// <summary>
    /// Built at type initialization, so every caller shares the same instance.
    /// </summary>
    private static HyperCubePlatform _instance = new HyperCubePlatform();
    public static HyperCubePlatform Instance
    {
        get { return _instance; }
    }

    private bool IsAdSpaceActive(string placementId)
    {
        // The registry's config is read on every call, so a config replaced in the registry takes
        // effect on the next ad request.
        return LocalRegistryManager.GetLocalRegistry().Config.IsAdSpaceActive(placementId);
    }

    /// <summary>
    /// Keeps when and at which play the space and the ad kind were last shown, for the strategies.
    /// </summary>
    private void RecordAdDisplay(string placementId, bool interstitial, bool rewarded)
    {
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        // Recorded for every kind of display, banners included, before the interstitial and
        // rewarded stamps.
        registry.SetLastAdDisplay(placementId);
        if (interstitial)
        {
            registry.LastInterstitialAd = DateTime.Now;
            // Storing LastPlayIdx lets a strategy count plays since the last interstitial as well
            // as elapsed time.
            registry.LastInterstitialAdIdx = registry.LastPlayIdx;
        }
        if (rewarded)
        {
            registry.LastRewardedAd = DateTime.Now;
            registry.LastRewardedAdIdx = registry.LastPlayIdx;
        }
        // Saved on each display, so the stamps survive the app closing right after an ad.
        LocalRegistryManager.SaveLocalRegistry();
    }

    public bool IsRewardedVideoAvailible(string placementId)
    {
        return IsAdSpaceActive(placementId) && AdsMediationManager.Instance.IsRewardedVideAvailable();
    }

    public void DisplayRewardedVideo(string placementId, RewardedVideoCallback callback)
    {
        if (!IsAdSpaceActive(placementId))
        {
            callback(false, false);
            return;
        }
        AdsMediationManager.Instance.DisplayRewardedVideo(placementId, (adDisplayed, rewardValidated) =>
        {
            if (adDisplayed)
            {
                // Recorded before the caller's callback runs, so code in the callback already sees
                // the new stamps.
                RecordAdDisplay(placementId, false, true);
            }
            callback(adDisplayed, rewardValidated);
        });
    }

    public void DisplayInterstitialAd(string placementId, AdWarmupCallback callback)
    {
        if (!IsAdSpaceActive(placementId))
        {
            callback(false);
            return;
        }
        // Wraps the caller's callback so recording happens whichever source ends up showing the
        // ad.
        AdWarmupCallback shown = displayed =>
        {
            if (displayed)
            {
                RecordAdDisplay(placementId, true, false);
            }
            callback(displayed);
        };
        // The cross-promo, while its own space is active and its image is loaded, takes the
        // interstitial's place.
        if (IsAdSpaceActive(LocalRegistryManager.GetLocalRegistry().Config.CrossPromoAdStrategy) && HyperCubeCanvas.Instance.IsCrossPromoAvailible)
        {
            // A shown cross-promo is recorded as an interstitial under the interstitial's
            // placementId, not under the cross-promo strategy.
            HyperCubeCanvas.Instance.DisplayCrossPromo(shown.Invoke);
            return;
        }
        AdsMediationManager.Instance.DisplayInterstitial(placementId, shown);
    }

    /// <summary>
    /// With checkAdSpace the banner shows only when the space's strategy allows it.
    /// </summary>
    public void DisplayAdBanner(string placementId, AdDisplayCallback callback, bool checkAdSpace)
    {
        // With checkAdSpace false the banner is requested regardless of the strategy, yet a shown
        // banner is still recorded.
        if (checkAdSpace && !IsAdSpaceActive(placementId))
        {
            callback(false);
            return;
        }
        AdsMediationManager.Instance.RequestBanner(placementId, displayed =>
        {
            if (displayed)
            {
                RecordAdDisplay(placementId, false, false);
            }
            callback(displayed);
        });
    }

    public void HideAdBanner()
    {
        AdsMediationManager.Instance.HideBanner();
    }

    public void SaveGame(bool saveInBackend)
    {
        // Disk comes first so the backend branches below can return early without losing the save.
        HyperCubeSaveManager.Instance.SaveToDisk();
        if (!saveInBackend)
        {
            return;
        }
        // One backend command at a time; the save already on disk goes with the next sync.
        if (ServerCommandManager.Instance.IsCommandRunning)
        {
            Debug.Log("Backend busy, game save kept on disk only");
            return;
        }
        HyperCubeServerManager.Instance.SaveGameToBackend();
    }

    /// <summary>
    /// Opens a mail to support, about feedback or about a purchase, with the player's ids.
    /// </summary>
    public void OpenSupportURL(bool feedback)
    {
        AccountData account = LocalRegistryManager.GetLocalRegistry().Account;
        string subject = feedback ? "Feedback" : "Purchase issue";
        string body = string.Format("User id: {0}\nDevice: {1}\nVersion: {2}", account.UserId, account.DeviceUid, HyperCubeSettings.Instance.GameVersion);
        // Both parts are escaped so spaces and the body's newlines survive in the query; "Purchase
        // issue" becomes "Purchase%20issue".
        Application.OpenURL(string.Format("{0}?subject={1}&body={2}", SupportAddress, Uri.EscapeDataString(subject), Uri.EscapeDataString(body)));
    }

    public void SetRequestForNotificationsStatus(RequestNotificationsStatus status)
    {
        SettingModel settings = UserSettings.Instance.CurrentSettings;
        settings.RequestStatus = status;
        // Stored alongside the answer so the time of the last prompt is kept with the status.
        settings.LastTimeAskedForNotifs = DateTime.Now;
        UserSettings.Instance.SaveSettings();
    }

    /// <summary>
    /// Schedules the config's notifications, localized, and turns notifications on in the save.
    /// </summary>
    public void EnableLocalNotifications()
    {
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        List<LocalNotificationModel> notifications = registry.Config.BaseLocalNotifications;
        // Without a configured list nothing is scheduled and the save's notifications flag stays
        // as it was.
        if (notifications == null)
        {
            return;
        }
        if (registry.NotificationsIdsCache == null)
        {
            registry.NotificationsIdsCache = new HashSet<int>();
        }
        for (int i = 0; i < notifications.Count; i++)
        {
            LocalNotificationModel notif = notifications[i];
            int id;
            if (!int.TryParse(notif.Id, out id))
            {
                // A non-numeric id falls back to its position plus one; the entry at index 2 with
                // id "evening" is scheduled as 3.
                id = i + 1;
            }
            // A copy is localized so the config's entries keep their keys and a later call
            // localizes from the keys again.
            LocalNotificationModel localized = new LocalNotificationModel();
            localized.Id = notif.Id;
            localized.Title = LocalizationManager.Instance.Localize(notif.Title);
            localized.BodyMessage = LocalizationManager.Instance.Localize(notif.BodyMessage);
            localized.NumberOfDaysBeforeNotif = notif.NumberOfDaysBeforeNotif;
            localized.timeOfNotification = notif.timeOfNotification;
            NativeFeaturesManager.Instance.ScheduleLocalNotif(id, localized);
            // The set ignores an id already cached, so calling this again does not grow it.
            registry.NotificationsIdsCache.Add(id);
        }
        LocalRegistryManager.SaveLocalRegistry();
        HyperCubeSaveManager.Instance.GameSaveContainer.EnabledNotifications = true;
        // Local save only; the backend is not contacted here.
        SaveGame(false);
    }
}
