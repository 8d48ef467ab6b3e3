using System;

namespace Cyneno
{
    /// <summary>
    /// The signed-in Google user.
    /// </summary>
    public class GoogleUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public Uri Picture { get; set; }
    }
}
