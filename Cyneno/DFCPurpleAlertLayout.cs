/*
 * Shows a short message with a Done button on a white panel that sizes itself to its text.
 * ShowPopup sets the text and makes the panel visible. Done only raises OnCompleted, and nothing
 * here hides the panel, so closing it is left to the listener.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom-anchored message with one button that closes it.
    /// </summary>
    public class DFCPurpleAlertLayout : DFALayout
    {
        public event EventHandler OnCompleted;

        private readonly StackLayout _content;
        private readonly Label _textLabel;

        public DFCPurpleAlertLayout()
        {
            BackgroundColor = Color.White;

            _textLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamily(),
                FontSize = 15,
                TextColor = DFTheme.ColorListDarkText
            };
            var button = new Button
            {
                Text = LocalString.Done_text,
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorMenuPurpleText,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End
            };
            button.Clicked += (s, e) => OnCompleted?.Invoke(this, EventArgs.Empty);

            _content = new StackLayout
            {
                Padding = new Thickness(24, 24, 24, 16),
                Spacing = 12,
                Children = { _textLabel, button }
            };
            Children.Add(_content);
        }

        public void ShowPopup(string text)
        {
            // The text is set before showing, so the panel never appears with the previous
            // message.
            _textLabel.Text = text;
            IsVisible = true;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Reports the stack's own size, so the panel's height follows the length of the
            // message at the given width.
            return _content.Measure(widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _content.Layout(new Rectangle(x, y, width, height));
        }
    }
}
