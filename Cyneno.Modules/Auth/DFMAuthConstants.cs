namespace Cyneno.Modules.Auth {
    /// <summary>
    /// Where the REST server is and how the app identifies itself to it. Every URL is APIRoot + an endpoint.
    /// </summary>
    public static class DFMAuthConstants {
        /// <summary>The server's base URL, ending in "/"; the host sets it at start (--api).</summary>
        public static string APIRoot { get; set; } = "http://127.0.0.1:5080/";

        /// <summary>Service id of the stored account.</summary>
        public const string AppNameCyneno = "Cyneno";

        public const string ClientId = "cyneno-app";
        public const string ClientSecret = "cyneno-app-secret";

        public const string UserInsert = "user/insert";
        public const string AccessToken = "token";
        public const string QuoteSelect = "quote/select";
        public const string QuoteMultiSelect = "quote/multiselect";
        public const string ExampleSelect = "example/select";
        public const string SampleSelect = "sample/select";
        public const string SampleTagSelect = "sample/tag/select";
        public const string ItemSelect = "item/select";
        public const string ItemInsertOrUpdate = "item/insertorupdate";
        public const string ItemTagSelect = "itemtag/select";
        public const string ItemTagInsertOrUpdate = "itemtag/insertorupdate";
        public const string ItemHistorySelect = "itemhistory/select";
        public const string ItemHistoryInsertOrUpdate = "itemhistory/insertorupdate";
    }
}
