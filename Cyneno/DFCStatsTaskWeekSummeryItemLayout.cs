/*
 * Shows one row of the weekly task chart: the week's date range, a bar and the number of tasks
 * completed that week. OnAppearing counts the row's own week into Count. The parent section then
 * takes the largest Count of its rows as DFAItemHistoryManager.MaximumWeeklyTaskCount. That change
 * raises MaximumWeeklyTaskCountChanged, which relays out every row, and LayoutChildren scales each
 * bar against that shared maximum.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// One week in the stats task section: its dates, a bar of the tasks completed that week
    /// against the busiest week (MaximumWeeklyTaskCount), and the count.
    /// </summary>
    public class DFCStatsTaskWeekSummeryItemLayout : DFALayout
    {
        /// <summary>
        /// DateWidth and CountWidth are fixed columns at the left and right ends; the bar gets the
        /// width between them.
        /// </summary>
        private const double DateWidth = 112;
        private const double CountWidth = 40;
        private const double BarHeight = 8;

        /// <summary>
        /// 0 means the pivot day's week, and 1 means the week before it.
        /// </summary>
        private readonly int _weeksAgo;
        private readonly Label _dateLabel;
        private readonly BoxView _bar;
        private readonly Label _countLabel;

        /// <summary>
        /// Count stays 0 until OnAppearing has run.
        /// </summary>
        public int Count { get; private set; }

        public DFCStatsTaskWeekSummeryItemLayout(int weeksAgo)
        {
            _weeksAgo = weeksAgo;
            _dateLabel = new Label
            {
                TextColor = DFTheme.ColorStatsGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                VerticalTextAlignment = TextAlignment.Center
            };
            Children.Add(_dateLabel);
            _bar = new BoxView { BackgroundColor = DFTheme.ColorStatsHabitBlueText, CornerRadius = BarHeight * 0.5 };
            Children.Add(_bar);
            _countLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Children.Add(_countLabel);

            // The manager's event keeps this row referenced for as long as the subscription lasts.
            // A change only triggers a relayout; it does not count the tasks again.
            DFAItemHistoryManager.Instance.MaximumWeeklyTaskCountChanged += (sender, e) => InvalidateLayout();
        }

        /// <summary>
        /// Counts the week (Monday to Sunday) that lies _weeksAgo weeks before the pivot day's.
        /// </summary>
        public override void OnAppearing()
        {
            var pivotDay = DFCStatsUtility.PivotDay;
            // For example, weeksAgo 2 starts 14 days before the first day of the pivot week, and
            // the range ends 6 days after that start.
            var start = pivotDay.Date.AddDays(DFCStatsUtility.GetDayOfWeekOffset(pivotDay) - 7 * _weeksAgo);
            var end = start.AddDays(6);
            Count = DFAItemHistoryManager.Instance.NumTaskCompleted(start, end);
            // Both ends are written as abbreviated month and day in the current culture.
            _dateLabel.Text = $"{start:MMM d} - {end:MMM d}";
            _countLabel.Text = Count.ToString();
            InvalidateLayout();
        }

        /// <summary>
        /// The width follows the constraint, and the height is a fixed design value.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(widthConstraint, CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel.Height));

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // For example, with maximum 10, Count 4 and width 312, barWidth is 160 and the bar is
            // 64 wide. Math.Min keeps the bar within full width, and a maximum of 0 gives a
            // zero-width bar instead of dividing by zero.
            var maximum = DFAItemHistoryManager.Instance.MaximumWeeklyTaskCount;
            var barWidth = width - DateWidth - CountWidth;
            _dateLabel.Layout(new Rectangle(x, y, DateWidth, height));
            // The bar is centered vertically in the row.
            _bar.Layout(new Rectangle(x + DateWidth, y + (height - BarHeight) * 0.5, maximum > 0 ? barWidth * Math.Min(Count, maximum) / maximum : 0, BarHeight));
            _countLabel.Layout(new Rectangle(x + width - CountWidth, y, CountWidth, height));
        }
    }
}
