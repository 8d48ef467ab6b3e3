/*
 * Computes and shows, in an overview card, the due date a goal set would get if it were created
 * today. The public constructor builds the date label and passes the same instance both to the
 * base section as its content and to the private constructor, which keeps it.
 * OnBindingContextChanged can then rewrite its text each time a new view model is bound.
 */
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
    public class DFCGoalSetOverviewDurationLayout : DFCGoalSetOverviewSectionLayout
    {
        private readonly Label _dueLabel;

        public DFCGoalSetOverviewDurationLayout()
            : this(new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value
            })
        {
        }

        private DFCGoalSetOverviewDurationLayout(Label dueLabel)
            : base(LocalString.Due_date_text, dueLabel)
        {
            _dueLabel = dueLabel;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var model = BindingContext as DFMDataWizardItemViewModel;
            // The no-due text is set first, so a missing Due or Dateregistered, or one that fails
            // to parse, leaves this text on the label.
            _dueLabel.Text = LocalString.No_due_text;
            try
            {
                if (!string.IsNullOrWhiteSpace(model?.Due) && !string.IsNullOrWhiteSpace(model.Dateregistered))
                {
                    // The gap between the two parsed values is kept. For example, if Due is ten
                    // days after Dateregistered, the duration is ten days and the label shows
                    // today plus ten days.
                    var duration = DateTime.Parse(model.Due).Subtract(DateTime.Parse(model.Dateregistered));
                    _dueLabel.Text = DateTime.Today.Add(duration).ToString("MMM d, yyyy");
                }
            }
            catch (FormatException) { }
        }
    }
}
