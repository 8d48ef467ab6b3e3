/*
 * Holds the item type keys compared across the app, the day that habit progress refers to, and
 * fixed caps on item counts.
 */
using System;

namespace Cyneno
{
    public static class DFConstants
    {
        public const string ITEMTYPE_TODAY = "today";
        public const string ITEMTYPE_DREAM = "dream";
        public const string ITEMTYPE_HABIT = "habit";
        public const string ITEMTYPE_TASK = "task";
        public const string ITEMTYPE_MILESTONE = "milestone";

        /// <summary>The day the habits' check state refers to.</summary>
        public static DateTime DateTimeHabitProgress { get; set; } = DateTime.Today;

        /// <summary>
        /// Each kind has a current cap and a larger total cap; these are consts, so their values
        /// are built into the code that reads them.
        /// </summary>
        public const int MaximumCurrentDreamCount = 20;
        public const int MaximumTotalDreamCount = 100;
        public const int MaximumCurrentHabitCount = 30;
        public const int MaximumTotalHabitCount = 150;
        public const int MaximumCurrentTaskCount = 100;
        public const int MaximumTotalTaskCount = 1000;
        public const int MaximumCurrentWizardCount = 5;
        public const int MaximumTotalWizardCount = 20;
    }
}
