// Stand-in for UnityEngine.Analytics (Unity Analytics, not rebuilt): custom events are recorded in memory.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();
        /// <summary>
        /// Always returns Ok; Unity's limits on item count and size go unchecked.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>()));
            return AnalyticsResult.Ok;
        }
    }
}
