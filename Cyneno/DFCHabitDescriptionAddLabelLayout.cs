namespace Cyneno
{
    /// <summary>
    /// Description entry of the habit add page, bound two-way to the new item's Description.
    /// </summary>
    public class DFCHabitDescriptionAddLabelLayout : DFCDreamDescriptionAddLabelLayout
    {
    }
}
