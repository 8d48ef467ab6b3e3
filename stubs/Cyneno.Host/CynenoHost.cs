// Stand-in for the phone platform: starts Cyneno on it and lets a user (or a test) work the app.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Cyneno.Modules.Auth;
using Cyneno.Modules.NotificationTest;
using Cyneno.Modules.Utility;
using Xamarin.Forms;

namespace Cyneno.Host
{
    /// <summary>
    /// The Cyneno app on the phone stand-in. Start once per process (App is a singleton); then Run
    /// commands (see Program.cs) and read the screen text.
    /// </summary>
    public class CynenoHost
    {
        private static CynenoHost _current;

        private CynenoHost(PhonePlatform platform, HostOptions options)
        {
            Platform = platform;
            Options = options;
        }

        public PhonePlatform Platform { get; }

        /// <summary>The options the host started with; the sign-ins read Name and Email when called.</summary>
        public HostOptions Options { get; }

        /// <summary>
        /// Sets up the data folder, the server root and the platform services, creates App and
        /// starts it; later calls return the running host.
        /// </summary>
        public static CynenoHost Start(HostOptions options)
        {
            if (_current != null)
            {
                return _current;
            }
            if (options.Data != null)
            {
                Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(options.Data));
            }
            var home = Environment.GetEnvironmentVariable("HOME");
            // .NET finds the documents folder (MyDocuments, Personal) at $HOME/Documents once it exists.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            HostLog.File = Path.Combine(home, "host.log");
            if (options.Api != null)
            {
                DFMAuthConstants.APIRoot = options.Api.EndsWith("/") ? options.Api : options.Api + "/";
            }
            var platform = new PhonePlatform();
            platform.Loop.Invoke(() =>
            {
                DependencyService.RegisterSingleton<IFileHelper>(new HostFileHelper());
                DependencyService.RegisterSingleton<IFacebookManager>(new HostFacebookManager(options));
                DependencyService.RegisterSingleton<IGoogleManager>(new HostGoogleManager(options));
                DependencyService.RegisterSingleton<IFirebaseAnalytics>(new HostFirebaseAnalytics());
                DependencyService.RegisterSingleton<IDFMUtilityShare>(new HostShare());
                return 0;
            });
            platform.Start(() => App.Instance);
            return _current = new CynenoHost(platform, options);
        }

        /// <summary>
        /// A stable numeric id for a signed-in e-mail address (null for none).
        /// </summary>
        public static string UserId(string email) => email == null ? null :
            (BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant())), 0) % 1000000000000000UL).ToString();

        public string Screen() => Platform.Screen();

        /// <summary>
        /// Runs one command and returns the notices it gave and the screen after it.
        /// </summary>
        public string Run(string command)
        {
            if (command.Trim().ToLowerInvariant() == "notifications")
            {
                var requests = DFNotifier.Current.Requests;
                foreach (var r in requests)
                {
                    HostLog.Notice("notification " + r.Id + " daily at " + r.Time.ToString(@"hh\:mm") + ": " + r.Title + " | " + r.Body);
                }
                if (requests.Count == 0)
                {
                    HostLog.Notice("no notifications");
                }
                command = "";
            }
            return Platform.Run(command);
        }

        /// <summary>
        /// Lets the app run until the screen contains text; false after seconds.
        /// </summary>
        public bool WaitFor(string text, double seconds = 10) => Platform.WaitFor(text, seconds);
    }
}
