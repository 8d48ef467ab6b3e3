// Stand-in for the phone platform: counts HTTP requests in flight, so the host waits for their answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Cyneno.Host
{
    /// <summary>
    /// Listens to HttpClient's diagnostic events (HttpRequestOut.Start/Stop) and counts open requests.
    /// </summary>
    public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int _active;
        private static HttpWatch _instance;

        public static int Active => Volatile.Read(ref _active);

        public static void Start()
        {
            if (_instance == null)
            {
                _instance = new HttpWatch();
                DiagnosticListener.AllListeners.Subscribe(_instance);
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith(".Start"))
            {
                Interlocked.Increment(ref _active);
            }
            else if (e.Key.EndsWith(".Stop"))
            {
                Interlocked.Decrement(ref _active);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
