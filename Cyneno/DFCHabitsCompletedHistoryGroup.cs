using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyneno
{
    /// <summary>
    /// The scheduled habits of one day; Text is the day's label for the group header.
    /// </summary>
    public class DFCHabitsCompletedHistoryGroup : List<DFCHabitsCompletedHistoryModel>
    {
        public DFCHabitsCompletedHistoryGroup(DateTime date, List<DFCHabitsCompletedHistoryModel> items) : base(items)
        {
            Text = date.ToString("ddd, MMM d");
        }

        public string Text { get; }

        public int CheckedCount => this.Count(item => item.Checked == 1);
    }
}
