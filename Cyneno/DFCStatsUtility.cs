using System;

namespace Cyneno
{
    public static class DFCStatsUtility
    {
        public static DateTime PivotDay { get; set; } = DateTime.Now;
        public static DateTime PivotMonth { get; set; } = DateTime.Today;

        /// <summary>
        /// Days from the given day back to the first day of its week (Monday): 0 to -6.
        /// </summary>
        public static int GetDayOfWeekOffset(DateTime day)
        {
            return -(((int)day.DayOfWeek + 6) % 7);
        }
    }
}
