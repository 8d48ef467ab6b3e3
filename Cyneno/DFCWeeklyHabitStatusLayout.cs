/*
 * Builds a single shared page that shows weekly habit status, with a day-select indicator above a
 * list of habit items. Appearance, centre-day selection and habit item registration are passed
 * through to those two child views. Layout places the indicator by a design rectangle and fills
 * the rest with the list.
 */
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCWeeklyHabitStatusLayout : DFCNavigationLayout
    {
        static DFCWeeklyHabitStatusLayout _instance;
        public static DFCWeeklyHabitStatusLayout Instance
        {
            // The page is created on first read and reused afterwards, so every caller shares the
            // same page and child state.
            get { return _instance ?? (_instance = new DFCWeeklyHabitStatusLayout()); }
        }
        readonly DFCStatsDaySelectIndicator _daySelectIndicator;
        readonly DFCStatsHabitListLayout _habitListLayout;
        /// <summary>
        /// Private, so pages come only from Instance.
        /// </summary>
        DFCWeeklyHabitStatusLayout()
        {
            BackgroundColor = Color.White;
            SetTitle(ThemePurple.PurpleStatString.Weekly_habit_status_text);
            SetTitleColor(DFTheme.ColorStatsDetailPageTitleText);
            SetTitleFontSize(CynenoDesignStats.StatsDetailPageTitleFontSize.Value);
            SetTitleFontFamily(DFUtility.GetRubikFontFamilyMedium());
            SetBackButtonColorGray(true);
            _daySelectIndicator = new DFCStatsDaySelectIndicator();
            Children.Add(_daySelectIndicator);
            _habitListLayout = new DFCStatsHabitListLayout();
            Children.Add(_habitListLayout);
        }

        public override void OnAppearing()
        {
            // The indicator is told first, then the habit list.
            _daySelectIndicator.OnAppearing();
            _habitListLayout.OnAppearing();
        }

        public void SetCenterItem(DFCDateTimeWithSelectedModel dateTimeWithSelectedModel)
        {
            _daySelectIndicator.SetCenterItem(dateTimeWithSelectedModel);
        }

        public void RegisterHabitItemView(DFCStatsHabitItemLayout item)
        {
            _habitListLayout.RegisterHabitItemView(item);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _daySelectIndicator.Layout(CynenoDesignStats.StatsHabitWeeklyDaySelectIndicator.RectangleInLayout(x, y));
            // The list starts StatsHabitScrollStartY below the top and takes the remaining height,
            // e.g. 800 high with a start of 120 gives 680; its width is the fixed design item
            // width, not the given width.
            _habitListLayout.Layout(new Rectangle(x, y + CynenoDesignStats.StatsHabitScrollStartY.Value, CynenoDesignStats.StatsHabitItem.Width, height - CynenoDesignStats.StatsHabitScrollStartY.Value));
            base.LayoutChildren(x, y, width, height);
        }
    }
}
