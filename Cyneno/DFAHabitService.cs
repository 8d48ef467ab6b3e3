using System;

namespace Cyneno
{
    public static class DFAHabitService
    {
        /// <summary>
        /// Reads the Dayofweek mask in the order of DFCStringService.GenerateRepeatDaysString:
        /// bit 0 = Monday ... bit 6 = Sunday. A null or unparsable mask schedules no day.
        /// </summary>
        public static bool IsHabitScheduled(DFAItemModel habit, DateTime day)
        {
            int.TryParse(habit.Dayofweek, out int mask);
            return (mask & (1 << (((int)day.DayOfWeek + 6) % 7))) != 0;
        }
    }
}
