/*
 * Builds the header of the 1-tap list from a background box, a back button that raises
 * TapBackButton, and a horizontally scrolling row of category tabs. Initialize loads the wizard
 * dreams and makes one tab view model for "All", followed by one for each distinct non-blank
 * category. It subscribes to each tab's SelectionChanged, so only one tab stays selected and the
 * choice is passed on as CategoryChanged. Contract stores a clamped scroll offset and invalidates
 * the layout. LayoutChildren then shortens the background by that amount and places the tab row on
 * its new bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Header of the 1-tap list: back button and one category tab per wizard category ("All"
    /// first). The background shrinks as the list scrolls, the tabs riding on its bottom edge.
    /// </summary>
    public class DFCOneTapHeaderLayout : DFALayout
    {
        private readonly BoxView _background;
        private readonly DFCImageButton _backButton;
        private readonly ScrollView _categoryScrollView;
        private readonly StackLayout _categoryStackLayout;

        /// <summary>
        /// Replaced on every Initialize; the old entries are unsubscribed first so stale tabs can
        /// no longer clear the selection or raise CategoryChanged.
        /// </summary>
        private List<DFCTextWithSelectedViewModel> _categories = new List<DFCTextWithSelectedViewModel>();
        /// <summary>
        /// How far the header is currently shrunk, between 0 and the maximum computed in Contract.
        /// </summary>
        private double _contraction;

        public event EventHandler TapBackButton;
        public event EventHandler<DFCTextEventArgs> CategoryChanged;

        public DFCOneTapHeaderLayout()
        {
            _background = new BoxView { BackgroundColor = DFTheme.ColorOneTapBackground, InputTransparent = true };
            Children.Add(_background);

            _backButton = new DFCImageButton
            {
                Source = "commonbackbuttonwhite",
                Padding = new Thickness(CynenoDesignItemDetail.BackButtonPaddingLeft.Value,
                    CynenoDesignItemDetail.BackButtonPaddingTop.Value,
                    CynenoDesignItemDetail.BackButtonPaddingRight.Value,
                    CynenoDesignItemDetail.BackButtonPaddingBottom.Value)
            };
            // Only raises the event; navigating away is left to whoever listens.
            _backButton.Clicked += (sender, e) => TapBackButton?.Invoke(this, EventArgs.Empty);
            Children.Add(_backButton);

            _categoryStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            _categoryScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = _categoryStackLayout
            };
            Children.Add(_categoryScrollView);
        }

        /// <summary>
        /// Rebuilds the tabs from the wizard dreams' categories and selects "All", which raises
        /// CategoryChanged so the list shows every goal set.
        /// </summary>
        public async void Initialize()
        {
            // Resets the contraction so a reopened header starts at full height.
            Contract(0);
            var dreams = await DFDWizardItemManager.Instance.GetDreamList();
            var texts = new List<string> { LocalString.All_text };
            // Blank categories are dropped and Distinct keeps the first occurrence of each, so the
            // tab order follows the order of the dream list.
            texts.AddRange(dreams.Select(dream => dream.Category).Where(category => !string.IsNullOrWhiteSpace(category)).Distinct());

            foreach (var category in _categories)
            {
                category.SelectionChanged -= OnSelectionChanged;
            }
            _categories = texts.Select(text => new DFCTextWithSelectedViewModel { Text = text }).ToList();
            _categoryStackLayout.Children.Clear();
            foreach (var category in _categories)
            {
                category.SelectionChanged += OnSelectionChanged;
                _categoryStackLayout.Children.Add(new DFCOneTapCategoryItemLayout { BindingContext = category });
            }

            _categories[0].Selected = true;
            // Brings the tab row back to its start, where "All" sits.
            await _categoryScrollView.ScrollToAsync(0, 0, false);
        }

        private void OnSelectionChanged(object sender, DFCTextEventArgs e)
        {
            // A tab only ever selects itself, so the others are cleared here.
            foreach (var category in _categories.Where(category => category != sender))
            {
                category.Selected = false;
            }
            CategoryChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Shrinks the header by the list's scroll offset, down to the back button's bottom edge
        /// plus the tab row.
        /// </summary>
        public void Contract(double verticalOffset)
        {
            // With a header height of 200, a tab row of 50, and a back button at Y 40 that is 44
            // high, the maximum is 200 - 50 - 84 = 66. An offset of 100 clamps to 66, and a
            // negative offset clamps to 0.
            var maximum = CynenoDesignOneTap.HeaderLayout.Height - CynenoDesignOneTap.CategorySelectLayout.Height
                - (CynenoDesignItemDetail.BackButton.Y + CynenoDesignItemDetail.BackButton.Height);
            var contraction = Math.Min(Math.Max(verticalOffset, 0), maximum);
            // Skips the relayout when nothing moved, as happens on every scroll event once the
            // limit is reached.
            if (contraction == _contraction)
            {
                return;
            }
            _contraction = contraction;
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // With a height of 200 and a contraction of 66, the background ends at 134 and the tab
            // row spans 84 to 134, while the back button stays at its fixed place.
            var bottom = height - _contraction;
            _background.Layout(new Rectangle(x, y, width, bottom));
            _backButton.Layout(CynenoDesignItemDetail.BackButton.RectangleInLayout(x, y));
            _categoryScrollView.Layout(new Rectangle(x, y + bottom - CynenoDesignOneTap.CategorySelectLayout.Height,
                width, CynenoDesignOneTap.CategorySelectLayout.Height));
        }
    }
}
