/*
 * Plain property bag with an Id, text fields, a Type, a Tag and an integer Priority, with no logic
 * of its own.
 */
namespace Cyneno.Modules.Data {
    public class DFMDataExampleViewModel : DFMDataBaseViewModel {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Tag { get; set; }
        public int Priority { get; set; }
    }
}
