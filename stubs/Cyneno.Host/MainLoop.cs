// Stand-in for the phone platform: the app's main thread and its message loop.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Cyneno.Host
{
    /// <summary>
    /// One thread that runs posted work in order; it is also the SynchronizationContext there, so
    /// awaits on the main thread come back to it. An exception thrown by posted work is logged
    /// as a crash and the loop goes on.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;
        private long _lastDone = Stopwatch.GetTimestamp();

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>
        /// True while work is queued or running, or finished less than idleMs ago.
        /// </summary>
        public bool Busy(double idleMs) =>
            Volatile.Read(ref _pending) > 0 ||
            Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastDone)).TotalMilliseconds < idleMs;

        public void Enqueue(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs f on the main thread and waits for its result (exceptions are rethrown to the caller).
        /// </summary>
        public T Invoke<T>(Func<T> f)
        {
            if (IsMainThread)
            {
                return f();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try
                {
                    done.SetResult(f());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    HostLog.Crash(e);
                }
                finally
                {
                    Interlocked.Exchange(ref _lastDone, Stopwatch.GetTimestamp());
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}
