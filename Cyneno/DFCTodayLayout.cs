/*
 * A single shared screen stacks a quote, a date picker and a "today"/"task" selector above a
 * CollectionView of item view models, with a bottom gradient, tab bar and sort label drawn over
 * the list. The list's transparent header spacer is sized to the quote's measured height, so the
 * first item starts below the quote. Scrolling uses up that spacer: the selector, white background
 * and top shadow slide up with the list, and the quote fades out. Sort, filter, type and date
 * events all end in UpdateItemsSource, which replaces ItemsSource with a list from
 * DFAItemViewModelManager. DFAUpdate measures the quote again before it reloads the list.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCTodayLayout : DFALayout
    {
        #region Singleton
        private static DFCTodayLayout _instance;
        public static DFCTodayLayout Instance 
        { 
            // The instance is built on first access; with the constructor private, every caller
            // shares this one screen and its subscriptions.
            get { return _instance ?? (_instance = new DFCTodayLayout()); }
        }
        #endregion

        private readonly DFCImageButton _backButton;
        private readonly DFCTodayDateLayout _dateLayout;
        private readonly DFCTodayQuoteLayout _quoteLayout;
        private readonly DFCTodayTypeSelectLayout _typeSelectLayout;
        private readonly Image _collectionViewShadowTop;
        private readonly BoxView _whiteBackground;
        
        /// <summary>
        /// Its height is set in DFAUpdate to the quote's height, and OnScrolled uses that height as
        /// the cap on how far the overlays move.
        /// </summary>
        private readonly BoxView _collectionViewHeader;
        /// <summary>
        /// The footer is as tall as the bottom gradient, so the last item can scroll above the
        /// gradient instead of staying under it.
        /// </summary>
        private readonly BoxView _collectionViewFooter;
        private readonly CollectionView _collectionView;

        private readonly Image _bottomGradient;
        private readonly DFCTabBarLayout _tabBarLayout;
        private readonly DFCSortLabelLayout _sortLabel;
        
        private DFCTodayLayout()
        {
            // The order of Children.Add calls sets drawing order, with later children on top. The
            // date layout is added last and stays above everything, and the shadow sits above the
            // type selector.
            BackgroundColor = Color.Transparent;

            _backButton = new DFCImageButton()
            {
                Padding = new Thickness(
                    CynenoDesignItemList.TodayBackButtonPaddingLeft.Value, 
                    CynenoDesignItemList.TodayBackButtonPaddingTop.Value, 
                    CynenoDesignItemList.TodayBackButtonPaddingRight.Value, 
                    CynenoDesignItemList.TodayBackButtonPaddingBottom.Value),
                Source = "listbackiconpurple"
            };
            _backButton.Clicked += OnTapBackButton;
            Children.Add(_backButton);

            _quoteLayout = new DFCTodayQuoteLayout();
            Children.Add(_quoteLayout);
            
            _whiteBackground = new BoxView()
            {
                BackgroundColor = Color.White
            };
            Children.Add(_whiteBackground);
            
            _collectionViewHeader = new BoxView()
            {
                WidthRequest = 0d,
                HeightRequest = 0d,
                BackgroundColor = Color.Transparent
            };
            
            _collectionViewFooter = new BoxView()
            {
                WidthRequest = 0d,
                HeightRequest = CynenoDesignItemList.BottomGradientHeight.Value,
                BackgroundColor = Color.White
            };
            
            _collectionView = new CollectionView()
            {
                ItemTemplate = new DFCItemCollectionViewDataTemplateSelector(),

                SelectionMode = SelectionMode.None,
                Header = _collectionViewHeader,
                Footer = _collectionViewFooter,
            };
            _collectionView.Scrolled += OnScrolled;
            Children.Add(_collectionView);
            
            _bottomGradient = new Image()
            {
                Source = "listbottomgradient",
                Aspect = Aspect.Fill,
                InputTransparent = true
            };
            Children.Add(_bottomGradient);

            _tabBarLayout = new DFCTabBarLayout("today");
            Children.Add(_tabBarLayout);
            // Handlers run in the order they were added, so the list reloads before the sort label
            // refreshes.
            _tabBarLayout.SortChanged += OnSortChanged;
            _tabBarLayout.SortChanged += UpdateSortLabel;
            _tabBarLayout.FilterStatusChanged += OnFilterStatusChanged;
            
            _sortLabel = new DFCSortLabelLayout("today")
            {
                IsVisible = false
            };
            Children.Add(_sortLabel);
            // Changing the sort from the label only reloads the list, and the label is not
            // refreshed here.
            _sortLabel.SortChanged += OnSortChanged;

            _typeSelectLayout = new DFCTodayTypeSelectLayout();
            _typeSelectLayout.TypeSelected += OnTypeSelected;
            Children.Add(_typeSelectLayout);
            
            _collectionViewShadowTop = new Image()
            {
                Aspect = Aspect.Fill,
                Source = "todaylistshadowtop"
            };
            Children.Add(_collectionViewShadowTop);
            
            _dateLayout = new DFCTodayDateLayout();
            _dateLayout.DateChanged += OnDateChanged;
            Children.Add(_dateLayout);
        }

        void UpdateSortLabel(object sender, EventArgs e)
        {
            _sortLabel.DFAUpdate();
        }
        
        void OnTapBackButton(object sender, EventArgs e)
        {
            CynenoPurpleMainLayout.Instance.PopLayout(this);
        }
        
        void OnFilterStatusChanged(object sender, EventArgs e)
        {
            UpdateItemsSource();
        }
        
        void OnScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // The offset is capped at the header height. With a header of 120, an offset of 50
            // gives 50 and an offset of 300 gives 120. On overscroll, an offset of -10 gives -10,
            // which moves the overlays down 10 and shows the shadow.
            var headerHeight = Math.Min(e.VerticalOffset, _collectionViewHeader.HeightRequest);
            _typeSelectLayout.TranslationY = -headerHeight;
            _whiteBackground.TranslationY = -headerHeight;
            _collectionViewShadowTop.IsVisible = headerHeight != 0d;
            _collectionViewShadowTop.TranslationY = -headerHeight;
            
            // With an offset value of 100, a headerHeight of 40 gives 1 - 40/100 = 0.6. A negative
            // headerHeight gives more than 1, which SetOpacity ignores.
            double quoteOpacity = 1 - Math.Min(headerHeight, CynenoDesignItemList.TodayQuoteOpacityHeightOffset.Value)/ 
                CynenoDesignItemList.TodayQuoteOpacityHeightOffset.Value;
            SetOpacity(quoteOpacity);
        }
        
        void OnTypeSelected(object sender, DFCTextEventArgs e)
        {
            // Text other than these two leaves the view types as they are, but the scroll and
            // overlay reset below still runs.
            if (e.Text == "today")
            {
                _tabBarLayout.ViewType = "today";
                _sortLabel.ViewType = "today";
            }
            if (e.Text == "task")
            {
                _tabBarLayout.ViewType = "task";
                _sortLabel.ViewType = "task";
            }
            // The list jumps to the top without animation, and the overlays are reset to the same
            // resting state OnScrolled gives at offset 0.
            _collectionView.ScrollTo(0, position:ScrollToPosition.Start, animate:false);
            _typeSelectLayout.TranslationY = 0d;
            _whiteBackground.TranslationY = 0d;
            _collectionViewShadowTop.IsVisible = false;
            _collectionViewShadowTop.TranslationY = 0d;
            SetOpacity(1d);
            DFAUpdate();
        }
        
        public void SetOpacity(double opacity)
        {
            // A value outside 0 to 1 is ignored, so the quote and shadow keep their last opacity.
            if (opacity < 0d || opacity > 1d)
            {
                return;
            }
            _quoteLayout.Opacity = opacity;
            // Below 0.4, the mostly faded quote stops taking touches, so taps reach whatever lies
            // under it.
            _quoteLayout.InputTransparent = opacity < 0.4;
            // The shadow fades in as the quote fades out; at opacity 0.6 the shadow is at 0.4.
            _collectionViewShadowTop.Opacity = 1 - opacity;
        }
        
        void OnSortChanged(object sender, EventArgs e)
        {
            UpdateItemsSource();
        }
        
        void UpdateItemsSource()
        {
            // If CurrentType is neither value, ItemsSource is left unchanged.
            if (_typeSelectLayout.CurrentType == "today")
            {
                _collectionView.ItemsSource = DFAItemViewModelManager.Instance.GetVisibleViewModelList("today");
                return;
            }
            if (_typeSelectLayout.CurrentType == "task")
            {
                try {
                    // Only items whose Due is not blank and parses to the same calendar day as
                    // DFConstants.DateTimeHabitProgress are kept. ToList runs the filter inside
                    // the try, so a Due that fails to parse is caught here and the earlier
                    // ItemsSource stays. Without ToList, the error would come later, when the
                    // CollectionView enumerates the list.
                    _collectionView.ItemsSource = DFAItemViewModelManager.Instance.GetVisibleViewModelList("task")
                        .Where(item => !String.IsNullOrWhiteSpace(item.Due) &&
                                       DateTime.Parse(item.Due).Date == DFConstants.DateTimeHabitProgress.Date).ToList();
                }
                catch (Exception e) {
                    DFLog.W($"Exception occured in DFCTodayLayout.DFAUpdate()\n{e}");
                }
            }
        }
        
        public void OnDateChanged(object sender, EventArgs e)
        {
            DFAUpdate();
            // The list refreshes first and then scrolls back to the top, so the new date's items
            // start at the first row.
            _collectionView.ScrollTo(0, position: ScrollToPosition.Start, animate: false);
        }

        public override void DFAUpdate()
        {
            _quoteLayout.DFAUpdate();
            _collectionViewHeader.HeightRequest = 0d;
            _collectionViewHeader.HeightRequest =
                _quoteLayout.Measure(CynenoDesignItemList.TodayQuote.Width, Double.MaxValue).Minimum.Height;
            DFAItemViewModelManager.Instance.ResetViewStatus();
            // Loading the list comes last, after the header height and view status are set.
            UpdateItemsSource();
        }

        public override void OnAppearing()
        {
            // An analytics event is sent each time the screen appears, and then the child layouts
            // and the list are refreshed.
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_today");
            _dateLayout.OnAppearing();
            _tabBarLayout.OnAppearing();
            _sortLabel.OnAppearing();
            DFAUpdate();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _backButton.Layout(CynenoDesignItemList.TodayBackButton.RectangleInLayout(x, y));
            
            // The list starts below the date box plus the type selector's height and runs to the
            // bottom. The quote shows through the list's transparent header, even though the list
            // is drawn above it.
            _collectionView.Layout(new Rectangle(x,
                y + CynenoDesignItemList.ListTodayDateBox.Y + CynenoDesignItemList.ListTodayDateBox.Height + CynenoDesignItemList.TodayTypeSelectHeight.Value,
                width,
                height - (CynenoDesignItemList.ListTodayDateBox.Y + CynenoDesignItemList.ListTodayDateBox.Height + CynenoDesignItemList.TodayTypeSelectHeight.Value)));
            
            _bottomGradient.Layout(new Rectangle(
                x, 
                y + height - CynenoDesignItemList.BottomGradientHeight.Value, 
                width, 
                CynenoDesignItemList.BottomGradientHeight.Value));
            
            _dateLayout.Layout(CynenoDesignItemList.ListTodayDateBox.RectangleInLayout(x, y));
            
            // The quote is measured at the full width. The type selector, the top shadow and the
            // white background are then stacked directly below it, so a taller quote pushes all
            // three down.
            double quoteLayoutHeight = _quoteLayout.Measure(width, Double.MaxValue).Minimum.Height;
            _quoteLayout.Layout(new Rectangle(x, y + CynenoDesignItemList.TodayQuote.Y, 
                width, quoteLayoutHeight));
            _typeSelectLayout.Layout(new Rectangle(x, y + CynenoDesignItemList.TodayQuote.Y + quoteLayoutHeight,
                width, CynenoDesignItemList.TodayTypeSelectHeight.Value));
            _collectionViewShadowTop.Layout(new Rectangle(x,
                y + CynenoDesignItemList.TodayQuote.Y + quoteLayoutHeight + CynenoDesignItemList.TodayTypeSelectHeight.Value,
                width, CynenoDesignItemList.TodayCollectionViewShadowTopHeight.Value));
            // The white background fills the space from below the type selector to the bottom. It
            // is drawn beneath the list, so the list's rows appear on white while the header area
            // stays clear.
            _whiteBackground.Layout(new Rectangle(
                x,
                y + CynenoDesignItemList.TodayQuote.Y + quoteLayoutHeight + CynenoDesignItemList.TodayTypeSelectHeight.Value, 
                width, height - (CynenoDesignItemList.TodayQuote.Y + quoteLayoutHeight + CynenoDesignItemList.TodayTypeSelectHeight.Value)));

            // The sort indicator and tab bar are placed from the bottom edge, so they stay pinned
            // over the gradient and the list at any height.
            _sortLabel.Layout(CynenoDesignItemList.ListBottomSortIndicator.RectangleInLayoutFromBottom(x, y, width, height));
            _tabBarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));
            
            base.LayoutChildren(x, y, width, height);
        }
    }
}
