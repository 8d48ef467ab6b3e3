/*
 * Gives other names for three item type keys, the font family names the layouts use, and temporary
 * item ids.
 */
using System;

namespace Cyneno
{
    public static class DFUtility
    {
        /// <summary>
        /// Each alias equals its DFConstants key, so stored types can be compared against either
        /// name.
        /// </summary>
        public const string GoalDream = DFConstants.ITEMTYPE_DREAM;
        public const string ActivityHabit = DFConstants.ITEMTYPE_HABIT;
        public const string ActivityTask = DFConstants.ITEMTYPE_TASK;

        public static string GetFontFamily() => "NotoSans-Regular";

        public static string GetFontFamilyBold() => "NotoSans-Bold";

        public static string GetRubikFontFamily() => "Rubik-Regular";

        public static string GetRubikFontFamilyLight() => "Rubik-Light";

        public static string GetRubikFontFamilyMedium() => "Rubik-Medium";

        /// <summary>A new id for an item the server has not numbered yet.</summary>
        public static string GetTempID() => "temp-" + Guid.NewGuid().ToString("N");
    }
}
