using System.Collections.Generic;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Day strip of the weekly habit status: the seven days (Monday to Sunday) of the pivot day's
    /// week, the pivot day selected, with buttons to the weeks before and after. A tapped day
    /// becomes the pivot day and the page is refreshed for it.
    /// </summary>
    public class DFCStatsDaySelectIndicator : DFALayout
    {
        /// <summary>
        /// Width of the week buttons at both ends; DFCStatsHabitItemLayout's day columns line up
        /// with the days between them.
        /// </summary>
        public const double SideButtonWidth = 32;

        private static readonly string[] DayNames =
        {
            LocalString.Monday_mid, LocalString.Tuesday_mid, LocalString.Wednesday_mid, LocalString.Thursday_mid,
            LocalString.Friday_mid, LocalString.Saturday_mid, LocalString.Sunday_mid
        };

        private readonly Button _previousButton;
        private readonly Button _nextButton;
        private readonly Label[] _dayLabels = new Label[7];
        private readonly List<DFCDateTimeWithSelectedModel> _days = new List<DFCDateTimeWithSelectedModel>();

        public DFCStatsDaySelectIndicator()
        {
            BackgroundColor = Color.White;

            _previousButton = CreateWeekButton("\u2039", -7);
            _nextButton = CreateWeekButton("\u203A", 7);
            for (int i = 0; i < 7; i++)
            {
                var model = new DFCDateTimeWithSelectedModel();
                _days.Add(model);

                _dayLabels[i] = new Label
                {
                    FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                    FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (sender, e) => DFCWeeklyHabitStatusLayout.Instance.SetCenterItem(model);
                _dayLabels[i].GestureRecognizers.Add(tapGestureRecognizer);
                Children.Add(_dayLabels[i]);
            }
        }

        private Button CreateWeekButton(string text, int days)
        {
            var button = new Button
            {
                Text = text,
                TextColor = DFTheme.ColorStatsDetailPageTitleText,
                BackgroundColor = Color.Transparent,
                Padding = 0
            };
            button.Clicked += (sender, e) => DFCWeeklyHabitStatusLayout.Instance.SetCenterItem(
                new DFCDateTimeWithSelectedModel { Date = DFCStatsUtility.PivotDay.Date.AddDays(days) });
            Children.Add(button);
            return button;
        }

        public override void OnAppearing()
        {
            var pivotDay = DFCStatsUtility.PivotDay.Date;
            var weekStart = pivotDay.AddDays(DFCStatsUtility.GetDayOfWeekOffset(pivotDay));
            for (int i = 0; i < 7; i++)
            {
                _days[i].Date = weekStart.AddDays(i);
                _days[i].Selected = _days[i].Date == pivotDay;
                UpdateDayLabel(i);
            }
        }

        /// <summary>
        /// Makes the day the pivot day (selected in the strip) and refreshes the page, whose
        /// habit rows show the pivot day's week.
        /// </summary>
        public void SetCenterItem(DFCDateTimeWithSelectedModel model)
        {
            DFCStatsUtility.PivotDay = model.Date;
            DFCWeeklyHabitStatusLayout.Instance.OnAppearing();
        }

        private void UpdateDayLabel(int index)
        {
            var model = _days[index];
            _dayLabels[index].Text = $"{DayNames[index]}\n{model.Date.Day}";
            _dayLabels[index].TextColor = model.Selected ? DFTheme.ColorStatsHabitBlueText : DFTheme.ColorStatsGrayText;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var dayWidth = (width - SideButtonWidth * 2) / 7;
            _previousButton.Layout(new Rectangle(x, y, SideButtonWidth, height));
            for (int i = 0; i < 7; i++)
            {
                _dayLabels[i].Layout(new Rectangle(x + SideButtonWidth + dayWidth * i, y, dayWidth, height));
            }
            _nextButton.Layout(new Rectangle(x + width - SideButtonWidth, y, SideButtonWidth, height));
        }
    }
}
