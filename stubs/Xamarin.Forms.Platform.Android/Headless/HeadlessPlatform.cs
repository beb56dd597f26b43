// Stand-in for the Xamarin.Forms Android platform services (Mono.Android is not to be had): the
// platform that Forms.Init installs, so that the real Xamarin.Forms runs its pages, bindings and
// navigation with no device. The main thread is the thread that installs it; its work queue is run
// by TextScreen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Install runs once, on the thread that becomes the main thread. It makes a UiLoop that
    /// thread's synchronization context and hands Xamarin.Forms the services below, so
    /// BeginInvokeOnMainThread, Device timers, animation ticks and awaits begun on that thread all
    /// become actions in the loop's queue. Nothing runs them until that thread calls UiLoop.RunOne,
    /// which TextScreen does between commands. Work posted from other threads waits there, and Send
    /// from another thread blocks until the main thread reaches it. Opened addresses and the quit
    /// request are kept here for the text screen to read, in place of another app starting or the
    /// activity finishing.
    /// </summary>
    public static class HeadlessPlatform
    {
        private static readonly List<Uri> _openedUris = new List<Uri>();

        internal static UiLoop Loop { get; private set; }

        /// <summary>Set once the app asked to quit; TextScreen.Run then returns.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The addresses handed to other apps through Device.OpenUri, oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get
            {
                lock (_openedUris)
                {
                    return _openedUris.ToList();
                }
            }
        }

        /// <summary>Makes the calling thread the main thread and installs the platform services.</summary>
        public static void Install()
        {
            if (Loop != null)
            {
                return;
            }
            Loop = new UiLoop();
            SynchronizationContext.SetSynchronizationContext(Loop);
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
        }

        internal static void RecordOpenedUri(Uri uri)
        {
            lock (_openedUris)
            {
                _openedUris.Add(uri);
            }
            Console.Error.WriteLine("[device] open " + uri);
        }
    }

    /// <summary>The main thread's work queue, which is also its synchronization context.</summary>
    internal sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly int _threadId = Environment.CurrentManagedThreadId;

        public bool IsUiThread => Environment.CurrentManagedThreadId == _threadId;

        public void Post(Action action)
        {
            _queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                _queue.Add(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs one queued piece of work, waiting up to timeout for one; false when none came.</summary>
        public bool RunOne(TimeSpan timeout)
        {
            if (!_queue.TryTake(out var action, timeout))
            {
                return false;
            }
            action();
            return true;
        }
    }

    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        internal static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !HeadlessPlatform.Loop.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>The text screen has no theme.</summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action)
        {
            HeadlessPlatform.Loop.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public string GetMD5Hash(string input)
        {
            return Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        private static string Hex(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>Android's font sizes, in device-independent units.</summary>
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

        /// <summary>The text screen has no platform colours, so no name is found.</summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HeadlessIsolatedStorage();
        }

        /// <summary>
        /// Android would start another app for the address; here it is only recorded in OpenedUris
        /// and written to standard error.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            HeadlessPlatform.RecordOpenedUri(uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => HeadlessPlatform.Loop.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        /// <summary>
        /// Where Android would close the activity, this only sets the flag, and TextScreen.Run
        /// stops at its next check of it.
        /// </summary>
        public void QuitApplication()
        {
            HeadlessPlatform.QuitRequested = true;
        }

        /// <summary>Measures text as the screen shows it: one unit per character of half the font size, one line high.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            switch (view)
            {
                case Label label: text = label.Text ?? label.FormattedText?.ToString(); fontSize = label.FontSize; break;
                case Button button: text = button.Text; fontSize = button.FontSize; break;
                case Entry entry: text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text; fontSize = entry.FontSize; break;
                default: return new SizeRequest(new Size(0, 0));
            }
            // For example, "Sign in" in a 14-unit font measures 7 × 14 / 2 = 49 wide (less if
            // widthConstraint is smaller) and 16.8 high; a view other than Label, Button or Entry
            // measures zero.
            var width = Math.Min((text ?? string.Empty).Length * fontSize / 2, widthConstraint);
            return new SizeRequest(new Size(width, fontSize * 1.2));
        }
    }

    /// <summary>Animation frames, about 60 a second, delivered on the main thread.</summary>
    internal sealed class HeadlessTicker : Ticker
    {
        private Timer _timer;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => HeadlessPlatform.Loop.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>The Device.Styles the platform provides.</summary>
    internal sealed class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body),
                [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Medium),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small)
            };
        }

        private static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }

    /// <summary>The app's own store: a folder in its data folder (env var NORROLIX_DATA, else local application data).</summary>
    internal sealed class HeadlessIsolatedStorage : IIsolatedStorageFile
    {
        private static string Root
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("NORROLIX_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorroLix");
                }
                return Path.Combine(folder, "isolated");
            }
        }

        private static string FullPath(string path) => Path.Combine(Root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(FullPath(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(FullPath(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(FullPath(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(FullPath(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return OpenFileAsync(path, mode, access, FileShare.Read);
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            var fullPath = FullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            return Task.FromResult<Stream>(new FileStream(fullPath, mode, access, share));
        }
    }
}
