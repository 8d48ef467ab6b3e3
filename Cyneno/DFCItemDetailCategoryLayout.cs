/*
 * Category box of the detail pages, with a caption on the left 40% and a picker on the right 60%,
 * at a fixed design size. DFAUpdate selects the bound item's AbsoluteCategory in the picker under
 * the _updating guard, and a user selection writes the matching stored name back. The static
 * Categories, CategoryTexts and CreateCaption are also used by the add-page header and by other
 * detail boxes, so changing them changes those too.
 */
using System;
using System.Collections.Generic;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Category box of the detail pages: a caption and a picker that sets the bound item's
    /// AbsoluteCategory.
    /// </summary>
    public class DFCItemDetailCategoryLayout : DFCItemDetailBoundLayout
    {
        /// <summary>
        /// Category names as stored in the item tags and asked of the example service, in picker
        /// order; CategoryTexts holds what the user sees for each.
        /// </summary>
        internal static readonly string[] Categories =
        {
            "General", "Health", "Learning", "Career", "Relationship", "Wealth", "Travel", "Enjoyment", "Others"
        };

        /// <summary>
        /// Must keep the same length and order as Categories, because a picker index is read as an
        /// index into Categories.
        /// </summary>
        internal static readonly List<string> CategoryTexts = new List<string>
        {
            LocalString.General_text, LocalString.Health_text, LocalString.Learning_text, LocalString.Career_text,
            LocalString.Relationship_text, LocalString.Wealth_text, LocalString.Travel_text, LocalString.Enjoyment_text,
            LocalString.Others_text
        };

        private readonly Label _captionLabel;
        private readonly Picker _picker;
        private bool _updating;

        public DFCItemDetailCategoryLayout()
            : base("AbsoluteCategory")
        {
            HorizontalOptions = LayoutOptions.Center;

            _captionLabel = CreateCaption(LocalString.Category_text);
            Children.Add(_captionLabel);

            _picker = new Picker
            {
                Title = LocalString.Category_picker_title,
                ItemsSource = CategoryTexts,
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 15,
            };
            _picker.SelectedIndexChanged += OnSelectedIndexChanged;
            Children.Add(_picker);
        }

        /// <summary>
        /// The caption on the left of the detail boxes.
        /// </summary>
        internal static Label CreateCaption(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = DFTheme.ColorItemLightGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 13,
                VerticalTextAlignment = TextAlignment.Center,
            };
        }

        public override void DFAUpdate()
        {
            if (ViewModel == null)
            {
                return;
            }
            _updating = true;
            // A null or unknown category gives -1 and leaves no selection. The guard keeps that
            // change from being written back.
            _picker.SelectedIndex = Array.IndexOf(Categories, ViewModel.AbsoluteCategory);
            _updating = false;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection is ignored, so it never writes a category.
            if (_updating || ViewModel == null || _picker.SelectedIndex < 0)
            {
                return;
            }
            ViewModel.AbsoluteCategory = Categories[_picker.SelectedIndex];
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The constraints are ignored, and every category box asks for the same design width
            // and height.
            return new SizeRequest(new Size(CynenoDesignItemDetail.DetailCommonBoxWidth.Value, CynenoDesignItemDetail.DetailCommonBoxHeight.Value));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The caption gets the left 40% and the picker the right 60%, at full height.
            _captionLabel.Layout(new Rectangle(x, y, width * 0.4, height));
            _picker.Layout(new Rectangle(x + width * 0.4, y, width * 0.6, height));
        }
    }
}
