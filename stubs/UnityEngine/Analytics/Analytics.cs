// Stand-in for UnityEngine.Analytics (legacy Unity Analytics): prints each event as a notice, written from the game's callers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Host.Notice("Unity Analytics: transaction " + productId + " " + amount + " " + currency);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Host.Notice("Unity Analytics: event " + customEventName + data);
        }
    }
}
