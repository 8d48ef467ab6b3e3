using System.Linq;
using Cyneno.Localization;
using Cyneno.ThemePurple;

namespace Cyneno
{
    /// <summary>
    /// Edit-mode bar of the dream list: select all, and delete the selected dreams after a
    /// confirmation whose checkbox also deletes their habits and tasks.
    /// </summary>
    public class DFCDreamEditTabbarLayout : DFCHabitEditTabbarLayout
    {
        protected override void ShowDeleteConfirmation()
        {
            CynenoPurpleMainLayout.Instance.DisplayAlertWithCheckBox("", LocalString.Delete_all_message,
                LocalString.delete_confirm_text, PurpleCommonString.Cancel_text,
                LocalString.Delete_related_items_text, OnDeleteConfirmed);
        }

        /// <summary>
        /// As a single dream's delete: the checkbox adds its habits and tasks, its milestones
        /// always go with it.
        /// </summary>
        protected override void Delete(DFAItemViewModel dream, CynenoPopupCallbackObject callback)
        {
            var manager = DFAItemViewModelManager.Instance;
            var related = manager.GetViewModelList(DFConstants.ITEMTYPE_MILESTONE, dream.Id).ToList();
            if (callback.CheckBoxResult)
            {
                related.AddRange(manager.GetViewModelList(DFConstants.ITEMTYPE_HABIT, dream.Id));
                related.AddRange(manager.GetViewModelList(DFConstants.ITEMTYPE_TASK, dream.Id));
            }
            foreach (var viewModel in related)
            {
                base.Delete(viewModel, callback);
            }
            base.Delete(dream, callback);
        }
    }
}
