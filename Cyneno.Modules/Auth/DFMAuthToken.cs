namespace Cyneno.Modules.Auth {
    /// <summary>
    /// The reply of AccessToken; the names bind access_token, scope, usertype and userid.
    /// </summary>
    internal class DFMAuthToken {
        public string Access_token { get; set; }
        public string Scope { get; set; }
        public string Usertype { get; set; }
        public string Userid { get; set; }
    }
}
