using System;
using SQLite;

namespace Cyneno
{
    /// <summary>
    /// Row of CynenoLocalDB: one user's notification settings, keyed by the user's Id.
    /// </summary>
    public class CynenoLocalSetting
    {
        [PrimaryKey]
        public string Id { get; set; }
        public TimeSpan MorningNotificationTime { get; set; }
        public TimeSpan NightNotificationTime { get; set; }
        public bool MorningNotificationEnabled { get; set; }
        public bool NightNotificationEnabled { get; set; }
    }
}
