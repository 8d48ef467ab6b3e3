namespace Cyneno
{
    /// <summary>
    /// One scheduled habit of a day in the habits-completed stats; Checked is 1 when done.
    /// </summary>
    public class DFCHabitsCompletedHistoryModel
    {
        public string Text { get; set; }
        public int Checked { get; set; }
    }
}
