using Cyneno.Modules.Data;

namespace Cyneno
{
    public static class DFASortService
    {
        public static int SortByPriorityAscending(DFAItemViewModel a, DFAItemViewModel b)
        {
            return a.Priority.CompareTo(b.Priority);
        }

        /// <summary>
        /// Descending by Priority, then by Id, so the Reverse() that follows in GetDreamList gives
        /// ascending priority in the same order on every call.
        /// </summary>
        public static int SortWizardViewModelByPriority(DFMDataWizardItemViewModel a, DFMDataWizardItemViewModel b)
        {
            int result = b.Priority.CompareTo(a.Priority);
            return result != 0 ? result : string.CompareOrdinal(b.Id, a.Id);
        }
    }
}
