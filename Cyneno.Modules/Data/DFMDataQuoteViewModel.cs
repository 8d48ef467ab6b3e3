/*
 * Plain property bag with an Id, Description, Author and integer Priority, with no logic.
 */
namespace Cyneno.Modules.Data {
    public class DFMDataQuoteViewModel : DFMDataBaseViewModel {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public int Priority { get; set; }
    }
}
