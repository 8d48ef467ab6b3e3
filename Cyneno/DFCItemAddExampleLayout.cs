using System.Linq;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Example list of the add pages: suggestions of the bound item's type and category. A tap
    /// on one puts its text into the item's description.
    /// </summary>
    public class DFCItemAddExampleLayout : DFALayout
    {
        private readonly StackLayout _listLayout;
        private readonly ScrollView _scrollView;
        private int _loadCount;

        public DFCItemAddExampleLayout()
        {
            // The bottom padding lets the last example scroll clear of the page's bottom gradient.
            _listLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(24, 0, 24, CynenoDesignItemDetail.DetailAddDreamBottomGradient.Height),
            };
            _scrollView = new ScrollView { Content = _listLayout };
            Children.Add(_scrollView);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            DFAUpdate();
        }

        public override async void DFAUpdate()
        {
            if (!(BindingContext is DFAItemViewModel viewModel))
            {
                return;
            }
            var load = ++_loadCount;
            var examples = await DFMDataExampleManager.Instance.GetViewModelsByTypeAndTagAsync(viewModel.Type, viewModel.AbsoluteCategory ?? "General");
            // A copy: the manager replaces its shared list when its background refresh arrives.
            examples = examples?.OrderBy(example => example.Priority).ToList();
            // A later call (another category or item) has taken over.
            if (load != _loadCount)
            {
                return;
            }
            _listLayout.Children.Clear();
            if (examples == null)
            {
                return;
            }
            foreach (var example in examples)
            {
                var label = new Label
                {
                    Text = example.Description,
                    TextColor = DFTheme.ColorListDarkText,
                    FontFamily = DFUtility.GetRubikFontFamily(),
                    FontSize = 15,
                    Padding = new Thickness(0, 12),
                };
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (s, e) =>
                {
                    if (BindingContext is DFAItemViewModel target)
                    {
                        target.Description = example.Description;
                    }
                };
                label.GestureRecognizers.Add(tapGesture);
                _listLayout.Children.Add(label);
            }
            _ = _scrollView.ScrollToAsync(0, 0, false);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _scrollView.Layout(new Rectangle(x, y, width, height));
        }
    }
}
