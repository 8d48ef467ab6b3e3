/*
 * Builds display text: quoted titles cut to a fixed length, a habit's repeat-days line from its
 * day bit mask, and the bold-title-over-body FormattedStrings shown in the info, terms and privacy
 * dialogs. All members are static and share no state besides the localized strings they read.
 */
using System.Collections.Generic;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    public static class DFCStringService
    {
        /// <summary>
        /// Length and Substring count UTF-16 code units, so the limit is in code units, not visible
        /// characters.
        /// </summary>
        private const int MaximumTruncatedLength = 30;

        /// <summary>Shortens a text quoted in a dialog to 30 characters plus "...".</summary>
        public static string TruncateString(string text)
        {
            // Text of exactly 30 characters comes back unchanged. Text of 35 characters becomes
            // its first 30 plus "...", 33 in all. Null passes straight through.
            if (text == null || text.Length <= MaximumTruncatedLength)
            {
                return text;
            }
            return text.Substring(0, MaximumTruncatedLength) + "...";
        }

        /// <summary>
        /// Repeat-days text of a Dayofweek mask: "" (no day), every day, weekdays, weekends or the day names.
        /// </summary>
        public static string GenerateRepeatDaysString(string dayofweek)
        {
            // Day bit order: bit 0 = Monday, 1 = Tuesday, ... 5 = Saturday, 6 = Sunday (higher bits ignored).
            int.TryParse(dayofweek, out int mask);
            // A null or non-numeric mask fails TryParse and leaves 0, which ends as the empty
            // string. Masking first keeps stray high bits from spoiling the exact matches below.
            mask &= DFCHabitRepeatDaysLayout.DayBits;
            switch (mask)
            {
                case 0:
                    return "";
                // The full patterns are checked before listing days, so they get a single word:
                // all seven bits, Monday to Friday (bits 0–4), or Saturday and Sunday (bits 5–6).
                case 0b1111111:
                    return LocalString.Everyday_text;
                case 0b0011111:
                    return LocalString.Weekday_text;
                case 0b1100000:
                    return LocalString.Weekend_text;
            }
            // The array is indexed by bit number, so this order must match the bit order described
            // above.
            string[] dayNames =
            {
                LocalString.Monday_mid, LocalString.Tuesday_mid, LocalString.Wednesday_mid, LocalString.Thursday_mid,
                LocalString.Friday_mid, LocalString.Saturday_mid, LocalString.Sunday_mid
            };
            var days = new List<string>();
            // Example: "5" is 0b101, bits 0 and 2. That gives the Monday and Wednesday names
            // joined with ", ".
            for (int i = 0; i < 7; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    days.Add(dayNames[i]);
                }
            }
            return string.Join(", ", days);
        }

        /// <summary>
        /// These properties are expression-bodied, so every read builds a new FormattedString with
        /// new spans.
        /// </summary>
        public static FormattedString InfoDreamFormattedString => CreateFormattedString(LocalString.Dream_text, LocalString.Add_dream_instruction);

        public static FormattedString InfoHabitFormattedString => CreateFormattedString(LocalString.Habit_text, LocalString.Add_habit_instruction);

        public static FormattedString InfoTaskFormattedString => CreateFormattedString(LocalString.Task_text, LocalString.Add_task_instruction);

        public static FormattedString TermsOfUseFormattedString => CreateFormattedString("Terms of Use", LocalString.Copyright_body_text + "\n\n" + LocalString.Copyright_title_text);

        public static FormattedString PrivacyPolicyFormattedString => CreateFormattedString("Privacy Policy", LocalString.Copyright_body_text + "\n\n" + LocalString.Copyright_title_text);

        /// <summary>A bold title line over a body text, for the scroll dialog.</summary>
        private static FormattedString CreateFormattedString(string title, string body)
        {
            // Title and body share the dark detail color and differ only in font, size (18 against
            // 14) and the body's 1.3 line height. The title's two newlines leave a blank line
            // before the body.
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span
            {
                Text = title + "\n\n",
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 18,
                TextColor = DFTheme.ColorDetailDark
            });
            formattedString.Spans.Add(new Span
            {
                Text = body,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 14,
                TextColor = DFTheme.ColorDetailDark,
                LineHeight = 1.3
            });
            return formattedString;
        }
    }
}
