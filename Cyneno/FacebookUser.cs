namespace Cyneno
{
    /// <summary>
    /// The signed-in Facebook user; Picture is the picture's URL.
    /// </summary>
    public class FacebookUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Picture { get; set; }
    }
}
