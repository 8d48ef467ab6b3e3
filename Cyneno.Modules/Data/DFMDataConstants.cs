namespace Cyneno.Modules.Data {
    /// <summary>
    /// File names of the module's SQLite databases in the documents folder.
    /// </summary>
    public static class DFMDataConstants {
        public const string DatabaseFileNameExample = "CynenoExample.db3";
        public const string DatabaseFileNameQuote = "CynenoQuote.db3";
        public const string DatabaseFileNameWizardItem = "CynenoWizardItem.db3";
        public const string DatabaseFileNameWizardItemTag = "CynenoWizardItemTag.db3";
    }
}
