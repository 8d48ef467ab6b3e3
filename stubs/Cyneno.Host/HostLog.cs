// Stand-in for the phone platform: the host's log and the notices shown with the next screen.
using System;
using System.Collections.Generic;
using System.IO;

namespace Cyneno.Host
{
    /// <summary>
    /// Log lines (analytics events, crashes, opened URIs) go to File (host.log in the data folder)
    /// and to Lines; notices (shares, unhandled commands) are printed before the next screen.
    /// </summary>
    public static class HostLog
    {
        private static readonly object _lock = new object();
        private static readonly List<string> _notices = new List<string>();

        public static string File { get; set; }
        public static List<string> Lines { get; } = new List<string>();
        public static List<string> Crashes { get; } = new List<string>();

        public static void Write(string line)
        {
            lock (_lock)
            {
                Lines.Add(line);
                if (File != null)
                {
                    System.IO.File.AppendAllText(File, DateTime.Now.ToString("HH:mm:ss.fff ") + line + Environment.NewLine);
                }
            }
        }

        public static void Crash(Exception e)
        {
            lock (_lock)
            {
                Crashes.Add(e.ToString());
            }
            Write("crash: " + e);
            Console.Error.WriteLine("[host] crash on the main thread: " + e);
        }

        public static void Notice(string line)
        {
            Write("notice: " + line);
            lock (_lock)
            {
                _notices.Add("> " + line);
            }
        }

        public static string TakeNotices()
        {
            lock (_lock)
            {
                var text = _notices.Count == 0 ? "" : string.Join(Environment.NewLine, _notices) + Environment.NewLine;
                _notices.Clear();
                return text;
            }
        }
    }
}
