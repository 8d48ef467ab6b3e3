/*
 * Lets the user tie the bound item to one of their dreams through a picker beside a caption.
 * Whenever the binding context changes, DFAUpdate reloads the undeleted dreams, rebuilds the
 * picker names with a "none" entry at index 0 and selects the current link. A user choice then
 * maps the picker index back onto _dreams and writes Iditem. _dreams and the picker items stay
 * aligned with an offset of one, and _updating keeps the reload from being taken as a user choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Related dream box: a caption and a picker of the user's dreams (first entry "No related
    /// dream"); the choice sets the bound item's Iditem. The dreams are read again whenever the
    /// box is bound to an item.
    /// </summary>
    public class DFCItemDetailRelatedDreamLayout : DFALayout
    {
        private readonly Label _captionLabel;
        private readonly Picker _picker;
        /// <summary>
        /// Undeleted dreams in picker order without the leading "none" entry, so picker index i is
        /// _dreams[i - 1].
        /// </summary>
        private List<DFAItemViewModel> _dreams = new List<DFAItemViewModel>();
        private bool _updating;

        public DFCItemDetailRelatedDreamLayout()
        {
            HorizontalOptions = LayoutOptions.Center;

            _captionLabel = DFCItemDetailCategoryLayout.CreateCaption(LocalString.Dream_text);
            Children.Add(_captionLabel);

            _picker = new Picker
            {
                Title = LocalString.Dream_picker_title,
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 15,
            };
            _picker.SelectedIndexChanged += OnSelectedIndexChanged;
            Children.Add(_picker);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            DFAUpdate();
        }

        public override void DFAUpdate()
        {
            if (!(BindingContext is DFAItemViewModel viewModel))
            {
                return;
            }
            _dreams = DFAItemViewModelManager.Instance.GetViewModelList("dream").Where(dream => dream.Deleted == 0).ToList();
            var names = new List<string> { LocalString.No_related_dream_text };
            names.AddRange(_dreams.Select(dream => dream.Description));
            // Replacing ItemsSource and SelectedIndex can raise SelectedIndexChanged; without the
            // flag the handler would write a half-set selection back into Iditem.
            _updating = true;
            _picker.ItemsSource = names;
            // FindIndex gives -1 when Iditem matches no listed dream, so the +1 lands on 0,
            // "none"; a match at _dreams[2] selects index 3.
            _picker.SelectedIndex = _dreams.FindIndex(dream => dream.Id == viewModel.Iditem) + 1;
            _updating = false;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index means nothing is selected, so Iditem is left as it is.
            if (_updating || _picker.SelectedIndex < 0 || !(BindingContext is DFAItemViewModel viewModel))
            {
                return;
            }
            // Index 0 clears the link; index 3 links _dreams[2].
            viewModel.Iditem = _picker.SelectedIndex == 0 ? null : _dreams[_picker.SelectedIndex - 1].Id;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(CynenoDesignItemDetail.DetailCommonBoxWidth.Value, CynenoDesignItemDetail.DetailCommonBoxHeight.Value));
        }

        /// <summary>
        /// The caption takes the left 40% and the picker the right 60%: a 300-wide box gives 120
        /// and 180, with the picker starting at x + 120.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _captionLabel.Layout(new Rectangle(x, y, width * 0.4, height));
            _picker.Layout(new Rectangle(x + width * 0.4, y, width * 0.6, height));
        }
    }
}
