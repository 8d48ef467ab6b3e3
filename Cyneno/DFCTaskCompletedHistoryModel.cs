using System;

namespace Cyneno
{
    /// <summary>
    /// A completed task in the tasks-completed stats, dated by its latest day record.
    /// </summary>
    public class DFCTaskCompletedHistoryModel
    {
        public DateTime Date { get; set; }
        public string Text { get; set; }
    }
}
