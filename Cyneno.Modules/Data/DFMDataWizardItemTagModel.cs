using SQLite;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// The category of the wizard item whose Id is Iditem.
    /// </summary>
    public class DFMDataWizardItemTagModel {
        [PrimaryKey]
        public string Id { get; set; }
        public string Iditem { get; set; }
        public string Description { get; set; }
    }
}
