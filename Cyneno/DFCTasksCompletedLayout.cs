/*
 * Shows the tasks-completed detail page as one shared instance. It lists completed-task histories
 * grouped under DFCTaskCompletedGroupHeaderLayout headers, with a DFCTaskCompletedItemLayout row
 * for each task. Each appearance reloads the groups from the history manager, rebinds the list and
 * scrolls back to the top without animation.
 */
using System.Collections.Generic;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCTasksCompletedLayout : DFCNavigationLayout
    {
        /// <summary>
        /// Created on first access and kept for later visits; the private constructor means all
        /// callers share this page.
        /// </summary>
        public static DFCTasksCompletedLayout Instance => _instance ?? (_instance = new DFCTasksCompletedLayout());
        private static DFCTasksCompletedLayout _instance;

        private List<DFCTaskCompletedHistoryGroup> _historyWithDescriptionGroupByDurationList;
        private readonly CollectionView _taskCompletedCollectionView;

        private DFCTasksCompletedLayout()
        {
            BackgroundColor = Color.White;

            SetTitle(PurpleStatString.Tasks_completed_text);
            SetTitleColor(DFTheme.ColorStatsDetailPageTitleText);
            SetTitleFontSize(CynenoDesignStats.StatsDetailPageTitleFontSize.Value);

            SetTitleFontFamily(DFUtility.GetRubikFontFamilyMedium());

            SetBackButtonColorGray(true);

            // The footer box only adds blank space below the last group; selection mode stays at
            // the list's default here.
            _taskCompletedCollectionView = new CollectionView
            {
                IsGrouped = true,
                ItemTemplate = new DataTemplate(typeof(DFCTaskCompletedItemLayout)),
                GroupHeaderTemplate = new DataTemplate(typeof(DFCTaskCompletedGroupHeaderLayout)),

                Footer = new BoxView {HeightRequest = CynenoDesignStats.StatsDetailPageScrollBottomMargin.Value},
            };
            Children.Add(_taskCompletedCollectionView);
        }

        public override void OnAppearing()
        {
            LoadHistories();

            _taskCompletedCollectionView.ScrollTo(0, position: ScrollToPosition.Start, animate: false);
        }

        private void LoadHistories()
        {
            _historyWithDescriptionGroupByDurationList =
                DFAItemHistoryManager.Instance.GetTaskCompletedHistoryGroupList(12);

            // Clearing the source first makes the list drop its current items and rebind, so rows
            // refresh even when the manager returns the same list object as before.
            _taskCompletedCollectionView.ItemsSource = null;
            _taskCompletedCollectionView.ItemsSource = _historyWithDescriptionGroupByDurationList;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The list sits below a design offset with its height reduced by that offset, so it
            // ends at the page bottom rather than overflowing it.
            _taskCompletedCollectionView.Layout(new Rectangle(x,
                y + CynenoDesignStats.StatsTaskCompletedScrollStartY.Value,
                width,
                height - CynenoDesignStats.StatsTaskCompletedScrollStartY.Value));

            base.LayoutChildren(x, y, width, height);
        }
        
    }
}
