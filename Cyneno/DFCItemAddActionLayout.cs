/*
 * Two-button bar for the add pages: Cancel fills the left half and Save the right half. Each
 * Button click is raised again as Canceled or Completed, with this layout as sender and empty
 * arguments, so listeners never see the inner buttons. Both events may have no subscribers, in
 * which case a click does nothing.
 */
using System;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom bar of the add pages: Cancel on the left, Save on the right.
    /// </summary>
    public class DFCItemAddActionLayout : DFALayout
    {
        public event EventHandler Canceled;
        public event EventHandler Completed;

        private readonly Button _cancelButton;
        private readonly Button _completeButton;

        public DFCItemAddActionLayout()
        {
            _cancelButton = CreateButton(PurpleCommonString.Cancel_text, DFTheme.ColorItemLightGrayText);
            // The sender is replaced by this layout, so handlers can tell which bar raised the
            // event.
            _cancelButton.Clicked += (s, e) => Canceled?.Invoke(this, EventArgs.Empty);
            Children.Add(_cancelButton);

            _completeButton = CreateButton(LocalString.save_text, DFTheme.ColorMenuPurpleText);
            _completeButton.Clicked += (s, e) => Completed?.Invoke(this, EventArgs.Empty);
            Children.Add(_completeButton);
        }

        /// <summary>
        /// Both buttons share font and transparent background and differ only in text and text
        /// color.
        /// </summary>
        private static Button CreateButton(string text, Color textColor)
        {
            return new Button
            {
                Text = text,
                TextColor = textColor,
                BackgroundColor = Color.Transparent,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 16,
            };
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Each button gets half the width and the full height.
            _cancelButton.Layout(new Rectangle(x, y, width * 0.5, height));
            _completeButton.Layout(new Rectangle(x + width * 0.5, y, width * 0.5, height));
        }
    }
}
