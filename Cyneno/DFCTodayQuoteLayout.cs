/*
 * Quote block above the Today list: a title, the quote and its author stacked in three labels.
 * DFAUpdate starts an unawaited load from the quote manager. When the quote arrives, the labels
 * are filled and InvalidateMeasure asks the parent to size the block again. Measure and layout
 * walk the same labels with the same padding and spacing, so the measured height matches what is
 * laid out.
 */
using System.Threading.Tasks;
using Cyneno.Modules.Auth;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Quote of the day above the Today list, as tall as its text (see OnMeasure).
    /// </summary>
    public class DFCTodayQuoteLayout : DFALayout
    {
        private const double PaddingHorizontal = 24d;
        private const double PaddingVertical = 12d;
        private const double Spacing = 6d;

        /// <summary>
        /// Fixed order: 0 title, 1 quote text, 2 author. SetQuote writes to them by index.
        /// </summary>
        private readonly Label[] _labels;

        public DFCTodayQuoteLayout()
        {
            BackgroundColor = Color.Transparent;
            _labels = new[]
            {
                NewLabel("Quote of the day", DFTheme.ColorQuoteTitle, DFUtility.GetFontFamilyBold(), 13, TextAlignment.Center),
                NewLabel("", DFTheme.ColorQuote, DFUtility.GetRubikFontFamilyLight(), 16, TextAlignment.Start),
                NewLabel("", DFTheme.ColorQuoteAuthor, DFUtility.GetRubikFontFamilyLight(), 13, TextAlignment.Center)
            };
        }

        private Label NewLabel(string text, Color color, string fontFamily, double fontSize, TextAlignment alignment)
        {
            var label = new Label
            {
                Text = text,
                TextColor = color,
                FontFamily = fontFamily,
                FontSize = fontSize,
                HorizontalTextAlignment = alignment,
                InputTransparent = true
            };
            Children.Add(label);
            return label;
        }

        /// <summary>
        /// Not awaited: once the quotes are loaded GetQuote completes at once, so the text is set
        /// before the caller measures.
        /// </summary>
        public override void DFAUpdate()
        {
            _ = SetQuote();
        }

        /// <summary>
        /// As the menu: newlines become spaces, and a missing quote or author shows the anonymous
        /// author.
        /// </summary>
        private async Task SetQuote()
        {
            var quote = await DFMDataQuoteManagerV2.Instance.GetQuote(DFMAuthManager.Instance.GetTodayQuotePriority());
            // Newlines become spaces so the quote wraps as one paragraph. A missing quote leaves
            // this label without text.
            _labels[1].Text = quote?.Description?.Replace('\n', ' ');
            _labels[2].Text = "- " + (quote?.Author ?? Localization.LocalString.Anonymous_text) + " -";
            // Needed because the new text changes the block's height.
            InvalidateMeasure();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Starting at −Spacing cancels the spacing added after the last label. Example: label
            // heights 16, 40 and 16 give 24 − 6 + 22 + 46 + 22 = 108.
            double height = 2 * PaddingVertical - Spacing;
            foreach (var label in _labels)
            {
                // Each label is measured with unbounded height at the width inside the side
                // padding, the same way LayoutChildren measures it.
                height += label.Measure(widthConstraint - 2 * PaddingHorizontal, double.PositiveInfinity).Request.Height + Spacing;
            }
            return new SizeRequest(new Size(widthConstraint, height));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double top = y + PaddingVertical;
            foreach (var label in _labels)
            {
                double labelHeight = label.Measure(width - 2 * PaddingHorizontal, double.PositiveInfinity).Request.Height;
                // Each label gets exactly its measured height, and top advances by that height
                // plus Spacing.
                label.Layout(new Rectangle(x + PaddingHorizontal, top, width - 2 * PaddingHorizontal, labelHeight));
                top += labelHeight + Spacing;
            }
        }
    }
}
