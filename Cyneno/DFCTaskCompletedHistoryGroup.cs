using System;
using System.Collections.Generic;

namespace Cyneno
{
    /// <summary>
    /// The tasks completed in one week; Text is the week's label for the group header.
    /// </summary>
    public class DFCTaskCompletedHistoryGroup : List<DFCTaskCompletedHistoryModel>
    {
        public DFCTaskCompletedHistoryGroup(DateTime start, DateTime end, List<DFCTaskCompletedHistoryModel> items) : base(items)
        {
            Text = $"{start:MMM d} - {end:MMM d}";
        }

        public string Text { get; }
    }
}
