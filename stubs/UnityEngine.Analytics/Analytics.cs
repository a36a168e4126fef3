// Stands in for Unity Analytics (namespace UnityEngine.Analytics): nothing is sent; each custom event is
// recorded in Analytics.Events.
namespace UnityEngine.Analytics
{
    using System.Collections.Generic;

    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        // Test side: every event sent, oldest first, with a copy of its data (clear it between tests).
        public static readonly List<(string Name, Dictionary<string, object> Data)> Events =
            new List<(string Name, Dictionary<string, object> Data)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add((customEventName, data));
            return AnalyticsResult.Ok;
        }
    }
}
