/*
 * Shows the habits-completed detail page as one shared instance holding a grouped list. Each group
 * is headed by a DFCHabitsCompletedGroupHeaderLayout, and each habit is a
 * DFCHabitCompletedItemLayout row. Every time the page appears, it fetches the histories again,
 * binds them as the list source and jumps back to the top.
 */
using System.Collections.Generic;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCHabitsCompletedLayout : DFCNavigationLayout
    {
        /// <summary>
        /// Created on first access and reused afterwards; the private constructor keeps other code
        /// from making a second page.
        /// </summary>
        public static DFCHabitsCompletedLayout Instance => _instance ?? (_instance = new DFCHabitsCompletedLayout());
        private static DFCHabitsCompletedLayout _instance;

        private List<DFCHabitsCompletedHistoryGroup> _historyWithDescriptionGroupByDurationList;

        private readonly CollectionView _habitCompletedCollectionView;

        private DFCHabitsCompletedLayout()
        {
            BackgroundColor = Color.White;

            SetTitle(PurpleStatString.Habits_completed_text);
            SetTitleColor(DFTheme.ColorStatsDetailPageTitleText);
            SetTitleFontSize(CynenoDesignStats.StatsDetailPageTitleFontSize.Value);

            SetTitleFontFamily(DFUtility.GetRubikFontFamilyMedium());

            SetBackButtonColorGray(true);

            // The footer box only adds empty space after the last group, and selection is turned
            // off so rows cannot be selected.
            _habitCompletedCollectionView = new CollectionView
            {
                IsGrouped = true,
                ItemTemplate = new DataTemplate(typeof(DFCHabitCompletedItemLayout)),
                GroupHeaderTemplate = new DataTemplate(typeof(DFCHabitsCompletedGroupHeaderLayout)),

                Footer = new BoxView {HeightRequest = CynenoDesignStats.StatsDetailPageScrollBottomMargin.Value},

                SelectionMode = SelectionMode.None
            };
            Children.Add(_habitCompletedCollectionView);
        }

        public override void OnAppearing()
        {
            LoadHistories();

            // The scroll resets without animation so each visit starts at the first item instead
            // of the previous scroll position.
            _habitCompletedCollectionView.ScrollTo(0, position: ScrollToPosition.Start, animate: false);
        }

        private void LoadHistories()
        {
            _historyWithDescriptionGroupByDurationList = DFAItemHistoryManager.Instance.GetTodayHistoriesForStats(30);

            _habitCompletedCollectionView.ItemsSource = _historyWithDescriptionGroupByDurationList;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The list starts below a design offset and its height shrinks by the same amount, so
            // its bottom edge stays at the bottom of the page.
            _habitCompletedCollectionView.Layout(new Rectangle(x,
                y + CynenoDesignStats.StatsTaskCompletedScrollStartY.Value,
                width,
                height - CynenoDesignStats.StatsTaskCompletedScrollStartY.Value));

            base.LayoutChildren(x, y, width, height);
        }
        
    }
}
