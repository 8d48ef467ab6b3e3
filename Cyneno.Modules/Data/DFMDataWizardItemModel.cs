using SQLite;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// A one-tap wizard item (a goal set's dream or one of its milestones, habits and tasks), as SampleSelect
    /// sends it.
    /// </summary>
    public class DFMDataWizardItemModel {
        [PrimaryKey]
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
    }
}
