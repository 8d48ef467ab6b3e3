using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Button that scrolls the stats page back to the top; shown only while the page is
    /// scrolled down.
    /// </summary>
    public class DFCStatsTopScrollButton : DFALayout
    {
        private readonly DFCImageButton _button;

        public DFCStatsTopScrollButton(DFCScrollView scrollView, bool animated)
        {
            IsVisible = false;
            _button = new DFCImageButton { Source = "statstopscrollbutton" };
            _button.Clicked += async (sender, e) => await scrollView.ScrollToAsync(0, 0, animated);
            Children.Add(_button);

            scrollView.Scrolled += (sender, e) => IsVisible = e.ScrollY > 0;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _button.Layout(new Rectangle(x, y, width, height));
    }
}
