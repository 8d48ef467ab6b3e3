namespace Cyneno
{
    /// <summary>
    /// Edit-mode bar of the task list: select all, and delete the selected tasks after a
    /// confirmation.
    /// </summary>
    public class DFCTaskEditTabbarLayout : DFCHabitEditTabbarLayout
    {
    }
}
