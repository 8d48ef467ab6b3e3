/*
 * Shows a tooltip image with a two-line label that asks the user to add a first dream, and
 * re-raises taps on the label as its own Tapped event. The image ignores input, so only the label
 * takes taps. OnAppearing hides the whole layout as soon as any dream, habit or task view model
 * exists. LayoutChildren puts both children at fixed design rectangles offset by the layout
 * origin.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyneno
{
    public class DFCOneTapWizardTooltipLayout : DFALayout
    {
        readonly Image _oneTapTooltip;
        readonly DFCAutoSizeLabel _oneTapTooltipLabel;

        public event EventHandler Tapped;

        public DFCOneTapWizardTooltipLayout()
        {
            _oneTapTooltip = new Image
            {
                Source = "menuonetapwizardtooltip",
                Aspect = Aspect.Fill,
                InputTransparent = true
            };
            // Added before the label, so the label is drawn on top of the image.
            Children.Add(_oneTapTooltip);

            _oneTapTooltipLabel = new DFCAutoSizeLabel(
                width: CynenoDesignMenu.OneTapWizardTooltipLabel.Width,
                height: CynenoDesignMenu.OneTapWizardTooltipLabel.Height,
                maxFontSize: CynenoDesignMenu.OneTapWizardTooltipLabelFontSize.Value,
                minFontSize: CynenoDesignMenu.OneTapWizardTooltipLabelFontSize.Value * .30,
                maxLines: 2)
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorMenuDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Add your first dream\nby tapping on the wand icon!",
                InputTransparent = false,
                LineHeight = CynenoDesignMenu.OneTapWizardTooltipLabelLineHeight,
                CharacterSpacing = CynenoDesignMenu.OneTapWizardTooltipLabelLetterSpacing,
                Padding = new Thickness(CynenoDesignMenu.OneTapWizardTooltipLabelPaddingHorizontal.Value, 0)
            };
            Children.Add(_oneTapTooltipLabel);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            _oneTapTooltipLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void OnTapped(object sender, EventArgs e)
        {
            // The sender becomes this layout rather than the label, and nothing happens when there
            // are no subscribers.
            Tapped?.Invoke(this, e);
        }

        public override void OnAppearing()
        {
            // This is recomputed on every appearing, so the tooltip shows again if all three lists
            // become empty.
            IsVisible = DFAItemViewModelManager.Instance.GetViewModelList(DFUtility.GoalDream).Count == 0 &&
                        DFAItemViewModelManager.Instance.GetViewModelList(DFUtility.ActivityHabit).Count == 0 &&
                        DFAItemViewModelManager.Instance.GetViewModelList(DFUtility.ActivityTask).Count == 0;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The width and height passed in are not used; the sizes come from the design
            // constants.
            _oneTapTooltip.Layout(CynenoDesignMenu.OneTapWizardTooltipImage.RectangleInLayout(x, y));

            _oneTapTooltipLabel.Layout(CynenoDesignMenu.OneTapWizardTooltipLabel.RectangleInLayout(x, y));
        }

    }
}
