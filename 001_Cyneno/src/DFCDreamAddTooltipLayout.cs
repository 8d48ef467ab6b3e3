using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Hint to add a first dream, shown once (CynenoSetting.IsAlreadyShownDreamAddTooltip) while
    /// the dream list is empty. A tap closes it.
    /// </summary>
    public class DFCDreamAddTooltipLayout : DFALayout
    {
        private readonly BoxView _bubble;
        private readonly Label _label;

        public DFCDreamAddTooltipLayout()
        {
            IsVisible = false;

            _bubble = new BoxView { Color = DFTheme.ColorMenuPurpleText, CornerRadius = 12 };
            Children.Add(_bubble);

            _label = new Label
            {
                Text = LocalString.Add_dream_instruction,
                FontSize = 13,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            Children.Add(_label);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsVisible = false;
            GestureRecognizers.Add(tap);
        }

        public override void OnAppearing()
        {
            IsVisible = !CynenoSetting.IsAlreadyShownDreamAddTooltip
                        && DFAItemViewModelManager.Instance.IsEmpty(DFConstants.ITEMTYPE_DREAM);
            if (IsVisible)
            {
                CynenoSetting.IsAlreadyShownDreamAddTooltip = true;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            const double padding = 12d;
            _bubble.Layout(new Rectangle(x, y, width, height));
            _label.Layout(new Rectangle(x + padding, y + padding, width - 2 * padding, height - 2 * padding));
        }
    }
}
