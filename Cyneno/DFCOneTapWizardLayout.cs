/*
 * Full-screen page that stacks a scrolling contents list, a header over it and, when needed, an
 * intro overlay on top. Scrolling the list contracts the header by the vertical offset, and a
 * header category change filters the list. InitializeStatus resets the header and scroll position
 * and shows the intro when the one-tap total is zero or less. A back press first hides a visible
 * intro; otherwise it pops the page.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCOneTapWizardLayout : DFALayout, IPressBackButton
    {
        private static DFCOneTapWizardLayout _instance;
        /// <summary>
        /// Created lazily on first access, but the public constructor can still create other
        /// instances.
        /// </summary>
        public static DFCOneTapWizardLayout Instance => _instance ?? (_instance = new DFCOneTapWizardLayout());

        private readonly DFCOneTapHeaderLayout _headerLayout;
        private readonly DFCOneTapContentsLayout _contentsLayout;

        private DFCOneTapIntroLayout _oneTapIntroLayout;

        public DFCOneTapWizardLayout()
        {
            BackgroundColor = DFTheme.ColorOneTapBackground;

            _contentsLayout = new DFCOneTapContentsLayout();
            _contentsLayout.Scrolled += OnScrolled;
            Children.Add(_contentsLayout);

            _headerLayout = new DFCOneTapHeaderLayout();
            // Touches pass through the header's own area to the list, while its children still get
            // taps because cascading is off.
            _headerLayout.InputTransparent = true;
            _headerLayout.CascadeInputTransparent = false;
            // The cast is needed because PressBackButton is implemented explicitly.
            _headerLayout.TapBackButton += (sender, args) => { ((IPressBackButton)this).PressBackButton(); };
            _headerLayout.CategoryChanged += OnCategoryChanged;
            Children.Add(_headerLayout);
        }

        private void OnScrolled(object sender, ItemsViewScrolledEventArgs e) => _headerLayout.Contract(e.VerticalOffset);
        private async void OnCategoryChanged(object sender, DFCTextEventArgs e) => await _contentsLayout.Filter(e.Text);

        public override void OnAppearing()
            => DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_1tap_list");

        public void InitializeStatus()
        {
            _headerLayout.Initialize();
            _contentsLayout.ScrollToTop();

            if (DFAItemHistoryManager.Instance.NumOneTapDreamTotal() <= 0)
            {
                // The intro is created once and added last, so it draws above the header and
                // contents. Later calls only show it again.
                if (_oneTapIntroLayout == null)
                {
                    _oneTapIntroLayout = new DFCOneTapIntroLayout();
                    Children.Add(_oneTapIntroLayout);
                }

                _oneTapIntroLayout.IsVisible = true;
            }
        }

        bool IPressBackButton.PressBackButton()
        {
            // A null intro and a hidden intro both give false here.
            if ((_oneTapIntroLayout?.IsVisible).GetValueOrDefault())
            {
                _oneTapIntroLayout.IsVisible = false;

                return true;
            }

            CynenoPageManager.Instance.Pop(this);

            return true;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _contentsLayout.Layout(new Rectangle(x, y, width, height));
            // The header gets a fixed rectangle from design constants at the origin, while the
            // contents and intro fill the whole area.
            _headerLayout.Layout(CynenoDesignOneTap.HeaderLayout.RectangleInLayout(x, y));
            _oneTapIntroLayout?.Layout(new Rectangle(x, y, width, height));
        }
    }
}
