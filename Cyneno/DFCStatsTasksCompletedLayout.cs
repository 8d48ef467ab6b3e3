/*
 * Shows the task figures: completed tasks out of all tasks with a percentage, then one bar row for
 * each of the last Weeks weeks, all inside a padded StackLayout. OnAppearing sets the total and
 * calls OnAppearing on every week row, so each row counts its week. Only then does it store the
 * largest count as MaximumWeeklyTaskCount, the scale the rows' bars are drawn against. A tap on
 * the section pushes DFCTasksCompletedLayout.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Stats section on tasks: completed of all tasks, and the tasks completed in each of the
    /// last weeks as bars scaled to the busiest week (MaximumWeeklyTaskCount). A tap opens the
    /// tasks completed by week.
    /// </summary>
    public class DFCStatsTasksCompletedLayout : DFALayout
    {
        /// <summary>
        /// Weeks is the number of week rows the constructor creates.
        /// </summary>
        private const int Weeks = 4;

        private readonly StackLayout _stackLayout;
        private readonly Label _totalLabel;
        /// <summary>
        /// These rows are kept apart from the stack's children, so OnAppearing reaches only the
        /// week rows and their Count.
        /// </summary>
        private readonly List<DFCStatsTaskWeekSummeryItemLayout> _itemLayouts = new List<DFCStatsTaskWeekSummeryItemLayout>();

        public DFCStatsTasksCompletedLayout()
        {
            BackgroundColor = Color.White;
            _stackLayout = new StackLayout
            {
                Padding = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
                Children =
                {
                    new Label
                    {
                        Text = PurpleStatString.Tasks_completed_text,
                        TextColor = DFTheme.ColorStatsDetailPageTitleText,
                        FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                        FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value
                    },
                    (_totalLabel = new Label
                    {
                        TextColor = DFTheme.ColorListDarkText,
                        FontFamily = DFUtility.GetRubikFontFamily(),
                        FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value
                    })
                }
            };
            Children.Add(_stackLayout);

            // This week first.
            for (int i = 0; i < Weeks; i++)
            {
                // Row i counts the week i weeks before the pivot day's week.
                RegisterTaskItemView(new DFCStatsTaskWeekSummeryItemLayout(i));
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) => CynenoPageManager.Instance.Push(DFCTasksCompletedLayout.Instance);
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// A row registered later goes below the others, and it also takes part in the refresh and
        /// in the maximum.
        /// </summary>
        public void RegisterTaskItemView(DFCStatsTaskWeekSummeryItemLayout itemLayout)
        {
            _itemLayouts.Add(itemLayout);
            _stackLayout.Children.Add(itemLayout);
        }

        public override void OnAppearing()
        {
            var history = DFAItemHistoryManager.Instance;
            // For example, 6 completed out of 8 tasks gives 0.75, shown as 75%.
            _totalLabel.Text = $"{history.NumTaskCompleted()} / {history.NumTask()} ({Math.Round(history.PercentTaskCompleted() * 100)}%)";
            // The rows must fill their counts before the maximum is taken below. The list always
            // holds at least Weeks rows, so Max never sees an empty list. For example, counts 3,
            // 7, 0 and 5 give a maximum of 7, and the row with 7 draws a full-width bar. Each row
            // also invalidates its own layout, so an unchanged maximum still leaves the bars
            // current.
            foreach (var itemLayout in _itemLayouts)
            {
                itemLayout.OnAppearing();
            }
            // The items rescale their bars when the maximum changes.
            history.MaximumWeeklyTaskCount = _itemLayouts.Max(itemLayout => itemLayout.Count);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _stackLayout.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _stackLayout.Layout(new Rectangle(x, y, width, height));
    }
}
