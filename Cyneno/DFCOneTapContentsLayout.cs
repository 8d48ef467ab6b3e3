/*
 * Lists wizard goal sets as white cards in a CollectionView and opens a goal set's overview when
 * one is tapped. Filter loads the full list from DFDWizardItemManager each time and narrows it by
 * category before swapping it in as the items source. List scrolling is passed on through Scrolled
 * with this layout as sender, and ScrollToTop resets the position. Header and footer spacers keep
 * the first card below the overlaid header and leave a gap after the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyneno.Localization;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// The 1-tap goal sets (wizard dreams) of one category. A tap opens the goal set's overview.
    /// </summary>
    public class DFCOneTapContentsLayout : DFALayout
    {
        private readonly CollectionView _collectionView;

        /// <summary>
        /// Raised for every scroll of the inner list, with this layout, not the CollectionView, as
        /// sender.
        /// </summary>
        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;

        public DFCOneTapContentsLayout()
        {
            _collectionView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(CreateItemView),
                // Keeps the first goal set clear of the header that overlays the list.
                Header = new BoxView { HeightRequest = CynenoDesignOneTap.HeaderLayout.Height },
                Footer = new BoxView { HeightRequest = CynenoDesignOverview.DetailOverviewMarginVertical.Value },
            };
            _collectionView.Scrolled += (sender, e) => Scrolled?.Invoke(this, e);
            _collectionView.SelectionChanged += OnSelectionChanged;
            Children.Add(_collectionView);
        }

        /// <summary>
        /// Template for each goal set: a one-line category over a description cut off after two
        /// lines. Each card has a top margin and none at the bottom, so the footer supplies the
        /// space after the last card.
        /// </summary>
        private static View CreateItemView()
        {
            var categoryLabel = new Label
            {
                TextColor = DFTheme.ColorItemLightGrayText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value,
                MaxLines = 1
            };
            categoryLabel.SetBinding(Label.TextProperty, "Category");

            var descriptionLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignOverview.OneTapAddButtonFontSize.Value,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            return new ContentView
            {
                Padding = new Thickness(CynenoDesignOverview.DetailOverviewMarginHorizontal.Value, CynenoDesignOverview.DetailOverviewMarginVertical.Value, CynenoDesignOverview.DetailOverviewMarginHorizontal.Value, 0),
                Content = new Frame
                {
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    CornerRadius = (float)CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value,
                    Padding = CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                    Content = new StackLayout { Spacing = 4, Children = { categoryLabel, descriptionLabel } }
                }
            };
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection raises SelectionChanged again with nothing selected; the type
            // check then fails, so the overview opens only once per tap.
            if (_collectionView.SelectedItem is DFMDataWizardItemViewModel viewModel)
            {
                // Cleared so the same goal set can be tapped again after coming back.
                _collectionView.SelectedItem = null;
                CynenoPurpleMainPage.Instance.OpenWizardGoalSetOverview(viewModel);
            }
        }

        /// <summary>
        /// Shows the goal sets of the category; "All" (or none) shows every one.
        /// </summary>
        public async Task Filter(string category)
        {
            List<DFMDataWizardItemViewModel> dreams = await DFDWizardItemManager.Instance.GetDreamList();
            // Category must equal a goal set's Category exactly; null, empty or the localized
            // "All" skip the filter and keep the whole list.
            if (!string.IsNullOrEmpty(category) && category != LocalString.All_text)
            {
                dreams = dreams.Where(dream => dream.Category == category).ToList();
            }
            // Each call replaces the source with a new list, so results of an earlier filter are
            // never mixed in.
            _collectionView.ItemsSource = dreams;
        }

        public void ScrollToTop()
        {
            // Runs only when the source is a non-empty list: a null source makes the lifted
            // comparison false, and an empty list has no index 0 to scroll to.
            if ((_collectionView.ItemsSource as List<DFMDataWizardItemViewModel>)?.Count > 0)
            {
                _collectionView.ScrollTo(0, position: ScrollToPosition.Start, animate: false);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _collectionView.Layout(new Rectangle(x, y, width, height));
        }
    }
}
