/*
 * Wraps a single transparent Entry with a placeholder and stretches it over the whole layout.
 */
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Description entry of the dream add page, bound two-way to the new item's Description.
    /// </summary>
    public class DFCDreamDescriptionAddLabelLayout : DFALayout
    {
        private readonly Entry _entry;

        public DFCDreamDescriptionAddLabelLayout()
        {
            _entry = new Entry
            {
                Placeholder = LocalString.Item_add_description_placeholder_text,
                PlaceholderColor = DFTheme.ColorItemLightGrayText,
                TextColor = DFTheme.ColorDetailDark,
                BackgroundColor = Color.Transparent,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
            };
            // Binds against the inherited binding context, so typing writes into that context's
            // Description; Entry text binds two-way by default.
            _entry.SetBinding(Entry.TextProperty, "Description");
            Children.Add(_entry);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _entry.Layout(new Rectangle(x, y, width, height));
        }
    }
}
