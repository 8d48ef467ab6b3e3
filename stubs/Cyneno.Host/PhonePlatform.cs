// Stand-in for the phone platform: starts an Application, shows its page and runs commands on it.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    /// <summary>
    /// The platform side of a Xamarin.Forms app on a 360x640 phone: main loop, platform services,
    /// the app's lifecycle, the page laid out on the screen, and the commands of a user.
    /// </summary>
    public class PhonePlatform
    {
        private readonly TextScreen _screen = new TextScreen();
        private Page _shown;

        public PhonePlatform()
        {
            HttpWatch.Start();
            Loop = new MainLoop();
            Loop.Invoke(() =>
            {
                Device.PlatformServices = new HostPlatformServices(Loop);
                Device.Info = new HostDeviceInfo { CurrentOrientation = DeviceOrientation.Portrait };
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(new string[0]);
                DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
                return 0;
            });
        }

        public MainLoop Loop { get; }

        public Application App { get; private set; }

        /// <summary>
        /// Creates the app on the main thread, makes it current, shows its page and sends OnStart.
        /// </summary>
        public void Start(Func<Application> createApp)
        {
            Loop.Invoke(() =>
            {
                App = createApp();
                Application.SetCurrentApplication(App);
                App.DescendantAdded += (s, e) => TextScreen.Enable(e.Element);
                ShowPage();
                App.SendStart();
                return 0;
            });
            WaitIdle();
            // Commands name the elements of the last screen: the first one is rendered here.
            Screen();
        }

        /// <summary>
        /// Lays out a new MainPage on the screen and sends it Appearing, as a platform does.
        /// </summary>
        private Page ShowPage()
        {
            var page = App.MainPage;
            if (page != null && page != _shown)
            {
                _shown?.SendDisappearing();
                _shown = page;
                TextScreen.Enable(page);
                page.Layout(new Rectangle(0, 0, 360, 640));
                page.SendAppearing();
            }
            return page;
        }

        public string Screen() => Loop.Invoke(() =>
        {
            var page = ShowPage();
            return page == null ? "(no page)" + Environment.NewLine : _screen.Render(page);
        });

        /// <summary>
        /// Waits until the main loop has been idle for idleMs with no HTTP request open, at most maxSeconds.
        /// </summary>
        public void WaitIdle(double idleMs = 300, double maxSeconds = 5)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < maxSeconds && (Loop.Busy(idleMs) || HttpWatch.Active > 0))
            {
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs one command line (see Program.cs), lets the app's work run, and returns the notices
        /// and the screen.
        /// </summary>
        public string Run(string line)
        {
            var parts = (line ?? "").Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var args = parts.Length > 1 ? parts[1] : "";
            string problem = null;
            switch (verb)
            {
                case "":
                    break;
                case "wait":
                    if (double.TryParse(args, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    }
                    else
                    {
                        problem = "wait SECONDS";
                    }
                    break;
                case "back":
                    problem = Loop.Invoke(() => App.MainPage.SendBackButtonPressed() ? null : "back was not handled: the app would close");
                    break;
                case "sleep":
                    Loop.Invoke(() => { App.SendSleep(); return 0; });
                    break;
                case "resume":
                    Loop.Invoke(() => { App.SendResume(); return 0; });
                    break;
                default:
                    problem = Loop.Invoke(() => _screen.Act(verb, args));
                    break;
            }
            if (problem != null)
            {
                HostLog.Notice(problem);
            }
            WaitIdle();
            var screen = Screen();
            return HostLog.TakeNotices() + screen;
        }

        /// <summary>
        /// Waits (the app's work running) until the screen contains text; false after seconds.
        /// </summary>
        public bool WaitFor(string text, double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                if (Screen().Contains(text))
                {
                    return true;
                }
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
        }
    }
}
