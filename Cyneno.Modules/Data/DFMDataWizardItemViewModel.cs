/*
 * Holds one wizard item's fields, with dates kept as strings and flags kept as integers, and gives
 * items a total order for sorting.
 */
using System;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// A wizard item with its category. Sorting orders by Priority, then Id, so equal priorities keep one order.
    /// </summary>
    public class DFMDataWizardItemViewModel : DFMDataBaseViewModel, IComparable<DFMDataWizardItemViewModel> {
        public string Id { get; set; }
        public string Dateregistered { get; set; }
        public string Dateupdated { get; set; }
        public string Idowner { get; set; }
        public string Iditem { get; set; }
        public string Type { get; set; }
        public string Origin { get; set; }
        public int Priority { get; set; }
        public string Due { get; set; }
        public string Dayofweek { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }
        public int Favorite { get; set; }
        public int Accomplished { get; set; }
        public int Deleted { get; set; }
        public int Active { get; set; }
        public string Category { get; set; }

        /// <summary>
        /// Sorts ascending by Priority, and ties go to an ordinal Id comparison in which a null Id
        /// sorts first. For example, Priority 2 against 2 with Ids "a1" and "b0" returns a negative
        /// value, so "a1" comes first. other must not be null.
        /// </summary>
        public int CompareTo(DFMDataWizardItemViewModel other) {
            int result = Priority.CompareTo(other.Priority);
            return result != 0 ? result : string.CompareOrdinal(Id, other.Id);
        }
    }
}
