// Stand-in for the phone platform: analytics events go to the host's log.
using System.Collections.Generic;
using System.Linq;

namespace Cyneno.Host
{
    public class HostFirebaseAnalytics : IFirebaseAnalytics
    {
        /// <summary>
        /// Events only go to the host log; nothing is sent to Firebase Analytics.
        /// </summary>
        public void SendEvent(string eventId) => HostLog.Write("analytics: " + eventId);

        public void SendEvent(string eventId, string paramName, string value) =>
            HostLog.Write("analytics: " + eventId + " " + paramName + "=" + value);

        public void SendEvent(string eventId, IDictionary<string, string> parameters) =>
            HostLog.Write("analytics: " + eventId + " " + string.Join(" ", parameters?.Select(p => p.Key + "=" + p.Value) ?? new string[0]));
    }
}
