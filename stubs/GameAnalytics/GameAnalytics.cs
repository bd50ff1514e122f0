// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK, outside code): each event the game sends is printed as one
// line, written from the game's callers.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Warning,
        Critical
    }

    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public static class GameAnalytics
    {
        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Send("error " + severity + " \"" + message + "\"");
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // Here the receipt only adds "with receipt" to the line and the signature is ignored,
            // while the SDK sends both with the event for validation.
            Send("business " + amount + " " + currency + " " + itemType + ":" + itemId + " cart " + cartType + (string.IsNullOrEmpty(receipt) ? "" : " with receipt"));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Send("progression " + progressionStatus + " " + string.Join(":", new[] { progression01, progression02, progression03 }).TrimEnd(':') + " score " + score);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Send("resource " + flowType + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency + " " + itemType + ":" + itemId);
        }

        public static void NewDesignEvent(string eventName)
        {
            Send("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Send("design " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        private static void Send(string line)
        {
            Host.Notice("GameAnalytics: " + line);
        }
    }
}

namespace GameAnalyticsSDK.Setup
{
    // Placeholder: the game imports this namespace and uses nothing from it.
    public static class SetupNamespace
    {
    }
}
