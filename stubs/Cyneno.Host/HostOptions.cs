// Stand-in for the phone platform: the host's options.
namespace Cyneno.Host
{
    public class HostOptions
    {
        /// <summary>--api: the server's root URL (DFMAuthConstants.APIRoot); null keeps the app's.</summary>
        public string Api { get; set; }

        /// <summary>--data: the folder for the app's files (HOME is set to it); null keeps HOME.</summary>
        public string Data { get; set; }

        /// <summary>--name and --email: the user the Facebook and Google sign-ins answer with; no
        /// e-mail means a cancelled sign-in.</summary>
        public string Name { get; set; }

        public string Email { get; set; }
    }
}
