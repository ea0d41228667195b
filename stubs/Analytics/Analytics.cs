// Stand-in for Unity Analytics (UnityEngine.Analytics): records each custom event (name and a copy of its
// parameters) in Analytics.SentEvents and logs it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        // Not part of Unity Analytics: every event sent, for tests to read.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            lock (SentEvents)
            {
                SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, copy));
            }
            Debug.Log("[Analytics stand-in] " + customEventName + " {" + string.Join(", ", copy.Select(kv => kv.Key + "=" + kv.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
