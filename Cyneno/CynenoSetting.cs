using System;

namespace Cyneno
{
    public static class CynenoSetting
    {
        public const string LocalDBFileName = "cyneno.db3";

        /// <summary>Purple screens only; the Violet types are not part of the app.</summary>
        public static bool IsVioletTheme { get; } = false;

        // Notification defaults, as CynenoLocalDB.SetDefaultLocalNotification sets them.
        public static TimeSpan MorningNotificationTime { get; set; } = new TimeSpan(7, 0, 0);
        public static TimeSpan NightNotificationTime { get; set; } = new TimeSpan(22, 0, 0);
        public static bool MorningNotificationEnabled { get; set; } = true;
        public static bool NightNotificationEnabled { get; set; } = false;

        public static bool IsAlreadyShownDreamAddTooltip { get; set; }
    }
}
