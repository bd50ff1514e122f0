// Stand-in for UnityEngine.SocialPlatforms (Unity social API): a local player who signs in, with scores and achievement
// progress kept in memory, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        bool underage { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// Carries only these members; Unity's ISocialPlatform also declares loading users, scores and
    /// achievements, creating leaderboards and achievements, and ShowLeaderboardUI.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
    }

    public class LocalUser : ILocalUser
    {
        public string userName { get { return "Local Player"; } }
        public string id { get { return "local-player"; } }
        public bool underage { get { return false; } }
        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in always succeeds at once in this stub and reports true to the callback in the
        /// same call.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Host.Notice("Social: " + userName + " signed in");
            if (callback != null)
            {
                callback(true);
            }
        }

        // For platforms that sign the player out.
        public void SignOut()
        {
            authenticated = false;
        }
    }

    // Unity's default platform. Also the base a platform such as PlayGamesPlatform can build on.
    public class Local : ISocialPlatform
    {
        private readonly LocalUser _localUser = new LocalUser();
        private readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();

        public ILocalUser localUser { get { return _localUser; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double kept;
            _progress[achievementID] = _progress.TryGetValue(achievementID, out kept) ? Math.Max(kept, progress) : progress;
            Host.Notice("Social: achievement " + achievementID + " progress " + _progress[achievementID]);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long kept;
            _scores[board] = _scores.TryGetValue(board, out kept) ? Math.Max(kept, score) : score;
            Host.Notice("Social: score " + score + " reported to " + board + " (best " + _scores[board] + ")");
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ShowAchievementsUI()
        {
            Host.Notice("Social: achievements UI: " + Describe(_progress));
        }

        // board null shows every leaderboard.
        public void ShowLeaderboardUI(string board)
        {
            Dictionary<string, long> shown = new Dictionary<string, long>();
            foreach (KeyValuePair<string, long> pair in _scores)
            {
                if (board == null || pair.Key == board)
                {
                    shown[pair.Key] = pair.Value;
                }
            }
            Host.Notice("Social: leaderboard UI" + (board == null ? string.Empty : " " + board) + ": " + Describe(shown));
        }

        private static string Describe<T>(Dictionary<string, T> kept)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, T> pair in kept)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            return parts.Count == 0 ? "(nothing)" : string.Join(", ", parts);
        }
    }
}
