using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// "Sorted by ..." pill above the tab bar, shown while a list has an order other than its
    /// priority order. A tap goes back to the priority order and raises SortChanged.
    /// </summary>
    public class DFCSortLabelLayout : DFALayout
    {
        private readonly BoxView _background;
        private readonly Label _label;
        private string _viewType;

        public event EventHandler SortChanged;

        public DFCSortLabelLayout(string viewType)
        {
            _viewType = viewType;

            _background = new BoxView
            {
                Color = DFTheme.ColorMenuPurpleText,
                InputTransparent = true
            };
            Children.Add(_background);

            _label = new Label
            {
                FontSize = 12,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTapped;
            _label.GestureRecognizers.Add(tap);
            Children.Add(_label);
        }

        /// <summary>
        /// "today", "dream", "habit" or "task"; a change shows that list's order.
        /// </summary>
        public string ViewType
        {
            get => _viewType;
            set
            {
                _viewType = value;
                DFAUpdate();
            }
        }

        public override void OnAppearing()
        {
            DFAUpdate();
        }

        public override void DFAUpdate()
        {
            string name = DFCTabBarLayout.GetSortName(DFAItemViewModelManager.Instance.GetSortComparison(_viewType));
            _label.Text = LocalString.Sorted_by_text + " " + name + "  ✕";
            IsVisible = name != null;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            DFAItemViewModelManager.Instance.SetSortComparison(_viewType, DFASortService.SortByPriorityAscending);
            IsVisible = false;
            SortChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The pill is centred and as wide as its text plus a margin.
            double pillWidth = Math.Min(width, _label.Measure(width, height).Request.Width + 2 * height);
            var pill = new Rectangle(x + (width - pillWidth) * 0.5, y, pillWidth, height);
            _background.CornerRadius = height * 0.5;
            _background.Layout(pill);
            _label.Layout(pill);
        }
    }
}
