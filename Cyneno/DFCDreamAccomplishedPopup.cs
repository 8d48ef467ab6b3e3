/*
 * Stacks a full-size coloured background, a centred square image and two centred labels, and
 * places each one by hand in LayoutChildren. The protected constructor lets subclasses supply
 * another image and title. The public constructor uses the fixed dream image and the localized
 * done text. The description comes from the binding context's Description, so the dream must be
 * the binding context before the popup shows.
 */
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Full-page overlay shown when the bound dream is marked done: an image, a title and the
    /// dream's description. A tap anywhere closes it.
    /// </summary>
    public class DFCDreamAccomplishedPopup : DFALayout
    {
        private readonly BoxView _background;
        private readonly Image _image;
        private readonly Label _titleLabel;
        private readonly Label _descriptionLabel;

        public DFCDreamAccomplishedPopup() : this("dreamaccomplished", LocalString.Done_text)
        {
        }

        protected DFCDreamAccomplishedPopup(string imageUri, string title)
        {
            _background = new BoxView { BackgroundColor = DFTheme.ColorStatsBackground };
            Children.Add(_background);

            _image = new Image { Source = imageUri, Aspect = Aspect.AspectFit };
            Children.Add(_image);

            _titleLabel = new Label
            {
                Text = title,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 24,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            Children.Add(_titleLabel);

            _descriptionLabel = new Label
            {
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 3,
            };
            _descriptionLabel.SetBinding(Label.TextProperty, "Description");
            Children.Add(_descriptionLabel);

            var tapGesture = new TapGestureRecognizer();
            // The tap hides the popup rather than removing it, so the same instance can be shown
            // again by setting IsVisible.
            tapGesture.Tapped += (s, e) => IsVisible = false;
            GestureRecognizers.Add(tapGesture);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            const double imageSize = 160, margin = 24;
            // The image's bottom edge sits on the vertical centre, and the text goes below it.
            // Example: y 0 and height 800 put the image from 240 to 400, the title at 416 (to 448)
            // and the description at 456.
            var imageY = y + height * 0.5 - imageSize;
            _background.Layout(new Rectangle(x, y, width, height));
            _image.Layout(new Rectangle(x + (width - imageSize) * 0.5, imageY, imageSize, imageSize));
            _titleLabel.Layout(new Rectangle(x + margin, imageY + imageSize + 16, width - margin * 2, 32));
            _descriptionLabel.Layout(new Rectangle(x + margin, imageY + imageSize + 56, width - margin * 2, 72));
        }
    }
}
