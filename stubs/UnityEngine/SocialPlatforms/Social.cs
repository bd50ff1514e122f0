// Stand-in for UnityEngine.Social (Unity social API): the active social platform, written from the game's callers.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform _active;

        // Unity's default is the Local platform; PlayGamesPlatform.Activate sets itself here.
        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}
