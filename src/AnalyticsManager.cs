using System.Collections.Generic;
using SA.Analytics;
using UnityEngine;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Setup;
using UnityEngine.Analytics;
using System;
using Facebook.Unity;

/// <summary>
/// A manager to simplify Unity analytics event tracking and value tracking
/// </summary>
public class AnalyticsManager
{
    bool _isInit = false;
    private static AnalyticsManager _instance = new AnalyticsManager();
    public static AnalyticsManager Instance { get { return _instance; } }

    List<TimeTrackedEvent> _TrackedEvents = new List<TimeTrackedEvent>();
    /// <summary>
    /// Tracks an event using GA, UAnalytics and any other services
    /// </summary>
    public void TrackErrorEvent(GAErrorSeverity severity, string errCode, string reason)
    {
        try
        {
            // The code gets the "ERROR # " prefix only on the Unity Analytics and Facebook side,
            // while GameAnalytics receives the raw code joined with the reason.
            string errorEventName = "ERROR # " + errCode;
            GameAnalytics.NewErrorEvent(severity, errCode + " : " + reason);

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"severity", severity.ToString()},
                {"errorCode", errCode},
                {"reason", reason}
            };
            TrackEvent(errorEventName, data);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Failed Tracking Error : " + ex.Message);
        }
    }
    /// <summary>
    /// Track a monetization event using GA and other services
    /// </summary>
    public void TrackPurchase(float dollarValue, string currencyIsoCode, decimal price, string inAppName, string inAppID, string inAppShop, string receipt, string signature = null)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data["InAppName"] = inAppName;
        data["InAppId"] = inAppID;
        data["InAppShop"] = inAppShop;
        // This converts dollars to the nearest whole cent, so 4.99 (498.99997 cents as a float)
        // becomes 499. GameAnalytics receives this amount in "USD", whatever currencyIsoCode says.
        int amount = Mathf.RoundToInt(dollarValue * 100);

        try
        {
            GameAnalytics.NewBusinessEventGooglePlay("USD", amount, inAppName, inAppID, inAppShop, receipt, signature);
            Analytics.Transaction(inAppID, price, currencyIsoCode, receipt, signature);

            //Facebook
            if (FB.IsInitialized)
            {
                // Facebook and Unity Analytics get the local price and currency, not the cent
                // amount sent to GameAnalytics.
                FB.LogPurchase((float)price, currencyIsoCode, data);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("GameAnalytics Monetization tracking failed : " + ex.Message);
        }
    }
    /// <summary>
    /// Track a progression event on GA and other services
    /// </summary>
    public void TrackProgression(ProgressionEventState status, Dictionary<string, object> data, int? val)
    {
        GAProgressionStatus gaProgression;
        if (status == ProgressionEventState.Completed)
            gaProgression = GAProgressionStatus.Complete;
        else if (status == ProgressionEventState.Failed)
            gaProgression = GAProgressionStatus.Fail;
        else
            gaProgression = GAProgressionStatus.Start;

        try
        {
            string[] helper = new string[3];
            int i = 0;
            // Only the first three values become GA progression levels, as text, in dictionary
            // enumeration order. Fewer than three leaves the rest null. A null data throws, and
            // the catch below only logs it.
            foreach (object t in data.Values)
            {
                if (i < helper.Length)
                    helper[i++] = t == null ? null : t.ToString();
            }

            GameAnalytics.NewProgressionEvent(gaProgression, helper[0], helper[1], helper[2], val.HasValue ? val.Value : 0);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("GameAnalytics progression tracking failed : " + ex.Message);
        }

        // A copy gets the status, so the caller's dictionary is left as it was and may be null or
        // passed again.
        data = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
        data.Add("status", status.ToString());
        TrackEvent("Progress", data, val.HasValue ? (float)val.Value : (float?)null);
    }
    /// <summary>
    /// Tracks a ressource event from a GA and other services
    /// </summary>
    public void TrackResource(TransactionType mode, string currency, float amount, string itemType, string itemId)
    {
        // An empty itemId falls back to itemType, so GA always gets an item id.
        if (string.IsNullOrEmpty(itemId))
            itemId = itemType;

        try
        {
            // Every mode other than Gain is reported as a sink.
            GAResourceFlowType gaResourceType = (mode == TransactionType.Gain) ? GAResourceFlowType.Source : GAResourceFlowType.Sink;
            GameAnalytics.NewResourceEvent(gaResourceType, currency, amount, itemType, itemId);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("GameAnalytics ressource tracking failed : " + ex.Message);
        }
    }
    /// <summary>
    /// Track a design event using GA, Unity analytics and other services
    /// </summary>
    public void TrackDesign(string eventName, float? val, Dictionary<string, object> data = null)
    {
        // More than five parameters drops the event on every service, not just GA.
        if (data != null && data.Keys.Count > 5)
        {
            Debug.LogError("Event tracking failed, tracking " + eventName + " with more than allowed number of params");
            return;
        }

        string gaEventstring = eventName;

        if (data != null)
        {
            // Values are joined as text in enumeration order, so {a:"x", b:3} on "Shop" gives
            // "Shop:x:3".
            foreach (object t in data.Values)
            {
                gaEventstring += ":" + t;
            }
        }

        try
        {
            if (val.HasValue)
            {
                GameAnalytics.NewDesignEvent(gaEventstring, val.HasValue ? val.Value : 0);
            }
            else
            {
                GameAnalytics.NewDesignEvent(gaEventstring);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("GameAnalytics design tracking failed : " + ex.Message);
        }

        TrackEvent(eventName, data, val);
    }

    /// <summary>
    /// Track an event using Unity analytics and other services
    /// </summary>
    private void TrackEvent(string eventName, Dictionary<string, object> data = null, float? eventValue = null)
    {
        try
        {
            //Facebook
            if (FB.IsInitialized)
            {
                // Facebook is logged before "value" is added, so it gets the value only as the
                // separate argument.
                FB.LogAppEvent(eventName, eventValue, data ?? new Dictionary<string, object>());
            }

            if (eventValue.HasValue)
            {
                // A copy gets the value, so the caller's dictionary can be passed again.
                data = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
                data.Add("value", eventValue);
            }

            Analytics.CustomEvent(eventName, data);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Analytics track event failed : " + ex.Message);
        }
    }

    public void BeginTimedEvent(string eventName, Dictionary<string, object> dimensions)
    {
        TimeTrackedEvent tte = new TimeTrackedEvent(eventName, dimensions, DateTime.UtcNow.ToUniversalTime());
        // A second Begin with a running name is ignored and keeps the first start time.
        if (_TrackedEvents.Find(O => O.Name == eventName) != null)
        {
            return;
        }
        _TrackedEvents.Add(tte);
    }
    public void EndTimedEvent(string eventName)
    {
        TimeTrackedEvent tte = _TrackedEvents.Find(O => O.Name == eventName);
        if (tte != null)
        {
            // Elapsed is read at end time in seconds. An event started 2.5 s earlier reports 2.5
            // under "<name>_timed". Dimensions pass through TrackDesign, so more than five drops
            // it.
            TrackDesign(tte.Name + "_timed", tte.Elapsed, tte.Data);
            _TrackedEvents.Remove(tte);
        }
    }

    public void InitAnalytics()
    {
        // This only sets a flag; no service is started here.
        if (!_isInit)
        {
            _isInit = true;
        }
    }

    class TimeTrackedEvent
    {
        public string Name;
        public Dictionary<string, object> Data;
        public DateTime StartTime;
        public float Elapsed
        {
            get
            {
                // Both times are UTC, so local clock zone changes do not skew the duration.
                TimeSpan diff = DateTime.UtcNow.ToUniversalTime() - StartTime;
                return (float)diff.TotalSeconds;
            }
        }
        public TimeTrackedEvent(string name, Dictionary<string, object> data, DateTime start)
        {
            Name = name;
            Data = data;
            StartTime = start;
        }

    }

}
