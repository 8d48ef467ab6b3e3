using System;

namespace Cyneno.Modules.NotificationTest {
    /// <summary>
    /// A daily notification as DFNotifier holds it.
    /// </summary>
    public class DFNotificationRequest {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public TimeSpan Time { get; set; }
        public AndroidRequestOptions Options { get; set; }
    }
}
