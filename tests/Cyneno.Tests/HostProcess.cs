/*
 * Runs the host program as a child process with its own data folder, writing commands to its
 * standard input and gathering its standard output through an asynchronous reader. The constructor
 * starts the process and waits for the first screen, and each Run waits the same way after its
 * command. The reader callback and Settle share the buffer under a lock on it; Settle empties it,
 * so each screen holds only the text printed since the previous one. Dispose sends quit and kills
 * the process if it has not exited within five seconds.
 */
using System.Diagnostics;
using System.Text;

namespace Cyneno.Tests
{
    /// <summary>
    /// Another start of the app: the host stand-in's program in its own process, with its own data folder,
    /// talking to the tests' server. Each command gives the screen it printed.
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public HostProcess(string dataFolder, string email)
        {
            var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Cyneno.Host"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            foreach (var arg in new[] { "--api", CynenoFixture.ApiRoot, "--data", dataFolder, "--name", "Second Start" })
                start.ArgumentList.Add(arg);
            // With no e-mail, the host's Google sign-in answers as cancelled.
            if (email != null)
            {
                start.ArgumentList.Add("--email");
                start.ArgumentList.Add(email);
            }
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            Screen = Settle();
        }

        public string Screen { get; private set; }

        /// <summary>Waits for the next screen: printed output that then stays unchanged for a moment.</summary>
        private string Settle()
        {
            int length = -1, still = 0;
            // Polls every 200 ms, at most 300 times. Printed output counts as settled once three
            // polls in a row see no growth. For example, with 500 characters already present at
            // the first poll, the count goes 0, 1, 2, 3, and the loop ends about 800 ms in.
            for (int i = 0; i < 300 && still < 3; i++)
            {
                Thread.Sleep(200);
                lock (_output)
                {
                    // Only a last line starting with a space is taken as part of a screen, so the
                    // echoed "$ command" line alone never settles.
                    bool screen = _output.ToString().TrimEnd().Split('\n').Last().StartsWith(" ");
                    still = screen && _output.Length == length ? still + 1 : 0;
                    length = _output.Length;
                }
            }
            lock (_output)
            {
                var text = _output.ToString();
                _output.Clear();
                return text;
            }
        }

        public string Run(string command)
        {
            _process.StandardInput.WriteLine(command);
            return Screen = Settle();
        }

        public string Tap(string text) => Run("tap " + AppDriver.Find(Screen, text));

        public void Dispose()
        {
            _process.StandardInput.WriteLine("quit");
            if (!_process.WaitForExit(5000)) _process.Kill();
            _process.Dispose();
        }
    }
}
