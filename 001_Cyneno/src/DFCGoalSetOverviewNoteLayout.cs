using Cyneno.Localization;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overview section with the goal set's note; hidden when the note is blank.
    /// </summary>
    public class DFCGoalSetOverviewNoteLayout : DFALayout
    {
        private readonly Frame _card;

        public DFCGoalSetOverviewNoteLayout()
        {
            var noteLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                LineHeight = CynenoDesignStats.StatsTaskCompletedDescriptionLabelLineHeight
            };
            noteLabel.SetBinding(Label.TextProperty, "Note");
            _card = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = (float)CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value,
                Padding = CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label
                        {
                            Text = LocalString.Overview_text,
                            TextColor = DFTheme.ColorItemLightGrayText,
                            FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                            FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value
                        },
                        noteLabel
                    }
                }
            };
            Children.Add(_card);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            IsVisible = !string.IsNullOrWhiteSpace((BindingContext as DFMDataWizardItemViewModel)?.Note);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _card.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _card.Layout(new Rectangle(x, y, width, height));
    }
}
