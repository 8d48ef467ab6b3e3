/*
 * Shows the habit figures: habits formed out of all habits with a percentage, all-time
 * completions, and the best streak of any habit. The constructor builds a header and three labels
 * inside a padded StackLayout, which handles all measuring and layout. OnAppearing refills the
 * labels from DFAItemHistoryManager.Instance, so they stay empty until it runs. A tap anywhere on
 * the section pushes DFCHabitsCompletedLayout.Instance through CynenoPageManager.
 */
using System;
using System.Linq;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Stats section on habits: formed habits, all-time completions and the best streak. A tap
    /// opens the habits completed by day.
    /// </summary>
    public class DFCStatsHabitProgressLayout : DFALayout
    {
        private readonly StackLayout _stackLayout;
        private readonly Label _formedLabel;
        private readonly Label _completedLabel;
        private readonly Label _streakLabel;

        public DFCStatsHabitProgressLayout()
        {
            BackgroundColor = Color.White;
            _stackLayout = new StackLayout
            {
                Padding = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
                Children =
                {
                    new Label
                    {
                        Text = LocalString.Habit_progress_text,
                        TextColor = DFTheme.ColorStatsDetailPageTitleText,
                        FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                        FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value
                    },
                    (_formedLabel = CreateFigureLabel()),
                    (_completedLabel = CreateFigureLabel()),
                    (_streakLabel = CreateFigureLabel())
                }
            };
            Children.Add(_stackLayout);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The recognizer sits on the layout itself rather than on a label, so it covers the
            // whole section.
            tapGestureRecognizer.Tapped += (sender, e) => CynenoPageManager.Instance.Push(DFCHabitsCompletedLayout.Instance);
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        private static Label CreateFigureLabel() => new Label
        {
            TextColor = DFTheme.ColorListDarkText,
            FontFamily = DFUtility.GetRubikFontFamily(),
            FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value
        };

        public override void OnAppearing()
        {
            var history = DFAItemHistoryManager.Instance;
            // Math.Round rounds halves to even. For example, 1 formed out of 8 gives 0.125, which
            // becomes 12.5 and then 12%.
            _formedLabel.Text = $"{LocalString.Habit_formed_text}  {history.NumHabitFormed()} / {history.NumHabit()} ({Math.Round(history.PercentHabitFormed() * 100)}%)";
            _completedLabel.Text = $"{PurpleStatString.Habits_completed_text}  {history.NumHabitAllTimeCompletion()}";
            // The best streak is the largest NumHabitBestStreak among all habits. Enumerable.Max
            // throws on an empty list, so the code shows 0 when there are no habits.
            var habits = DFAItemModelManager.Instance.GetItemModelList(DFConstants.ITEMTYPE_HABIT);
            // No resource names streaks.
            _streakLabel.Text = $"Best streak  {(habits.Count == 0 ? 0 : habits.Max(habit => history.NumHabitBestStreak(habit.ValidID)))}";
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _stackLayout.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _stackLayout.Layout(new Rectangle(x, y, width, height));
    }
}
