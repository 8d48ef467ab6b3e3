/*
 * Draws a purple rounded bubble with white instruction text and starts hidden. OnAppearing decides
 * whether it shows, and the first time it does, records that in the setting so later appearances
 * keep it hidden.
 */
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

            // One recognizer serves both the layout and the label, so a tap on the text also
            // closes the bubble.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsVisible = false;
            GestureRecognizers.Add(tap);
            _label.GestureRecognizers.Add(tap);
        }

        public override void OnAppearing()
        {
            // The bubble shows only while the setting is unset and no dream exists. Once it has
            // shown, the flag is stored and it stays hidden even if the list is empty again.
            IsVisible = !CynenoSetting.IsAlreadyShownDreamAddTooltip
                        && DFAItemViewModelManager.Instance.IsEmpty(DFConstants.ITEMTYPE_DREAM);
            if (IsVisible)
            {
                CynenoSetting.IsAlreadyShownDreamAddTooltip = true;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // A text taller than the box grows the bubble upwards, keeping its bottom edge.
            const double padding = 12d;
            // Example: box height 60 and text needing 20 give max(36, 20) = 36, so the bubble
            // fills the box. Text needing 80 gives top = y + 60 - 80 - 24, so the bubble starts 44
            // above the box.
            double labelHeight = Math.Max(height - 2 * padding,
                _label.Measure(width - 2 * padding, double.PositiveInfinity).Request.Height);
            double top = y + height - labelHeight - 2 * padding;
            _bubble.Layout(new Rectangle(x, top, width, labelHeight + 2 * padding));
            _label.Layout(new Rectangle(x + padding, top + padding, width - 2 * padding, labelHeight));
        }
    }
}
