/*
 * Holds game tuning values read from JSON under the given keys, with field initializers as
 * fallbacks when a key is absent. Two members derive values: PeriodicRewardValue draws a random,
 * step-rounded reward bounded by the min and max, and GetPeriodicGiftDelaysMin reads one entry
 * from the delimited delay list.
 */
using Newtonsoft.Json;

public class GameConfig : HCBaseConfigData
{
	[JsonProperty("minScoreToContinue")]
	public int MinScoreToContinue;
	
	[JsonProperty("continuCost")]
	public SecureValue<long> ContinueCost = 20;
	
	[JsonProperty("watchVideoRewardValue")]
	public int WatchVideoRewardValue = 10;
	
	[JsonProperty("minPeriodicRewardValue")]
	public int MinPeriodicRewardValue = 10;
	
	[JsonProperty("maxPeriodicRewardValue")]
	public int MaxPeriodicRewardValue = 100;
	
	[JsonProperty("stepPeriodicRewardValue")]
	public int StepPeriodicRewardValue = 5;
	
    /// <summary>
    /// Computed anew on each read and kept out of JSON, so two reads can differ. The int overload
    /// of Random.Range excludes its upper bound, hence the +1. Rounding always moves up a full
    /// step, even from an exact multiple: with step 5, 47 becomes 50 and 50 becomes 55;
    /// StepPeriodicRewardValue must be nonzero for the integer division.
    /// </summary>
    [JsonIgnore]
    public int PeriodicRewardValue { get
        {
            //Random value
            int rewardValue = UnityEngine.Random.Range(MinPeriodicRewardValue, MaxPeriodicRewardValue + 1);

            //round up to the next step
            rewardValue = ((rewardValue / StepPeriodicRewardValue) + 1) * StepPeriodicRewardValue;

            //Min and max clamp
            rewardValue = UnityEngine.Mathf.Max(rewardValue, MinPeriodicRewardValue);
            // Caps overshoot from rounding: with the defaults a draw of 98 rounds to 100 and 100
            // rounds to 105, which this brings back to 100.
            rewardValue = UnityEngine.Mathf.Min(rewardValue, MaxPeriodicRewardValue);

            return rewardValue;
        } }

    [JsonProperty("rateRewardValue")]
	public int RateRewardValue = 5;
	
	[JsonProperty("periodicGiftDelaysMins")]
	public string PeriodicGiftDelaysMins = "3,6,30,60,180,360";
	
	[JsonProperty("videoGiftFreqGames")]
	public int VideoGiftFreqGames = 4;
	
	[JsonProperty("gachaPrice")]
	public int GachaPrice = 500;
	
	[JsonProperty("shareRemindFreq")]
	public int ShareRemindFreq = 4;
	
	[JsonProperty("gatchaRemindFreq")]
	public int GatchaRemindFreq = 4;
	
	[JsonProperty("periodicGiftRemindFreq")]
	public int PeriodicGiftRemindFreq = 4;
	
	[JsonProperty("videoGiftRemindFreq")]
	public int VideoGiftRemindFreq = 4;
	
	[JsonProperty("challengeRemindFreq")]
	public int ChallengeRemindFreq = 4;

	[JsonProperty("shareOdds")]
	public float ShareOdds = 1;
	
	[JsonProperty("gatchaOdds")]
	public float GatchaOdds = 0.5f;
	
	[JsonProperty("periodicGiftOdds")]
	public float PeriodicGiftOdds = 0.5f;
	
	[JsonProperty("videoGiftOdds")]
	public float VideoGiftOdds = 0.5f;
	
	[JsonProperty("challengeOdds")]
	public float ChallengeOdds = 0.5f;
	
	[JsonProperty("gatchaOddsWhenReady")]
	public float GatchaOddsWhenReady = 2f;
	
	[JsonProperty("periodicGiftOddsWhenReady")]
	public float PeriodicGiftOddsWhenReady = 2f;
	
	[JsonProperty("challengeOddsWhenReady")]
	public float ChallengeOddsWhenReady = 2f;
	
	[JsonProperty("missionDurationHours")]
	public float MissionDurationHours = 10f;

	[JsonProperty("missionReward")]
	public int MissionReward = 100;

	[JsonProperty("removeAdsOdds")]
	public float RemoveAdsOdds = 1;
	
	[JsonProperty("buyIndyOdds")]
	public float BuyIndyOdds = 1;
	
	[JsonProperty("rateOdds")]
	public float RateOdds = 1;

    [JsonProperty("coinsSegmentRate")]
    public int CoinsSegmentRate = 10;
	/// <summary>
	/// Splits on spaces, commas, semicolons and line breaks, skipping empty pieces. An index past
	/// the end returns the last delay, so with the default list idx 9 yields 360; the list needs at
	/// least one numeric entry, and negative indexes are not clamped.
	/// </summary>
	public int GetPeriodicGiftDelaysMin(int idx)
	{
		string[] vals = PeriodicGiftDelaysMins.Split(" ,;\r\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		if (idx >= vals.Length)
			idx = vals.Length - 1;
		return int.Parse (vals [idx]);
	}
}
