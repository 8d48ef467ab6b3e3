// Stand-in for the phone platform: the animation ticker.
using System.Threading;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    /// <summary>
    /// Ticks every 16 ms on the main loop while animations run; each tick counts as 100 s, so an
    /// animation (FadeTo, ScaleTo, TranslateTo...) finishes on its first tick.
    /// </summary>
    public class HostTicker : Ticker
    {
        private readonly MainLoop _loop;
        private Timer _timer;

        public HostTicker(MainLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ => _loop.Enqueue(() => SendSignals(100000)), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
