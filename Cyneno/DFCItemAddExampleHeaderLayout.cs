/*
 * Header over an add page's example list, with an icon on the left, a one-line title, and a
 * category picker on the right. The picker lists CategoryTexts, and a selection writes the
 * matching entry of Categories into the bound DFAItemViewModel's AbsoluteCategory before raising
 * CategoryChanged. When a new view model is bound, the picker is set to its category under the
 * _updating guard, so binding alone never writes back or raises the event.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Header of the add pages' example list: icon, title and the category picker. The chosen
    /// category goes to the bound item's AbsoluteCategory, then CategoryChanged is raised.
    /// </summary>
    public class DFCItemAddExampleHeaderLayout : DFALayout
    {
        public event EventHandler CategoryChanged;

        private readonly Image _iconImage;
        private readonly Label _titleLabel;
        private readonly Picker _categoryPicker;
        private string _iconUri;
        private bool _updating;

        public string Title
        {
            get => _titleLabel.Text;
            set => _titleLabel.Text = value;
        }

        public string IconUri
        {
            get => _iconUri;
            // The string is assigned to Source through Xamarin.Forms' implicit
            // string-to-ImageSource conversion, and the raw string is kept for the getter.
            set
            {
                _iconUri = value;
                _iconImage.Source = value;
            }
        }

        public DFCItemAddExampleHeaderLayout()
        {
            _iconImage = new Image { Aspect = Aspect.AspectFit };
            Children.Add(_iconImage);

            _titleLabel = new Label
            {
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1,
            };
            Children.Add(_titleLabel);

            _categoryPicker = new Picker
            {
                Title = LocalString.Category_picker_title,
                ItemsSource = DFCItemDetailCategoryLayout.CategoryTexts,
                TextColor = DFTheme.ColorMenuPurpleText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 14,
            };
            _categoryPicker.SelectedIndexChanged += OnSelectedIndexChanged;
            Children.Add(_categoryPicker);
        }

        /// <summary>
        /// Shows the category of the newly bound item without raising CategoryChanged.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is DFAItemViewModel viewModel))
            {
                return;
            }
            _updating = true;
            // IndexOf returns -1 for a null or unknown category, which clears the picker's
            // selection. The guard stops the resulting SelectedIndexChanged from writing back or
            // raising CategoryChanged.
            _categoryPicker.SelectedIndex = Array.IndexOf(DFCItemDetailCategoryLayout.Categories, viewModel.AbsoluteCategory);
            _updating = false;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection (-1) or a context that is not a DFAItemViewModel is ignored.
            if (_updating || _categoryPicker.SelectedIndex < 0 || !(BindingContext is DFAItemViewModel viewModel))
            {
                return;
            }
            // Categories and CategoryTexts share their order, so the picker index picks the stored
            // name that matches the shown text.
            viewModel.AbsoluteCategory = DFCItemDetailCategoryLayout.Categories[_categoryPicker.SelectedIndex];
            CategoryChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The title fills the gap between icon and picker. For example, with a width of 400 it
            // starts 56 points in and is 400-48-24-8-136 = 184 points wide, ending where the
            // picker starts at 240.
            const double margin = 24, iconSize = 24, pickerWidth = 136;
            _iconImage.Layout(new Rectangle(x + margin, y + (height - iconSize) * 0.5, iconSize, iconSize));
            _titleLabel.Layout(new Rectangle(x + margin + iconSize + 8, y, width - margin * 2 - iconSize - 8 - pickerWidth, height));
            _categoryPicker.Layout(new Rectangle(x + width - margin - pickerWidth, y, pickerWidth, height));
        }
    }
}
