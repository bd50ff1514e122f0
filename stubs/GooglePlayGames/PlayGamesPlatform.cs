// Stand-in for Google Play Games for Unity (GooglePlayGames, plugin before v0.11, outside code): the social platform
// of a local player who signs in, with scores and achievement progress kept in memory (the engine stand-in's Local
// platform), written from the game's callers.
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform _instance;
        private static PlayGamesClientConfiguration _configuration;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _configuration = configuration;
        }

        // Makes the Play Games platform the one Social uses; one instance for the whole run.
        public static PlayGamesPlatform Activate()
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
                Host.Notice("Google Play Games: activated" + (_configuration == null ? " with the default configuration" : ""));
            }
            Social.Active = _instance;
            return _instance;
        }

        public bool IsAuthenticated()
        {
            return localUser.authenticated;
        }

        public void SignOut()
        {
            ((LocalUser)localUser).SignOut();
            Host.Notice("Google Play Games: signed out");
        }
    }
}
