/*
 * Shows the two reminder settings and a log-out entry. OnAppearing copies the stored values into
 * the switches and time pickers with _loading set, so the change events those assignments raise
 * save nothing. After that, any toggle or time change writes all four values back to CynenoSetting
 * and awaits the notification manager's reset. Log out runs only after the user confirms in a
 * dialog. LayoutChildren puts every control at a fixed position, and OnMeasure reports a matching
 * fixed height.
 */
using System;
using System.ComponentModel;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Settings page contents: the morning quote and night reminders (on/off and time), applied
    /// through CynenoSetting and DFCNotificationManager, which also saves them, and log out.
    /// </summary>
    public class DFCUserSettingContentsLayout : DFALayout
    {
        private const double RowHeight = 56;
        /// <summary>
        /// Five 56-point rows plus 16 above the first and 16 before log out: 5 × 56 + 32 = 312,
        /// exactly where the log-out row ends.
        /// </summary>
        private const double ContentsHeight = RowHeight * 5 + 32;

        private readonly Label _morningLabel;
        private readonly Switch _morningSwitch;
        private readonly TimePicker _morningTime;
        private readonly Label _nightLabel;
        private readonly Switch _nightSwitch;
        private readonly TimePicker _nightTime;
        private readonly Label _logout;
        // True while OnAppearing fills in the controls, so their change events apply nothing.
        private bool _loading;

        public DFCUserSettingContentsLayout()
        {
            BackgroundColor = Color.Transparent;

            _morningLabel = CreateLabel("Quote of the day reminder");
            _morningSwitch = new Switch { OnColor = DFTheme.ColorMenuPurpleText };
            _morningSwitch.Toggled += OnReminderChanged;
            Children.Add(_morningSwitch);
            _morningTime = CreateTimePicker();

            _nightLabel = CreateLabel("Daily progress reminder");
            _nightSwitch = new Switch { OnColor = DFTheme.ColorMenuPurpleText };
            _nightSwitch.Toggled += OnReminderChanged;
            Children.Add(_nightSwitch);
            _nightTime = CreateTimePicker();

            _logout = CreateLabel(LocalString.Logout_text);
            _logout.TextColor = DFTheme.ColorMenuPurpleText;
            var logoutTap = new TapGestureRecognizer();
            logoutTap.Tapped += OnTapLogout;
            _logout.GestureRecognizers.Add(logoutTap);
        }

        private Label CreateLabel(string text)
        {
            var label = new Label
            {
                TextColor = DFTheme.ColorSettingTitle,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                Text = text
            };
            Children.Add(label);
            return label;
        }

        private TimePicker CreateTimePicker()
        {
            var picker = new TimePicker
            {
                TextColor = DFTheme.ColorSettingTitle,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 16
            };
            // PropertyChanged fires for every property, so OnTimeChanged filters it down to Time.
            picker.PropertyChanged += OnTimeChanged;
            Children.Add(picker);
            return picker;
        }

        public override void OnAppearing()
        {
            // Each assignment below can raise Toggled or a Time change; without the flag, the
            // first one would save the stale values the other controls still hold.
            _loading = true;
            _morningSwitch.IsToggled = CynenoSetting.MorningNotificationEnabled;
            _morningTime.Time = CynenoSetting.MorningNotificationTime;
            _nightSwitch.IsToggled = CynenoSetting.NightNotificationEnabled;
            _nightTime.Time = CynenoSetting.NightNotificationTime;
            _loading = false;
            // Toggled fires only when the value changes, so the pickers' enabled state is set here
            // even if no event came.
            UpdateTimePickers();
        }

        private void UpdateTimePickers()
        {
            // An off reminder greys out its picker, but its time is still kept and saved.
            _morningTime.IsEnabled = _morningSwitch.IsToggled;
            _nightTime.IsEnabled = _nightSwitch.IsToggled;
        }

        private void OnReminderChanged(object sender, ToggledEventArgs e)
        {
            UpdateTimePickers();
            ApplySettings();
        }

        private void OnTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                ApplySettings();
            }
        }

        /// <summary>
        /// Writes all four values whichever control changed, then awaits the reset; the event
        /// handlers that call it do not wait for it.
        /// </summary>
        private async void ApplySettings()
        {
            if (_loading)
            {
                return;
            }

            CynenoSetting.MorningNotificationEnabled = _morningSwitch.IsToggled;
            CynenoSetting.MorningNotificationTime = _morningTime.Time;
            CynenoSetting.NightNotificationEnabled = _nightSwitch.IsToggled;
            CynenoSetting.NightNotificationTime = _nightTime.Time;

            await DFCNotificationManager.Instance.ResetNotificationsAsync();
        }

        private void OnTapLogout(object sender, EventArgs e)
        {
            // The title is empty and the confirm text is the message; log out is the accept choice
            // and Cancel the other, and OnLogoutConfirm gets the answer.
            CynenoPurpleMainLayout.Instance.DisplayAlert("", LocalString.Logout_confirm_text, LocalString.Logout_text, PurpleCommonString.Cancel_text, OnLogoutConfirm);
        }

        /// <summary>
        /// The dialog's sender carries the choice.
        /// </summary>
        private void OnLogoutConfirm(object sender, EventArgs e)
        {
            // Any other sender, or a false result, counts as cancel and leaves the user logged in.
            if (sender is CynenoPopupCallbackObject result && result.Result)
            {
                DFNAppManager.Instance.Logout();
            }
        }

        /// <summary>
        /// Fixed height, so the ScrollView knows how far it scrolls.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The height is always 312, whatever the constraint; the width is taken as offered.
            return new SizeRequest(new Size(widthConstraint, ContentsHeight));
        }

        /// <summary>
        /// One row each: label and switch, its time, for morning then night; log out last.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double left = x + 24;
            double rowWidth = width - 48;
            double top = y + 16;

            // Example for width 360: left 24 and rowWidth 312, so the label spans 24 to 272 and
            // the switch 280 to 336, 8 points apart. The switch is 40 high and starts 8 below the
            // row top, so it sits centred in the 56 row.
            _morningLabel.Layout(new Rectangle(left, top, rowWidth - 64, RowHeight));
            _morningSwitch.Layout(new Rectangle(left + rowWidth - 56, top + 8, 56, 40));
            _morningTime.Layout(new Rectangle(left, top + RowHeight, rowWidth, RowHeight));

            _nightLabel.Layout(new Rectangle(left, top + RowHeight * 2, rowWidth - 64, RowHeight));
            _nightSwitch.Layout(new Rectangle(left + rowWidth - 56, top + RowHeight * 2 + 8, 56, 40));
            _nightTime.Layout(new Rectangle(left, top + RowHeight * 3, rowWidth, RowHeight));

            // An extra 16 gap separates log out from the night time row.
            _logout.Layout(new Rectangle(left, top + RowHeight * 4 + 16, rowWidth, RowHeight));
        }
    }
}
