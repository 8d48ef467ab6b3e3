/*
 * Builds a white dialog from one vertical stack: title, text, an optional check box row, and a
 * right-aligned row with the no and yes buttons. The same stack is refilled and shown for each
 * question. Show stores the caller's callback and resets the check box. Both buttons go through
 * Answer, which clears the stored callback before raising anything, so a second tap finds no
 * callback. Measuring and layout are both handed to the single content stack.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom-anchored question with yes and no buttons and an optional check box. The answer
    /// goes to the callback with a CynenoPopupCallbackObject as sender, after OnCompleted has
    /// closed the popup layer.
    /// </summary>
    public class DFCDialogLayout : DFALayout
    {
        /// <summary>
        /// Raised on every answer with this layout as sender and empty arguments, even when no
        /// callback is stored.
        /// </summary>
        public event EventHandler OnCompleted;

        private readonly StackLayout _content;
        private readonly Label _titleLabel;
        private readonly Label _textLabel;
        private readonly StackLayout _checkBoxRow;
        private readonly CheckBox _checkBox;
        private readonly Label _checkBoxLabel;
        private readonly Button _noButton;
        private readonly Button _yesButton;
        /// <summary>
        /// Callback for the question now shown. Answer takes it and sets it to null, so each
        /// question is answered at most once.
        /// </summary>
        private EventHandler _callback;

        public DFCDialogLayout()
        {
            BackgroundColor = Color.White;

            _titleLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 18,
                TextColor = DFTheme.ColorListDarkText
            };
            _textLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamily(),
                FontSize = 15,
                TextColor = DFTheme.ColorListDarkText
            };

            _checkBox = new CheckBox { Color = DFTheme.ColorMenuPurpleText };
            _checkBoxLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamily(),
                FontSize = 14,
                TextColor = DFTheme.ColorListDarkText,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A tap on the message text toggles the box as well, so the label acts as part of the
            // check box.
            _checkBoxLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => _checkBox.IsChecked = !_checkBox.IsChecked) });
            _checkBoxRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _checkBox, _checkBoxLabel }
            };

            // The no button is grey and the yes button purple; both come from CreateButton with a
            // transparent background.
            _noButton = CreateButton(DFTheme.ColorItemLightGrayText);
            _noButton.Clicked += (s, e) => Answer(false);
            _yesButton = CreateButton(DFTheme.ColorMenuPurpleText);
            _yesButton.Clicked += (s, e) => Answer(true);

            _content = new StackLayout
            {
                Padding = new Thickness(24, 24, 24, 16),
                Spacing = 12,
                Children =
                {
                    _titleLabel,
                    _textLabel,
                    _checkBoxRow,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.End,
                        Children = { _noButton, _yesButton }
                    }
                }
            };
            Children.Add(_content);
        }

        private static Button CreateButton(Color textColor)
        {
            return new Button
            {
                BackgroundColor = Color.Transparent,
                TextColor = textColor,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 15
            };
        }

        public void ShowPopup(string title, string text, string yes, string no, EventHandler callback)
        {
            // A null check box message makes Show hide the check box row.
            Show(title, text, yes, no, null, callback);
        }

        public void ShowPopupWithCheckBox(string title, string text, string yes, string no, string checkBoxMessage, EventHandler callback)
        {
            Show(title, text, yes, no, checkBoxMessage, callback);
        }

        private void Show(string title, string text, string yes, string no, string checkBoxMessage, EventHandler callback)
        {
            _callback = callback;
            _titleLabel.Text = title;
            // An empty or null title hides the title label so it takes no space; the text label is
            // always shown.
            _titleLabel.IsVisible = !string.IsNullOrEmpty(title);
            _textLabel.Text = text;
            // The box is reset on every show, so a tick from an earlier answer never carries into
            // the next question.
            _checkBox.IsChecked = false;
            _checkBoxLabel.Text = checkBoxMessage;
            // Only null hides the row; an empty string still shows a check box with no text.
            _checkBoxRow.IsVisible = checkBoxMessage != null;
            _yesButton.Text = yes;
            _noButton.Text = no;
            // With an empty or null no text, only the yes button shows, which makes a one-button
            // notice.
            _noButton.IsVisible = !string.IsNullOrEmpty(no);
            IsVisible = true;
        }

        private void Answer(bool result)
        {
            // The callback is taken and cleared before OnCompleted runs. If a handler shows a new
            // question during OnCompleted, its new callback survives because the clearing has
            // already happened.
            var callback = _callback;
            _callback = null;
            OnCompleted?.Invoke(this, EventArgs.Empty);
            // The sender is a CynenoPopupCallbackObject, not this layout. CheckBoxResult is read
            // at answer time, so it is false when the row was hidden, because Show unticked the
            // box.
            callback?.Invoke(new CynenoPopupCallbackObject { Result = result, CheckBoxResult = _checkBox.IsChecked }, EventArgs.Empty);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The height comes from the content stack's own measure, so the dialog grows with long
            // text.
            return _content.Measure(widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _content.Layout(new Rectangle(x, y, width, height));
        }
    }
}
