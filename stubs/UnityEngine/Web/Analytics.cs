// Stand-in for the Unity Analytics service (UnityEngine.Analytics): an event is logged with its
// parameters instead of being sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty
                : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
            Debug.Log("Analytics event " + customEventName + data);
            // Always Ok in this stub, whereas the Unity service can return the other results, such
            // as NotInitialized or TooManyRequests.
            return AnalyticsResult.Ok;
        }
    }
}
