using System;
using Cyneno.Localization;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overview section with the due date the goal set gets if created today: the template keeps
    /// its gap between registration and due date (as DFDWizardItemManager.AddWizardItem does).
    /// </summary>
    public class DFCGoalSetOverviewDurationLayout : DFALayout
    {
        private readonly Frame _card;
        private readonly Label _dueLabel;

        public DFCGoalSetOverviewDurationLayout()
        {
            _dueLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value
            };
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
                            Text = LocalString.Due_date_text,
                            TextColor = DFTheme.ColorItemLightGrayText,
                            FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                            FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value
                        },
                        _dueLabel
                    }
                }
            };
            Children.Add(_card);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var model = BindingContext as DFMDataWizardItemViewModel;
            _dueLabel.Text = LocalString.No_due_text;
            try
            {
                if (!string.IsNullOrWhiteSpace(model?.Due) && !string.IsNullOrWhiteSpace(model.Dateregistered))
                {
                    var duration = DateTime.Parse(model.Due).Subtract(DateTime.Parse(model.Dateregistered));
                    _dueLabel.Text = DateTime.Today.Add(duration).ToString("MMM d, yyyy");
                }
            }
            catch (FormatException) { }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _card.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _card.Layout(new Rectangle(x, y, width, height));
    }
}
