/*
 * Builds a two-tab switch: one tappable label per item type and a thin bar under the active one. A
 * tap calls Select, which stores the new CurrentType, restyles both labels in UpdateTabs, asks for
 * a new layout so LayoutChildren moves the bar, and only then raises TypeSelected with the chosen
 * type. CurrentType is the one piece of state, and both UpdateTabs and LayoutChildren read it.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Habit / Task switch of the Today page. CurrentType and the TypeSelected text are "today"
    /// (the day's habits) or "task" (tasks due that day).
    /// </summary>
    public class DFCTodayTypeSelectLayout : DFALayout
    {
        private readonly Label _habitLabel;
        private readonly Label _taskLabel;
        private readonly BoxView _indicator;

        public string CurrentType { get; private set; } = DFConstants.ITEMTYPE_TODAY;

        public event EventHandler<DFCTextEventArgs> TypeSelected;

        public DFCTodayTypeSelectLayout()
        {
            BackgroundColor = Color.White;
            _habitLabel = NewTab(LocalString.Habit_text, DFConstants.ITEMTYPE_TODAY);
            _taskLabel = NewTab(LocalString.Task_text, DFConstants.ITEMTYPE_TASK);
            _indicator = new BoxView { Color = DFTheme.ColorMenuPurpleText, InputTransparent = true };
            // Added after the labels so it is drawn over them; because it is input-transparent,
            // taps on it still reach the tab beneath.
            Children.Add(_indicator);
            // Must come after both labels exist, because it styles them; it sets up the starting
            // "today" state.
            UpdateTabs();
        }

        private Label NewTab(string text, string type)
        {
            var label = new Label
            {
                Text = text,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var tap = new TapGestureRecognizer();
            // The lambda captures this tab's type, so each label always selects its own kind.
            tap.Tapped += (s, e) => Select(type);
            label.GestureRecognizers.Add(tap);
            Children.Add(label);
            return label;
        }

        private void Select(string type)
        {
            // Tapping the tab that is already active changes nothing and raises no event.
            if (type == CurrentType)
            {
                return;
            }
            CurrentType = type;
            UpdateTabs();
            // Only LayoutChildren computes the bar's position from CurrentType, so without this
            // the bar would stay under the old tab.
            InvalidateLayout();
            TypeSelected?.Invoke(this, new DFCTextEventArgs(type));
        }

        private void UpdateTabs()
        {
            // Any type other than "today" styles the task tab as active.
            bool today = CurrentType == DFConstants.ITEMTYPE_TODAY;
            _habitLabel.TextColor = today ? DFTheme.ColorMenuPurpleText : DFTheme.ColorItemLightGrayText;
            _habitLabel.FontAttributes = today ? FontAttributes.Bold : FontAttributes.None;
            _taskLabel.TextColor = today ? DFTheme.ColorItemLightGrayText : DFTheme.ColorMenuPurpleText;
            _taskLabel.FontAttributes = today ? FontAttributes.None : FontAttributes.Bold;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            const double indicatorHeight = 3d;
            _habitLabel.Layout(new Rectangle(x, y, width * 0.5, height));
            _taskLabel.Layout(new Rectangle(x + width * 0.5, y, width * 0.5, height));
            // Example: x 0, width 360, task active: left is 180, so the bar spans 234 to 306, 20%
            // of the full width and centred under the right half (180 to 360).
            double left = CurrentType == DFConstants.ITEMTYPE_TODAY ? x : x + width * 0.5;
            _indicator.Layout(new Rectangle(left + width * 0.15, y + height - indicatorHeight, width * 0.2, indicatorHeight));
        }
    }
}
