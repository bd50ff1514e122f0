// Stand-in for the Facebook SDK for Unity (Facebook.Unity, old SDK, outside code): FB is never initialized, events are
// printed, and app-link requests answer a result with no link. Written from the game's callers.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    internal class AppLinkResult : IAppLinkResult
    {
        public string Error { get { return null; } }
        public string RawResult { get { return "{}"; } }
        public string Url { get { return string.Empty; } }
    }

    public static class Constants
    {
        public static bool IsMobile
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }
    }

    public static class FB
    {
        /// <summary>
        /// This is always false here, unlike the SDK, where it turns true once FB.Init has
        /// finished.
        /// </summary>
        public static bool IsInitialized { get { return false; } }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Host.Notice("Facebook: app event " + logEvent + (valueToSum.HasValue ? " = " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") + Describe(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Host.Notice("Facebook: purchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + Describe(parameters));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback);
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Answer(callback);
            }
        }

        private static void Answer(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null)
            {
                callback(new AppLinkResult());
            }
        }

        private static string Describe(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return string.Empty;
            }
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            return " {" + string.Join(", ", pairs) + "}";
        }
    }
}
