using SQLite;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// An example description for the add pages, stamped with the type and tag it was asked for.
    /// </summary>
    public class DFMDataExampleModel {
        [PrimaryKey]
        public string Id { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public string Type { get; set; }
        public string Tag { get; set; }
    }
}
