/*
 * Shows the bound goal set's Note in a card titled with the overview text, and hides the whole
 * card when the note is null, empty or whitespace.
 */
using Cyneno.Localization;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overview section with the goal set's note; hidden when the note is blank.
    /// </summary>
    public class DFCGoalSetOverviewNoteLayout : DFCGoalSetOverviewSectionLayout
    {
        public DFCGoalSetOverviewNoteLayout()
            : base(LocalString.Overview_text, NoteLabel())
        {
        }

        private static Label NoteLabel()
        {
            var noteLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                LineHeight = CynenoDesignStats.StatsTaskCompletedDescriptionLabelLineHeight
            };
            // The "Note" path is resolved against the label's inherited binding context, so the
            // label follows whatever view model the section is bound to.
            noteLabel.SetBinding(Label.TextProperty, "Note");
            return noteLabel;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Visibility is recomputed on every context change. A context that is not a
            // DFMDataWizardItemViewModel yields a null note and hides the card.
            IsVisible = !string.IsNullOrWhiteSpace((BindingContext as DFMDataWizardItemViewModel)?.Note);
        }
    }
}
