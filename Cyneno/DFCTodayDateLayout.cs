/*
 * Day switcher for the Today page: the arrows step one day, the picker chooses any day, and the
 * Today label jumps back. Every path only sets the picker's Date. The picker's DateSelected
 * handler then writes the shared DFConstants.DateTimeHabitProgress, updates the Today label's
 * weight and raises DateChanged. OnAppearing copies the shared date into the picker with _syncing
 * set, so showing the page raises no DateChanged.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// The day the Today page shows: previous/next day, a date picker and a tap back to today.
    /// A change sets DFConstants.DateTimeHabitProgress, then raises DateChanged.
    /// </summary>
    public class DFCTodayDateLayout : DFALayout
    {
        private readonly Label _previousLabel;
        private readonly DatePicker _datePicker;
        private readonly Label _nextLabel;
        private readonly Label _todayLabel;
        private bool _syncing;

        public event EventHandler DateChanged;

        public DFCTodayDateLayout()
        {
            // The lambdas read _datePicker only when tapped, so creating this label before the
            // picker is fine.
            _previousLabel = NewTapLabel("‹", 26, (s, e) => _datePicker.Date = _datePicker.Date.AddDays(-1));

            _datePicker = new DatePicker
            {
                Format = "ddd, MMM d",
                FontSize = 15,
                TextColor = DFTheme.ColorListDarkText,
                BackgroundColor = Color.Transparent
            };
            // DateSelected fires only when Date actually changes, so tapping Today while today is
            // shown does nothing.
            _datePicker.DateSelected += OnDateSelected;
            Children.Add(_datePicker);

            _nextLabel = NewTapLabel("›", 26, (s, e) => _datePicker.Date = _datePicker.Date.AddDays(1));
            _todayLabel = NewTapLabel(LocalString.Today_text, 14, (s, e) => _datePicker.Date = DateTime.Today);
        }

        private Label NewTapLabel(string text, double fontSize, EventHandler handler)
        {
            var label = new Label
            {
                Text = text,
                FontSize = fontSize,
                TextColor = DFTheme.ColorMenuPurpleText,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            label.GestureRecognizers.Add(tap);
            Children.Add(label);
            return label;
        }

        /// <summary>
        /// Shows DFConstants.DateTimeHabitProgress without raising DateChanged.
        /// </summary>
        public override void OnAppearing()
        {
            _syncing = true;
            // Only the date part is copied, so a time of day in the shared value never reaches the
            // picker.
            _datePicker.Date = DFConstants.DateTimeHabitProgress.Date;
            _syncing = false;
            // Called here as well because an unchanged date raises no DateSelected.
            UpdateTodayLabel();
        }

        private void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // Written even while syncing. Outside syncing, the shared date is set before
            // DateChanged, so listeners read the new day.
            DFConstants.DateTimeHabitProgress = e.NewDate.Date;
            UpdateTodayLabel();
            if (!_syncing)
            {
                DateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// "Today" is bold while today is shown; on another day it is the way back.
        /// </summary>
        private void UpdateTodayLabel()
        {
            // DateTime.Today is read at each call.
            _todayLabel.FontAttributes = _datePicker.Date == DateTime.Today ? FontAttributes.Bold : FontAttributes.None;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            const double arrowWidth = 36d;
            const double todayWidth = 56d;
            // Example at width 360: previous 0–36, picker 36–268 (360 − 72 − 56 = 232 wide), next
            // 268–304, Today 304–360.
            _previousLabel.Layout(new Rectangle(x, y, arrowWidth, height));
            _datePicker.Layout(new Rectangle(x + arrowWidth, y, width - 2 * arrowWidth - todayWidth, height));
            _nextLabel.Layout(new Rectangle(x + width - arrowWidth - todayWidth, y, arrowWidth, height));
            _todayLabel.Layout(new Rectangle(x + width - todayWidth, y, todayWidth, height));
        }
    }
}
