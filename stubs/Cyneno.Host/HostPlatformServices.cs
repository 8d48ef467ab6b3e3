// Stand-in for the phone platform: Xamarin.Forms' platform services (main thread, timers, sizes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    /// <summary>
    /// Device.PlatformServices for a 360x640 phone: work and timers run on the MainLoop, native
    /// views are sized from their text with a plain estimate (a character is 0.55 em wide, a line
    /// 1.2 em high).
    /// </summary>
    public class HostPlatformServices : IPlatformServices
    {
        private readonly MainLoop _loop;
        private readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public HostPlatformServices(MainLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => !_loop.IsMainThread;

        /// <summary>
        /// Always Light here, whatever the device setting, unlike the platform, which reports the
        /// current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Always reports Android.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _loop.Enqueue(action);

        public Ticker CreateTicker() => new HostTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, where the platform can return a system colour.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Never downloads: every URI gives an empty stream, where Xamarin.Forms would fetch the
        /// resource.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromResult<Stream>(Stream.Null);

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostIsolatedStorage();

        /// <summary>
        /// Only logs the URI; nothing is opened, unlike the platform, which hands it to the system.
        /// </summary>
        public void OpenUriAction(Uri uri) => HostLog.Notice("open " + uri);

        /// <summary>
        /// Only logs; the app keeps running, where the platform would close it.
        /// </summary>
        public void QuitApplication() => HostLog.Notice("the app quit");

        /// <summary>
        /// A real timer; the callback runs on the main loop and the timer repeats while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Enqueue(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (_timers)
                    {
                        _timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            }));
            lock (_timers)
            {
                _timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Sizes are estimated from text length and fixed values instead of being measured by
        /// native controls, so layouts can differ from a real device.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(TextScreen.LabelText(label), label.FontSize, widthConstraint, 0, 0);
                case Button button:
                    return Text(button.Text, button.FontSize, widthConstraint, 32, 28, 88, 48);
                case Entry entry:
                    return Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize, widthConstraint, 16, 26, 48, 0, true);
                case Editor editor:
                    return Text(string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, editor.FontSize, widthConstraint, 16, 26, 48);
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    return Text(TextScreen.Describe(view), 14, widthConstraint, 16, 26, 48, 0, true);
                case Switch _:
                    return new SizeRequest(new Size(52, 32));
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                case ProgressBar _:
                    return new SizeRequest(new Size(Finite(widthConstraint, 100), 4));
                case Slider _:
                    return new SizeRequest(new Size(Finite(widthConstraint, 100), 32));
                default:
                    return new SizeRequest(Size.Zero);
            }
        }

        private static double Finite(double value, double otherwise) =>
            double.IsInfinity(value) || double.IsNaN(value) ? otherwise : value;

        /// <summary>
        /// Size of text at fontSize: wrapped to the width left after padX (one line when singleLine),
        /// plus the padding, at least minW x minH.
        /// </summary>
        private static SizeRequest Text(string text, double fontSize, double widthConstraint, double padX, double padY,
            double minW = 0, double minH = 0, bool singleLine = false)
        {
            if (fontSize <= 0)
            {
                fontSize = 14;
            }
            var charWidth = fontSize * 0.55;
            var maxWidth = Finite(widthConstraint, double.MaxValue) - padX;
            double width = 0;
            var lines = 0;
            foreach (var line in (text ?? "").Split('\n'))
            {
                var lineWidth = line.Length * charWidth;
                var count = singleLine || lineWidth <= maxWidth || maxWidth <= charWidth ? 1 : (int)Math.Ceiling(lineWidth / maxWidth);
                width = Math.Max(width, count > 1 ? maxWidth : lineWidth);
                lines += count;
                if (singleLine)
                {
                    break;
                }
            }
            var size = new Size(Math.Max(minW, Math.Ceiling(width + padX)), Math.Max(minH, Math.Ceiling(lines * fontSize * 1.2 + padY)));
            return new SizeRequest(size);
        }
    }
}
