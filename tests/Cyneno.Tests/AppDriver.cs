using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Cyneno.Host;
using Cyneno.Modules.Auth;
using Newtonsoft.Json;
using Xunit;

namespace Cyneno.Tests
{
    /// <summary>
    /// The app, started once for the test process on the host stand-in, and a user's hands on it: elements are
    /// found by the text the screen shows.
    /// </summary>
    public static class AppDriver
    {
        private static CynenoHost _host;

        public static CynenoHost Phone
        {
            get
            {
                CynenoFixture.Ensure();
                return _host ??= CynenoHost.Start(new HostOptions
                {
                    Data = CynenoFixture.DataFolder, Api = CynenoFixture.ApiRoot, Name = "Test User", Email = "tester@example.com"
                });
            }
        }

        public static string Screen => Phone.Screen();

        public static string Run(string command) => Phone.Run(command);

        /// <summary>Runs code of the app on its main thread.</summary>
        public static T Main<T>(Func<T> f) => Phone.Platform.Loop.Invoke(f);

        public static void Main(Action a) => Main(() => { a(); return 0; });

        /// <summary>
        /// The number of the last element showing the text, or of its nearest numbered ancestor.
        /// </summary>
        public static int Find(string text) => Find(Screen, text);

        public static int Find(string screen, string text)
        {
            var lines = screen.Split('\n');
            int index = Array.FindLastIndex(lines, l => l.Contains(text));
            Assert.True(index >= 0, "no \"" + text + "\" on the screen:\n" + string.Join("\n", lines));
            int indent = int.MaxValue;
            for (int i = index; i >= 0; i--)
            {
                int lineIndent = lines[i].Length - lines[i].TrimStart().Length;
                if (i != index && lineIndent >= indent) continue;
                indent = lineIndent;
                var number = Regex.Match(lines[i], @"^\s*\[(\d+)\]");
                if (number.Success) return int.Parse(number.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException("\"" + text + "\" takes no input:\n" + string.Join("\n", lines));
        }

        /// <summary>
        /// The number of the first element after (step 1) or before (step -1) the last line showing text: a
        /// check box beside its label.
        /// </summary>
        public static int Beside(string text, int step)
        {
            var lines = Screen.Split('\n');
            int i = Array.FindLastIndex(lines, l => l.Contains(text));
            Assert.True(i >= 0, "no \"" + text + "\" on the screen:\n" + string.Join("\n", lines));
            Match number;
            do
            {
                i += step;
                number = Regex.Match(lines[i], @"^\s*\[(\d+)\]");
            }
            while (!number.Success);
            return int.Parse(number.Groups[1].Value);
        }

        public static string Tap(string text) => Run("tap " + Find(text));

        public static string Type(string text, string value) => Run("type " + Find(text) + " " + value);

        public static string Toggle(string text) => Run("toggle " + Find(text));

        public static string Pick(string text, string value) => Run("pick " + Find(text) + " " + value);

        public static void WaitFor(string text, double seconds = 10)
        {
            Assert.True(Phone.WaitFor(text, seconds), "no \"" + text + "\" on the screen:\n" + Screen);
        }

        public static string TopLayout => Main(() => CynenoPurpleMainLayout.Instance.ForDebugGetTopLayoutType());

        /// <summary>
        /// Signed in and on the menu, with no popup open: signs in with Facebook from the landing page when no
        /// one is signed in.
        /// </summary>
        public static void AtMenu()
        {
            Main(() => CynenoPopupLayout.Instance.ClosePopup());
            if (DFMAuthManager.Instance.DFMAccount?.Properties.ContainsKey("access_token") != true)
            {
                SignIn("Continue with Facebook");
            }
            Main(() => CynenoPageManager.Instance.PopToLayout(DFCMenuLayout.Instance));
            WaitFor("Quote of the day");
        }

        /// <summary>From the landing page through the guide to the login page, then a sign-in.</summary>
        public static void SignIn(string button)
        {
            WaitFor("Get started");
            Tap("Get started");
            Tap("Skip");
            Tap(button);
            WaitFor("Quote of the day");
        }

        /// <summary>A signed POST to the server as the signed-in user; gives the reply's text.</summary>
        public static string ServerPost(string route, string body = null)
        {
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", DFMAuthManager.Instance.DFMAccount.Properties["access_token"]);
            var content = body == null ? null : new StringContent(body, System.Text.Encoding.UTF8, "application/json");
            var reply = http.PostAsync(CynenoFixture.ApiRoot + route, content).Result;
            Assert.True(reply.IsSuccessStatusCode, route + ": " + reply.StatusCode);
            return reply.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The signed-in user's records on the server, from a select route.</summary>
        public static List<T> OnServer<T>(string route) => JsonConvert.DeserializeObject<List<T>>(ServerPost(route));

        /// <summary>Sends what waits for upload and pulls the server's copy, as the 20-second timer does.</summary>
        public static void SyncNow()
        {
            Main(() => DFAItemModelManager.Instance.UpdateDBNow());
            Main(() => DFAItemHistoryManager.Instance.UpdateDBNow());
            Run("wait 1");
        }
    }
}
