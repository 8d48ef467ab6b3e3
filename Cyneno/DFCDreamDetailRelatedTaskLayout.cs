namespace Cyneno
{
    /// <summary>
    /// Tasks linked to the bound dream; links more through the task link popup.
    /// </summary>
    public class DFCDreamDetailRelatedTaskLayout : DFCDreamDetailRelatedHabitLayout
    {
        protected override string ItemType => DFConstants.ITEMTYPE_TASK;
    }
}
