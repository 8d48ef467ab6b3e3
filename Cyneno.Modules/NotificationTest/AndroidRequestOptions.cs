namespace Cyneno.Modules.NotificationTest {
    /// <summary>
    /// How an Android notification looks: its channel, colours and icon.
    /// </summary>
    public class AndroidRequestOptions {
        public string AndroidChannelName { get; set; }
        public int AndroidColor { get; set; }
        public int AndroidLedColor { get; set; }
        public string AndroidIconName { get; set; }
    }
}
