/*
 * Holds fixed English captions and encouragements for the stats screens. They are consts, so their
 * text is built into every place that reads them. Unlike LocalString resources, they stay the same
 * in every language.
 */
namespace Cyneno.ThemePurple
{
    public static class PurpleStatString
    {
        public const string Progress_text = "Progress";
        public const string Change_for_the_better_text = "Change for the better";
        public const string Dont_forget_to_log_your_habits_text = "Don't forget to log your habits";
        public const string Keep_going_text = "Keep going";
        public const string You_should_be_proud_of_yourself_text = "You should be proud of yourself";
        public const string You_can_do_it_text = "You can do it";
        public const string View_your_progress_text = "View your progress";
        public const string View_your_growth_text = "View your growth";
        public const string Track_your_progress_text = "Track your progress";
        public const string Start_a_streak_text = "Start a streak";
        public const string See_your_improvement_text = "See your improvement";
        public const string Keep_it_up_text = "Keep it up";
        /// <summary>
        /// Headings for the completed counts and the weekly status.
        /// </summary>
        public const string Habits_completed_text = "Habits completed";
        public const string Tasks_completed_text = "Tasks completed";
        public const string Weekly_habit_status_text = "Weekly habit status";
    }
}
