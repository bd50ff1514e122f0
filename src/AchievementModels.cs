/*
 * Tracks a player's achievement progress against definitions held by AchievementsManager. Named
 * counters are created on first use and changed by UpdateAchievement, which then checks every
 * definition whose Signal equals the counter id against its Goal. A definition is completed by
 * adding its Id to CompletedAchievements and reporting 100 for its AndroidID to
 * SocialPlatformsManager. When a counter is set lower with an absolute update, completed
 * definitions it no longer reaches are reset and reported as 0. AchievementsManager.Instance must
 * have loaded its definitions before updates or refreshes, or nothing is matched.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class Achievement
{
    [JsonProperty("id")]
    public string Id;

    [JsonProperty("signal")]
    public string Signal;

    [JsonProperty("goal")]
    public int Goal;

    [JsonProperty("androidID")]
    public string AndroidID = string.Empty;

    [JsonProperty("iOSID")]
    public string IosID = string.Empty;

    
}

public class AchievementsProgressionModel
{
    [JsonProperty("completedAchievements")]
    public List<string> CompletedAchievements = new List<string>();

    [JsonProperty("startTime")]
    public DateTime StartTime = DateTime.MinValue;

    [JsonProperty("achievementCounters")]
    public List<AchievementCounter> AchievementCounters = new List<AchievementCounter>();

    #region ACHIEVEMENT_MANAGEMENT

    /// <summary>
    /// Only the completed ids are cleared; counters keep their values, so the next update of a
    /// counter already past a goal completes that achievement again.
    /// </summary>
    public void ResetChallenges()
    {
        StartTime = DateTime.Today;
        CompletedAchievements.Clear();
    }

    public bool IsInAchievementCounters(string id)
    {
        foreach (AchievementCounter ac in AchievementCounters)
        {
            if (ac.Id == id)
            {
                return true;
            }
        }
        return false;
    }

    public AchievementCounter GetAchievementCounter(string id)
    {
        foreach (AchievementCounter ac in AchievementCounters)
        {
            if (ac.Id == id)
            {
                return ac;
            }
        }
        return null;
    }

    public bool RemoveAchievementCounter(string id)
    {
        for (int i = 0; i < AchievementCounters.Count; i++)
        {
            if (AchievementCounters[i].Id == id)
            {
                AchievementCounters.RemoveAt(i);
                return true;
            }

        }
        return false;

    }

    /// <summary>
    /// Example: counter "kills" at 3, UpdateAchievement("kills", 2) gives 5, and a definition with
    /// Signal "kills" and Goal 5 completes. With absolute=true, val=4 and allowLower=true, the
    /// counter becomes 4 and that completed definition is reset.
    /// </summary>
    public void UpdateAchievement(string counter, int val = 1, bool absolute = false, bool allowLower = false)
    {

        // Creating a zero counter first means the loop below always finds a match for this id.
        if (!IsInAchievementCounters(counter))
        {
            AchievementCounter ac = new AchievementCounter();
            ac.Id = counter;
            ac.Value = 0L;
            AchievementCounters.Add(ac);
        }

        foreach (AchievementCounter ac in AchievementCounters)
        {
            if (ac.Id == counter)
            {
                if (absolute)
                {
                    // Without allowLower an absolute update can only raise the value: setting 4
                    // over a stored 5 is ignored.
                    if (allowLower || val > (long)ac.Value)
                    {
                        ac.Value = (long)val;
                    }
                }
                else
                {
                    // A negative val lowers the counter, but a relative update never resets
                    // completed achievements, because the reset branch needs absolute and
                    // allowLower.
                    ac.Value = (long)ac.Value + val;
                }

                // Several definitions may share one signal with different goals; each is checked
                // against the new value.
                foreach (Achievement ac2 in AchievementsManager.Instance.Achievements)
                {
                    // The Contains check stops an achievement that is already completed from being
                    // added and reported again.
                    if (ac.Id == ac2.Signal && (long)ac.Value >= ac2.Goal && !CompletedAchievements.Contains(ac2.Id))
                    {

                        CompleteAchievement(ac2);
                    }
                    else if (allowLower && absolute && ac.Id == ac2.Signal && (long)ac.Value < ac2.Goal && CompletedAchievements.Contains(ac2.Id))
                    {
                        ResetAchievement(ac2);
                    }
                }
                // Only the first counter with this id is updated.
                break;
            }
        }
    }

    /// <summary>
    /// An unknown id returns 0, the same as a counter that exists with value 0.
    /// </summary>
    public long GetValueOfAchievementCounter(string achivementId)
    {
        foreach (AchievementCounter ac in AchievementCounters)
        {
            if (ac.Id == achivementId)
            {
                return (long)ac.Value;
            }
        }
        return 0;
    }

    private void ResetAchievement(Achievement achievement)
    {
        CompletedAchievements.Remove(achievement.Id);
        SocialPlatformsManager.Instance.ReportAchievementProgress(achievement.AndroidID, 0, null);
    }

    /// <summary>
    /// With register false the id is not added again; the refresh pass relies on this while it
    /// iterates CompletedAchievements, since adding to a List during a foreach over it throws.
    /// </summary>
    private void CompleteAchievement(Achievement achievement, bool register = true)
    {
        if (register)
        {
            CompletedAchievements.Add(achievement.Id);
        }

        // Only the Android id is reported here; IosID is not read in this method.
        SocialPlatformsManager.Instance.ReportAchievementProgress(achievement.AndroidID, 100, null);

        Debug.Log("<color=green>" + string.Format("Achievement completed : {0}", achievement.Id) + "</color>");
    }

    public bool IsAchievementCompleted(string id)
    {
        foreach (string s in CompletedAchievements)
        {
            if (s == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Re-sends 100% progress for every stored completed id that still has a definition; ids with
    /// no matching definition are skipped.
    /// </summary>
    public void RefreshAchievementsComplitionOnSocialPlatforms()
    {
        if (CompletedAchievements != null && CompletedAchievements.Count > 0)
        {
            foreach (string s in CompletedAchievements)
            {

                Achievement a = AchievementsManager.Instance.GetAchievementByID(s);

                if (a != null)
                {
                    CompleteAchievement(a, false);
                }
            }
        }
    }
    #endregion //ACHIEVEMENT_MANAGEMENT
}

/// <summary>
/// A named counter persisted as "id" and "value"; code reads the value through a (long) cast.
/// </summary>
public class AchievementCounter
{
    [JsonProperty("id")]
    public string Id;

    [JsonProperty("value")]
    public SecureValue<long> Value = 0L;
}
