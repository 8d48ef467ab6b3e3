/*
 * Shows a long plain or formatted text in a scroll view, above a right-aligned button that raises
 * OnCompleted. Callers fill it through ShowPopupWithText or ShowPopupWithFormattedText. Both
 * replace the label's content, make the layout visible and scroll back to the top. OnMeasure asks
 * for just enough height for the text and the button, capped by the height constraint.
 * LayoutChildren then gives the scroll view everything above the button, so text taller than that
 * scrolls. Nothing here hides the layout again; that is up to whoever handles OnCompleted.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom-anchored long text that scrolls when taller than the height it is measured with,
    /// and a button that closes it.
    /// </summary>
    public class DFCPurpleScrollAlertLayout : DFALayout
    {
        /// <summary>
        /// TextMargin pads the text on the left, top and right, and sets the spacing around the
        /// button.
        /// </summary>
        private const double TextMargin = 24;

        public event EventHandler OnCompleted;

        private readonly ScrollView _scrollView;
        private readonly Label _textLabel;
        private readonly Button _button;

        public DFCPurpleScrollAlertLayout()
        {
            BackgroundColor = Color.White;

            _textLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamily(),
                FontSize = 14,
                TextColor = DFTheme.ColorListDarkText
            };
            _scrollView = new ScrollView
            {
                Padding = new Thickness(TextMargin, TextMargin, TextMargin, 0),
                Content = _textLabel
            };
            Children.Add(_scrollView);

            _button = new Button
            {
                Text = LocalString.Done_text,
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorMenuPurpleText,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 15
            };
            // With no subscriber, a click does nothing.
            _button.Clicked += (s, e) => OnCompleted?.Invoke(this, EventArgs.Empty);
            Children.Add(_button);
        }

        public void ShowPopupWithText(string text)
        {
            // The other content property is cleared first, so a reused popup never keeps the
            // previous text.
            _textLabel.FormattedText = null;
            _textLabel.Text = text;
            Show();
        }

        public void ShowPopupWithFormattedText(FormattedString formattedText)
        {
            _textLabel.Text = null;
            _textLabel.FormattedText = formattedText;
            Show();
        }

        private void Show()
        {
            IsVisible = true;
            // The scroll jumps to the top without animation, so a reused popup starts at its first
            // line; the returned task is not awaited.
            _scrollView.ScrollToAsync(0, 0, false);
        }

        /// <summary>
        /// Text height plus the button, no taller than heightConstraint.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The text is measured at the width inside the side margins. For example, width 360
            // with text 400 high and button 40 high asks for 24 + 400 + 40 + 24 = 488. With a
            // height constraint of 300, it gets 300 and the text scrolls.
            var textHeight = _textLabel.Measure(widthConstraint - TextMargin * 2, double.PositiveInfinity).Request.Height;
            var buttonHeight = _button.Measure(widthConstraint, double.PositiveInfinity).Request.Height;
            var height = Math.Min(TextMargin + textHeight + buttonHeight + TextMargin, heightConstraint);
            return new SizeRequest(new Size(widthConstraint, height));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The button is measured again here, and a negative result is clamped to 0.
            var buttonHeight = Math.Max(_button.Measure(width, height).Request.Height, 0);
            _scrollView.Layout(new Rectangle(x, y, width, height - buttonHeight - TextMargin));
            // With height 300 and a 40-high button, the scroll view covers 0 to 236 and the
            // 120-wide button covers 248 to 288. The button's right edge sits TextMargin in from
            // the right side.
            _button.Layout(new Rectangle(x + width - 120 - TextMargin, y + height - buttonHeight - TextMargin / 2, 120, buttonHeight));
        }
    }
}
