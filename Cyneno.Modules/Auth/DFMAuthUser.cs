namespace Cyneno.Modules.Auth {
    /// <summary>
    /// The signed-in user: the body of UserInsert and its reply, which alone sets Id.
    /// </summary>
    public class DFMAuthUser {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string SSOId { get; set; }
        public string PictureURL { get; set; }
        public string DateRegistered { get; set; }
        public string DateUpdated { get; set; }
    }
}
