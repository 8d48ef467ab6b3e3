namespace Cyneno
{
    /// <summary>
    /// Full-page chooser of existing tasks to link to a dream.
    /// </summary>
    public class DFCPopupTaskLinkLayout : DFCPopupHabitLinkLayout
    {
        protected override string ItemType => DFConstants.ITEMTYPE_TASK;
    }
}
