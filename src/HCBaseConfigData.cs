/*
 * Holds the base remote configuration read from JSON and answers three questions from it: which
 * offer has a given id, whether an ad space has an active strategy, and whether the installed game
 * version is behind the server's latest or minimum version. The version check reads the installed
 * version from HyperCubeSettings and reports a forced update through its out parameter.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HCBaseConfigData
{
    [JsonProperty("baseLocalNotifications")]
    public List<LocalNotificationModel> BaseLocalNotifications;
    [JsonProperty("offers")]
    public List<Offer> Offers;

    /// <summary>
    /// Field initializers act as defaults, because Newtonsoft.Json leaves a field untouched when
    /// its key is absent from the JSON.
    /// </summary>
    [JsonProperty("crossPromoAdStrategy")]
    public string CrossPromoAdStrategy = "CrossPromotion";
    [JsonProperty("crossPromoImageUrl")]
    public string CrossPromoImageUrl = string.Empty;
    [JsonProperty("crossPromoLinkUrl")]
    public string CrossPromoLinkUrl = string.Empty;
    [JsonProperty("ratingUrl")]
    public string RatingUrl = string.Empty;
    [JsonProperty("updateUrl")]
    public string UpdateUrl = string.Empty;

    [JsonProperty("ratingDelayHours")]
    public float RatingDelayHours = 24;
    [JsonProperty("requestNotificationsDelayHours")]
    public float RequestNotifsDelayHours = 24;
    [JsonProperty("minRatingForReview")]
    public int MinRatingForReview = 4;
    [JsonProperty("backendRequestTimeout")]
    public float BackendRequestTimeout = 8f;

    [JsonProperty("adsStrategy")]
    public List<AdsStrategy> AdsStrategies = new List<AdsStrategy>();

    [JsonProperty("minGameVersion")]
    public string MinGameVersion = "1.0.0";
    [JsonProperty("lastestGameVersion")]
    public string LastestGameVersion = "1.0.0";
    [JsonProperty("promptUpdatePopup")]
    public bool promptUpdatePopup;

    /// <summary>
    /// Linear search that returns the first offer whose Id equals offerId, or null when none does.
    /// </summary>
    public Offer GetOfferById(string offerId)
    {
        //find offer corresponding to the passed id
        foreach (Offer offer in Offers)
        {
            if (offer.Id == offerId)
            {
                return offer;
            }
        }
        return null;
    }

    public bool IsAdSpaceActive(string adSpace)
    {
        if (adSpace == null) return false;

        foreach (AdsStrategy strat in this.AdsStrategies)
        {
            // A strategy whose AdSpace is "*" matches every ad space. The first matching strategy
            // whose IsActive returns true ends the search with true, so later strategies are not
            // consulted.
            if (strat.AdSpace == adSpace || strat.AdSpace == "*")
            {
                if (strat.IsActive(this))
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Compares the first three dot-separated components of the installed version with the latest
    /// and minimum versions, the first differing component deciding. Missing components count as 0.
    /// A non-numeric component makes int.Parse throw, which is caught and returns false.
    /// </summary>
    public bool IsVersionDepricated(out bool forceUpdate)
    {
        forceUpdate = false;
        try
        {
            string devVersion = HyperCubeSettings.Instance.GameVersion;
            if(string.IsNullOrEmpty(devVersion) || string.IsNullOrEmpty(MinGameVersion) || string.IsNullOrEmpty(LastestGameVersion))
            {
                return false;
            }

            string[] dv = devVersion.Split('.');
            string[] minV = this.MinGameVersion.Split('.');
            string[] lastV = this.LastestGameVersion.Split('.');

            bool needUpdate = false;
            // Set once an installed component is above the minimum's; later components are then
            // not checked against the minimum.
            bool aboveMin = false;
            int idx = 0;
            while (idx < 3)
            {
                int userVersion = idx < dv.Length ? int.Parse(dv[idx]) : 0;
                int server_minValue = idx < minV.Length ? int.Parse(minV[idx]) : 0;
                int server_lastValue = idx < lastV.Length ? int.Parse(lastV[idx]) : 0;

                // An installed component above the latest one means the build is newer. needUpdate
                // is still false at this point, so the method returns false with no force.
                if (userVersion > server_lastValue)
                {
                    break;
                }
                if (userVersion < server_lastValue)
                {
                    // needUpdate takes the value of promptUpdatePopup, so with the popup disabled,
                    // being behind the latest version alone reports no update.
                    needUpdate = this.promptUpdatePopup && true;
                }

                // Example: installed 1.0.5, minimum 1.1.0, latest 1.2.0. Component 0 is equal
                // everywhere. At component 1, 0 is below 1, so both flags become true and the
                // method returns true.
                if (!aboveMin && userVersion < server_minValue)
                {
                    needUpdate = true;
                    forceUpdate = true;
                    break;
                }
                aboveMin = aboveMin || userVersion > server_minValue;
                // Once an update is reported, the outer loop ends here, and the inner loop only
                // checks the remaining components against the minimum to set forceUpdate. Example:
                // installed 1.2.0, minimum 1.1.0, latest 1.3.0, popup enabled. At component 1, 2 <
                // 3 gives needUpdate, and 2 > 1 sets aboveMin, so the inner loop is skipped and
                // forceUpdate stays false.
                if(needUpdate)
                {
                    for (int i = idx; i < 3 && !aboveMin; i++)
                    {
                        userVersion = i < dv.Length ? int.Parse(dv[i]) : 0;
                        server_minValue = i < minV.Length ? int.Parse(minV[i]) : 0;
                        if(userVersion < server_minValue)
                        {
                            forceUpdate = true;
                            break;
                        }
                        aboveMin = userVersion > server_minValue;
                    }
                    break;
                }
                idx++;
            }
            return needUpdate;
        }
        catch(Exception e)
        {
            Debug.LogError("Error in Game version check : " + e.Message);
            return false;
        }
    }
}
