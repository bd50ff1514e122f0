/*
 * Defines the JSON shapes kept on the device: the bundled config holder with per-platform game
 * configs and shared offers, and the local registry of session counters, account ids, the current
 * game config, notification data, install and version dates, and per-ad-space display records.
 * LocalRegistry's helpers read and update those display records and look up offers in its current
 * config.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shape of the bundled GameConfig resource: one config per platform plus an offer list, which
/// LocalRegistryManager copies into the chosen config.
/// </summary>
public class LocalConfigHolder
{
    public GameConfig iOSConfig;
    public GameConfig androidConfig;
    public List<Offer> offers;
}

public class LocalRegistry
{
    [JsonProperty("sessionCountThisDay")]
    public int SessionCountThisDay;
    [JsonProperty("sessionCountTotal")]
    public int SessionCountTotal;
    [JsonProperty("playDayCount")]
    public int PlayDayCount;
    [JsonProperty("lastPlayIdx")]
    public int LastPlayIdx;
    [JsonProperty("lastPlayIdxInSession")]
    public int LastPlayIdxInSession;
    [JsonProperty("lastInterstitialAdIdx")]
    public int LastInterstitialAdIdx;
    [JsonProperty("lastRewardedAdIdx")]
    public int LastRewardedAdIdx;
    [JsonProperty("adWarmUpRetryTimer")]
    public float AdWarmUpRetryTimer = 60f;

    [JsonProperty("version")]
    public float version = -2.5f;

    [JsonProperty("account")]
    public AccountData Account;

    [JsonProperty("config")]
    public GameConfig Config;

    [JsonProperty("notifcache")]
    public HashSet<int> NotificationsIdsCache;

    [JsonProperty("localNotifications")]
    public List<LocalNotificationModel> GameLocalNotifications;

    /// <summary>
    /// Set to the construction time; a registry loaded from JSON containing this key gets the
    /// stored value instead.
    /// </summary>
    [JsonProperty("installDate")]
    public DateTime InstallDate = DateTime.Now;
    [JsonProperty("versionInstallDate")]
    public DateTime VersionInstallDate = DateTime.Now;

    [JsonProperty("lastPlayedVersion")]
    public string LastPlayedVersion = string.Empty;
    [JsonProperty("lastRatedVersion")]
    public string LastRatedVersion = string.Empty;
    [JsonProperty("lastGameStart")]
    public DateTime LastGameStart = DateTime.MinValue;

    [JsonProperty("adsLastDisplays")]
    public List<AddSpaceDisplay> AdsLastDisplays = new List<AddSpaceDisplay>();
    [JsonProperty("lastInterstitialAd")]
    public DateTime LastInterstitialAd = DateTime.MinValue;
    [JsonProperty("lastRewardedAd")]
    public DateTime LastRewardedAd = DateTime.MinValue;

    /// <summary>
    /// Returns the display time of the first record for adSpace, or DateTime.MinValue when the
    /// space has no record.
    /// </summary>
    public DateTime GetLastAdDisplayDate(string adSpace)
    {
        foreach (AddSpaceDisplay entry in AdsLastDisplays)
        {
            if (entry.Space == adSpace)
            {
                return entry.LastDisplay;
            }
        }
        return DateTime.MinValue;
    }
    public int GetLastAdDisplayPlayIndex(string adSpace)
    {
        foreach (AddSpaceDisplay entry in AdsLastDisplays)
        {
            if (entry.Space == adSpace)
            {
                return entry.LastPlayIdx;
            }
        }
        // Returned when no record exists for adSpace.
        return -100;
    }

    /// <summary>
    /// Updates the first record for adSpace in place with the current time and LastPlayIdx, or
    /// appends a new record, so this method never creates a second record for a space. Null or
    /// empty spaces are ignored.
    /// </summary>
    public void SetLastAdDisplay(string adSpace)
    {
        if (string.IsNullOrEmpty(adSpace)) return;

        foreach (AddSpaceDisplay value in AdsLastDisplays)
        {
            if (value.Space == adSpace)
            {
                value.LastDisplay = DateTime.Now;
                value.LastPlayIdx = this.LastPlayIdx;
                return;
            }
        }

        AdsLastDisplays.Add(new AddSpaceDisplay(adSpace, this.LastPlayIdx));
    }

    /// <summary>
    /// Searches the offers of the current Config, returning null when Config, its offer list or a
    /// matching id is missing.
    /// </summary>
    public Offer GetOfferById(string offerId)
    {
        //find offer corresponding to the passed id
        if(Config != null && Config.Offers != null)
        {
            foreach (Offer offer in Config.Offers)
            {
                if(offer.Id == offerId)
                {
                    return offer;
                }
            }
        }
        return null;
    }
}

public class AddSpaceDisplay
{
    [JsonProperty("space")]
    public string Space;
    [JsonProperty("lastDisplay")]
    public DateTime LastDisplay;
    [JsonProperty("lastPlayIdx")]
    public int LastPlayIdx;

    public AddSpaceDisplay(string space, int lastPlayIdx)
    {
        this.Space = space;
        this.LastDisplay = DateTime.Now;
        this.LastPlayIdx = lastPlayIdx;
    }

    /// <summary>
    /// Parameterless constructor for deserialization; the other constructor stamps the current
    /// time.
    /// </summary>
    public AddSpaceDisplay()
    {

    }
}

public class AccountData
{
    /// <summary>
    /// The three ids start at -1 and are overwritten by LocalRegistryManager.UpdateAccountData;
    /// DeviceUid is filled when a fresh registry is built.
    /// </summary>
    [JsonProperty("userId")]
    public long UserId = -1;
    [JsonProperty("deviceId")]
    public long DeviceId = -1;
    [JsonProperty("playerSaveId")]
    public long PlayerSaveId = -1;

    [JsonProperty("socialId")]
    public string SocialId;
    [JsonProperty("deviceUid")]
    public string DeviceUid;
    [JsonProperty("email")]
    public string Email;
}
