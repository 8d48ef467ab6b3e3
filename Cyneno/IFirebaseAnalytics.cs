using System.Collections.Generic;

namespace Cyneno
{
    /// <summary>
    /// Platform service (DependencyService): sends analytics events.
    /// </summary>
    public interface IFirebaseAnalytics
    {
        void SendEvent(string eventId);

        void SendEvent(string eventId, string paramName, string value);

        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
