using SQLite;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// A quote row, as QuoteMultiSelect sends it and the local table keeps it.
    /// </summary>
    public class DFMDataQuoteModel {
        [PrimaryKey]
        public string Id { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public int Priority { get; set; }
    }
}
