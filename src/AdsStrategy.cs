/*
 * Decides whether ads may be shown in a space, as a strategy loaded from JSON with an ad space
 * name, "*" by default, and a list of conditions. IsActive evaluates every condition and ANDs the
 * results, reading session and play counts and dates from the LocalRegistry, the player value from
 * the save container, and a random roll. Count thresholds are rounded to whole numbers, while
 * time, player-value and percent thresholds keep the float value. An empty list leaves the
 * strategy active, and a Disabled condition makes it inactive whatever the others say.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AdsStrategy
{
    [Newtonsoft.Json.JsonProperty("adSpace")]
    public string AdSpace = "*";

    [Newtonsoft.Json.JsonProperty("conditions")]
    public List<AdsStrategyCondition> Conditions = new List<AdsStrategyCondition>();


    internal bool IsActive(HCBaseConfigData HCBaseConfigData)
    {
        // Starts true and each condition can only clear it; every condition is still evaluated, so
        // a RandomPercent roll always happens.
        bool active = true;

        LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();
        foreach (AdsStrategyCondition c in Conditions)
        {
            float valueFloat = c.Value;
            // Count conditions use the rounded value: 2.6 becomes 3.
            int valueInt = Mathf.RoundToInt(valueFloat);
            switch (c.Type)
            {
                case AdsStrategyConditionType.Disabled:
                    active = false;
                    break;
                case AdsStrategyConditionType.SessionTotalCountLowerThan:
                    // Comparisons are strict: with value 3 and 3 total sessions, both the lower
                    // and the higher condition are false.
                    active &= (localRegistry.SessionCountTotal < valueInt);
                    break;
                case AdsStrategyConditionType.SessionTotalCountHigherThan:
                    active &= localRegistry.SessionCountTotal > valueInt;
                    break;
                case AdsStrategyConditionType.SessionCountThisDayLowerThan:
                    active &= localRegistry.SessionCountThisDay < valueInt;
                    break;
                case AdsStrategyConditionType.SessionCountThisDayHigherThan:
                    active &= localRegistry.SessionCountThisDay > valueInt;
                    break;
                case AdsStrategyConditionType.InstallDaysLowerThan:
                    // Fractional days count: value 1.5 stays true until 36 hours after install.
                    active &= (DateTime.Now - localRegistry.InstallDate).TotalDays < valueFloat;
                    break;
                case AdsStrategyConditionType.InstallDaysHigherThan:
                    active &= (DateTime.Now - localRegistry.InstallDate).TotalDays > valueFloat;
                    break;
                case AdsStrategyConditionType.PlayDaysLowerThan:
                    active &= localRegistry.PlayDayCount < valueInt;
                    break;
                case AdsStrategyConditionType.PlayDaysHigherThan:
                    active &= localRegistry.PlayDayCount > valueInt;
                    break;
                case AdsStrategyConditionType.SessionMinutesLowerThan:
                    active &= (DateTime.Now - localRegistry.LastGameStart).TotalMinutes < valueFloat;
                    break;
                case AdsStrategyConditionType.SessionMinutesHigherThan:
                    active &= (DateTime.Now - localRegistry.LastGameStart).TotalMinutes > valueFloat;
                    break;
                case AdsStrategyConditionType.MinimumIntervalSinceLastAdInSpace:
                    // Uses this strategy's own AdSpace; value 5 with the last ad 4.9 minutes ago
                    // is false.
                    active &= (DateTime.Now - localRegistry.GetLastAdDisplayDate(this.AdSpace)).TotalMinutes > valueFloat;
                    break;
                case AdsStrategyConditionType.MinimumIntervalSinceLastInterstital:
                    active &= (DateTime.Now - localRegistry.LastInterstitialAd).TotalMinutes > valueFloat;
                    break;
                case AdsStrategyConditionType.MinimumIntervalSinceLastRewarded:
                    active &= (DateTime.Now - localRegistry.LastRewardedAd).TotalMinutes > valueFloat;
                    break;
                case AdsStrategyConditionType.PlayerValueHigherThan:
                    active &= HyperCubeSaveManager.Instance.GameSaveContainer.PlayerValue > valueFloat;
                    break;
                case AdsStrategyConditionType.PlayerValueLowerThan:
                    active &= HyperCubeSaveManager.Instance.GameSaveContainer.PlayerValue < valueFloat;
                    break;
                case AdsStrategyConditionType.MinimumPlaysSinceLastAdInSpace:
                    // Example: LastPlayIdx 12 and last ad in this space at play 9 gives 3, so
                    // value 3 is false and a fourth play is needed.
                    active &= (localRegistry.LastPlayIdx - localRegistry.GetLastAdDisplayPlayIndex(this.AdSpace)) > valueInt;
                    break;
                case AdsStrategyConditionType.MinimumPlaysSinceLastInterstital:
                    active &= (localRegistry.LastPlayIdx - localRegistry.LastInterstitialAdIdx) > valueInt;
                    break;
                case AdsStrategyConditionType.MinimumPlaysSinceLastRewarded:
                    active &= (localRegistry.LastPlayIdx - localRegistry.LastRewardedAdIdx) > valueInt;
                    break;
                case AdsStrategyConditionType.PlaysInSessionLowerThan:
                    active &= localRegistry.LastPlayIdxInSession < valueInt;
                    break;
                case AdsStrategyConditionType.PlaysInSessionHigherThan:
                    active &= localRegistry.LastPlayIdxInSession > valueInt;
                    break;
                case AdsStrategyConditionType.PlaysLowerThan:
                    active &= localRegistry.LastPlayIdx < valueInt;
                    break;
                case AdsStrategyConditionType.PlaysHigherThan:
                    active &= localRegistry.LastPlayIdx > valueInt;
                    break;
                case AdsStrategyConditionType.RandomPercent:
                    // Random.Range returns a float from 0 to 100, so value 30 passes about 30% of
                    // the time, 0 never and 100 almost always.
                    active &= UnityEngine.Random.Range(0, 100f) < valueFloat;
                    break;
                // Unrecognized condition types leave the result unchanged.
                default:
                    break;
            }
        }
        return active;
    }
}

/// <summary>
/// A single rule: Type selects the check in AdsStrategy.IsActive and Value is its threshold.
/// </summary>
public class AdsStrategyCondition
{
    [Newtonsoft.Json.JsonProperty("type")]
    public AdsStrategyConditionType Type;

    [Newtonsoft.Json.JsonProperty("value")]
    public float Value;
}
