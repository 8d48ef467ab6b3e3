/*
 * Shows the perfect-day status of the week that contains DFCStatsUtility.PivotDay: a grid of short
 * day names over one mark per day. Below it come the pivot day's checked and scheduled habit
 * counts and the perfect-day streak. The constructor builds a grid of seven equal columns and two
 * rows, inside a padded StackLayout that handles all measuring and layout. OnAppearing fills the
 * marks from GetPerfectDayDictionary and rewrites both figure lines, so nothing shows until it
 * runs. A tap on the section pushes DFCWeeklyHabitStatusLayout.Instance.
 */
using System;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Stats section on perfect days: this week's days marked perfect (all scheduled habits
    /// checked), partly checked or missed, today's rate and the perfect-day streak. A tap opens
    /// the weekly habit status.
    /// </summary>
    public class DFCStatsHabitRateLayout : DFALayout
    {
        /// <summary>
        /// This static array is filled once, when the class is first used. Its Monday-first order
        /// fixes which name sits over which mark column.
        /// </summary>
        private static readonly string[] DayNames =
        {
            LocalString.Monday_short, LocalString.Tuesday_short, LocalString.Wednesday_short, LocalString.Thursday_short,
            LocalString.Friday_short, LocalString.Saturday_short, LocalString.Sunday_short
        };

        private readonly StackLayout _stackLayout;
        private readonly Label[] _dayMarkLabels = new Label[7];
        private readonly Label _todayLabel;
        private readonly Label _streakLabel;

        public DFCStatsHabitRateLayout()
        {
            BackgroundColor = Color.White;

            // Row 0 holds the day names, and row 1 holds the marks that OnAppearing sets.
            var weekGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            for (int i = 0; i < 7; i++)
            {
                weekGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                weekGrid.Children.Add(new Label
                {
                    Text = DayNames[i],
                    TextColor = DFTheme.ColorStatsGrayText,
                    FontFamily = DFUtility.GetRubikFontFamily(),
                    FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                    HorizontalTextAlignment = TextAlignment.Center
                }, i, 0);
                // The assignment inside Add keeps each mark label for OnAppearing.
                weekGrid.Children.Add(_dayMarkLabels[i] = new Label
                {
                    TextColor = DFTheme.ColorStatsHabitBlueText,
                    FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value,
                    HorizontalTextAlignment = TextAlignment.Center
                }, i, 1);
            }

            _stackLayout = new StackLayout
            {
                Padding = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
                Children =
                {
                    new Label
                    {
                        Text = PurpleStatString.Weekly_habit_status_text,
                        TextColor = DFTheme.ColorStatsDetailPageTitleText,
                        FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                        FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value
                    },
                    weekGrid,
                    (_todayLabel = CreateFigureLabel()),
                    (_streakLabel = CreateFigureLabel())
                }
            };
            Children.Add(_stackLayout);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) => CynenoPageManager.Instance.Push(DFCWeeklyHabitStatusLayout.Instance);
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        private static Label CreateFigureLabel() => new Label
        {
            TextColor = DFTheme.ColorListDarkText,
            FontFamily = DFUtility.GetRubikFontFamily(),
            FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value
        };

        /// <summary>
        /// Marks: ● perfect, ◐ partly checked, ○ nothing checked, · nothing scheduled or later
        /// than the pivot day.
        /// </summary>
        public override void OnAppearing()
        {
            var history = DFAItemHistoryManager.Instance;
            var pivotDay = DFCStatsUtility.PivotDay;
            var weekStart = pivotDay.Date.AddDays(DFCStatsUtility.GetDayOfWeekOffset(pivotDay));
            // The dictionary is looked up once for the seven days, from the week start to six days
            // later.
            var perfectDays = history.GetPerfectDayDictionary(weekStart, weekStart.AddDays(6));
            for (int i = 0; i < 7; i++)
            {
                var day = weekStart.AddDays(i);
                // Days after the pivot day, and days missing from the dictionary, get -1. For
                // example, with the pivot day on a Wednesday, Thursday to Sunday all get -1.
                var code = day > pivotDay.Date || !perfectDays.ContainsKey(day) ? -1 : perfectDays[day];
                // Any code other than 0, 1 and -2, including the -1 set above, shows ·.
                _dayMarkLabels[i].Text = code == 0 ? "\u25CF" : code == 1 ? "\u25D0" : code == -2 ? "\u25CB" : "\u00B7";
            }

            // Both counts are for the pivot day. A negative streak from NumPerfectDayStreak is
            // shown as 0.
            _todayLabel.Text = $"{LocalString.Today_text}  {history.NumScheduledHabitChecked(pivotDay)} / {history.NumHabitScheduled(pivotDay)}";
            // No resource names perfect days.
            _streakLabel.Text = $"Perfect day streak  {Math.Max(0, history.NumPerfectDayStreak(pivotDay))}";
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _stackLayout.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _stackLayout.Layout(new Rectangle(x, y, width, height));
    }
}
