/*
 * Shows one habit in two rows. The top row holds its description and its current and best streak.
 * The bottom row holds seven day marks for the week that contains DFCStatsUtility.PivotDay.
 * Everything is read once in the constructor from the habit and DFAItemHistoryManager.Instance, so
 * a built item does not follow later checks; a fresh item must be built to show them.
 * LayoutChildren leaves DFCStatsDaySelectIndicator.SideButtonWidth free on each side, which lines
 * the marks up under that indicator's day columns.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// One habit in the weekly habit status: its description, its current and best streak, and a
    /// mark for each day of the pivot day's week, in the columns of DFCStatsDaySelectIndicator.
    /// Marks: ✓ checked, ○ scheduled but not checked, – not scheduled, · later than today.
    /// </summary>
    public class DFCStatsHabitItemLayout : DFALayout
    {
        /// <summary>
        /// StreakWidth is the fixed width of the streak text at the right end of the top row; the
        /// description gets the rest.
        /// </summary>
        private const double StreakWidth = 120;

        private readonly Label _descriptionLabel;
        private readonly Label _streakLabel;
        /// <summary>
        /// Index 0 is the first day of the week, and index 6 is the seventh.
        /// </summary>
        private readonly Label[] _markLabels = new Label[7];

        public DFCStatsHabitItemLayout(DFAItemModel habit)
        {
            var history = DFAItemHistoryManager.Instance;
            _descriptionLabel = new Label
            {
                Text = habit.Description,
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Children.Add(_descriptionLabel);

            _streakLabel = new Label
            {
                // No resource names streaks.
                Text = $"Streak {history.NumHabitCurrentStreak(habit.ValidID)} / Best {history.NumHabitBestStreak(habit.ValidID)}",
                TextColor = DFTheme.ColorStatsGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                HorizontalTextAlignment = TextAlignment.End,
                MaxLines = 1
            };
            Children.Add(_streakLabel);

            var pivotDay = DFCStatsUtility.PivotDay.Date;
            // Adding the offset moves the pivot day back to the first day of its week, the day
            // shown in column 0.
            var weekStart = pivotDay.AddDays(DFCStatsUtility.GetDayOfWeekOffset(pivotDay));
            for (int i = 0; i < 7; i++)
            {
                var day = weekStart.AddDays(i);
                _markLabels[i] = new Label
                {
                    Text = day > DateTime.Today ? "\u00B7"
                        : !DFAHabitService.IsHabitScheduled(habit, day) ? "\u2013"
                        : history.IsItemChecked(habit.ValidID, day) ? "\u2713" : "\u25CB",
                    TextColor = day == pivotDay ? DFTheme.ColorStatsHabitBlueText : DFTheme.ColorStatsGrayText,
                    FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Children.Add(_markLabels[i]);
            }
        }

        /// <summary>
        /// The size comes from the design values and ignores both constraints.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(CynenoDesignStats.StatsHabitItem.Width, CynenoDesignStats.StatsHabitItem.Height));

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var side = DFCStatsDaySelectIndicator.SideButtonWidth;
            // Each row takes half the height.
            var rowHeight = height * 0.5;
            _descriptionLabel.Layout(new Rectangle(x + side, y, width - side * 2 - StreakWidth, rowHeight));
            _streakLabel.Layout(new Rectangle(x + width - side - StreakWidth, y, StreakWidth, rowHeight));
            // For example, with width 360 and a side width of 20, each day column is 320 / 7 ≈
            // 45.7 wide.
            var dayWidth = (width - side * 2) / 7;
            for (int i = 0; i < 7; i++)
            {
                _markLabels[i].Layout(new Rectangle(x + side + dayWidth * i, y + rowHeight, dayWidth, rowHeight));
            }
        }
    }
}
