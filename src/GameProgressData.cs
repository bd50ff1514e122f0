/*
 * Player progress saved as JSON under the given keys: tutorial and ad flags, play counters,
 * mission state, owned characters and backgrounds, and a record of when each spot offer type was
 * last shown. The offer helpers keep one record per type, updating it in place, and report
 * DateTime.MinValue or 0 for a type never shown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class GameProgressData
{
	[JsonProperty("displayFPS")]
	public bool DisplayFPS;
	
	[JsonProperty("wasTutorialPlayed")]
	public bool WasTutorialPlayed;

	[JsonProperty("tutoGachaDisplayed")]
	public bool TutoGachaDisplayed;
	
	[JsonProperty("disabledAds")]
	public bool DisabledAds;

	[JsonProperty("didAutoReward")]
    public bool DidAutoReward;
	
	[JsonProperty("playIndex")]
	public int PlayIndex;
	
	[JsonProperty("lastVideoGiftPlayIndex")]
	public int LastVideoGiftPlayIndex;
	
	[JsonProperty("completedGames")]
	public long CompletedGames;

	[JsonProperty("startedGames")]
	public long StartedGames;

	[JsonProperty("missionId")]
	public string MissionId;
	
	[JsonProperty("missionObjective")]
	public SecureValue<long> MissionObjective = null;
	
	[JsonProperty("missionCounter")]
	public SecureValue<long> MissionCounter = null;

	[JsonProperty("lastSpotOfferDisplays")]
	public List<LastSpotOfferDisplay> LastSpotOfferDisplays = new List<LastSpotOfferDisplay>();

	[JsonProperty("lastPeriodicGiftIndex")]
	public int LastPeriodicGiftIndex = - 1;
	
	[JsonProperty("lastPeriodicGift")]
	public DateTime LastPeriodicGift = DateTime.MinValue;

    [JsonProperty("ownedIndies")]
    public HashSet<string> OwnedCharacters = new HashSet<string>() { "Indy" };

    [JsonProperty("selectedIndy")]
    public string SelectedCharacter = "Indy";

    [JsonProperty("unlockedBGs")]
    public List<int> UnlockedBGs = new List<int>();

	[JsonProperty("missionContext")]
	public string MissionContext = string.Empty;

	[JsonProperty("missionStart")]
	public DateTime MissionStart = DateTime.MinValue;

	public void AddBG(int bgID)
	{
		// Recreates the list if deserialization left it null; a duplicate ID is ignored.
		if (UnlockedBGs == null)
			UnlockedBGs = new List<int>();

		if (!UnlockedBGs.Contains(bgID))
		{
			UnlockedBGs.Add(bgID);
		}
	}
	
	/// <summary>
	/// Stamps the offer with the current local time and the current PlayIndex.
	/// </summary>
	public void SetLastOfferDisplay(SpotOfferTypes offerType)
	{
		SetLastOfferDisplay(offerType, DateTime.Now, PlayIndex);
	}

	public void SetLastOfferDisplay(SpotOfferTypes offerType, DateTime date, int playIdx)
	{
		// Updates an existing record in place, so repeated calls never add a second entry for the
		// same type.
		foreach (var d in LastSpotOfferDisplays)
		{
			if (d.OfferType == offerType)
			{
				d.Date = date;
				d.PlayIndex = playIdx;
				return;
			}
		}
		
		var display = new LastSpotOfferDisplay()
		{
			OfferType = offerType,
			Date = date,
			PlayIndex = playIdx
		};
		LastSpotOfferDisplays.Add(display);
	}

	public DateTime GetLastOfferDisplayDate(SpotOfferTypes offerType)
	{
		foreach (var d in LastSpotOfferDisplays)
		{
			if (d.OfferType == offerType)
			{
				return d.Date;
			}
		}
		
		// DateTime.MinValue means no display was recorded for this type.
		return DateTime.MinValue;
	}

	public int GetLastOfferDisplayPlayIdx(SpotOfferTypes offerType)
	{
		foreach (var d in LastSpotOfferDisplays)
		{
			if (d.OfferType == offerType)
			{
				return d.PlayIndex;
			}
		}
		
		// 0 when never shown, the same value as a display at play index 0.
		return 0;
	}
}

/// <summary>
/// One display record per offer type, mutated in place by SetLastOfferDisplay.
/// </summary>
public class LastSpotOfferDisplay
{
	[JsonProperty("type")]
	public SpotOfferTypes OfferType;
	
	[JsonProperty("date")]
	public DateTime Date;
	
	[JsonProperty("idx")]
	public int PlayIndex;
}
