// Stands in for the Android platform under Xamarin.Forms (the renderers' host): one main thread with
// its own SynchronizationContext, timers, an animation ticker that finishes at once, plain sizes,
// MD5 hashes, Device.OpenUri and quitting. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelraTor.Device
{
    // The phone's UI thread: every UI action and await continuation runs here, one at a time.
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;
        private long _lastActive = Stopwatch.GetTimestamp();

        internal Action AfterEach;
        internal Action<Exception> OnError;

        public MainThread()
        {
            (_thread = new Thread(Loop) { IsBackground = true, Name = "phone-main" }).Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        // No main-thread work queued or running and no HTTP request in flight.
        public bool Idle => Volatile.Read(ref _pending) == 0 && HttpWatch.InFlight == 0;

        public TimeSpan SinceActive =>
            Stopwatch.GetElapsedTime(Math.Max(Interlocked.Read(ref _lastActive), HttpWatch.LastActive));

        public void Enqueue(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { OnError?.Invoke(e); }
                try { AfterEach?.Invoke(); }
                catch (Exception e) { OnError?.Invoke(e); }
                Interlocked.Exchange(ref _lastActive, Stopwatch.GetTimestamp());
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    // Counts HTTP requests in flight in this process, so "quiet" waits for the server's answers.
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int _inFlight;
        private static long _lastActive;
        public static int InFlight => Volatile.Read(ref _inFlight);
        public static long LastActive => Interlocked.Read(ref _lastActive);

        public static void Install() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith(".Start")) Interlocked.Increment(ref _inFlight);
            else if (e.Key.EndsWith(".Stop")) Interlocked.Decrement(ref _inFlight);
            Interlocked.Exchange(ref _lastActive, Stopwatch.GetTimestamp());
        }

        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    // Animations finish at once: the ticker reports system animations off and flushes any timeout.
    internal sealed class InstantTicker(MainThread _main) : Ticker
    {
        public override bool SystemEnabled => false;
        /// <summary>
        /// Unlike Android, where the ticker fires once per frame, a single SendFinish is posted to
        /// the main thread, so every running animation jumps straight to its end.
        /// </summary>
        protected override void EnableTimer() => _main.Enqueue(SendFinish);
        protected override void DisableTimer() { }
    }

    internal sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// These are fixed sizes; a real phone reports its own display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// This is an empty dictionary, whereas Android supplies system styles here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // The app's private storage: a folder under the temp dir.
    internal sealed class AppStore : IIsolatedStorageFile
    {
        /// <summary>
        /// A folder under the temp dir stands in for the app's isolated storage, so files outlive
        /// the process and are shared by every run.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "velrator-phone", "store");
        private static string At(string path) => Path.Combine(Root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(At(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(At(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(At(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(At(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(At(path), mode, access, share));
    }

    // Xamarin.Forms' Device.PlatformServices on this phone.
    internal sealed class PlatformServices(MainThread _main, Action<string> _event, Action _quit) : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly List<Timer> _timers = new List<Timer>();

        public bool IsInvokeRequired => !_main.IsCurrent;
        /// <summary>
        /// This is always Light, whatever the system theme is.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;
        public void BeginInvokeOnMainThread(Action action) => _main.Enqueue(action);
        public Ticker CreateTicker() => new InstantTicker(_main);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>
        /// Sizes come from a fixed table indexed by the NamedSize value; targetElementType and
        /// useOldSizes are ignored.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            new[] { 14, 10, 12, 16, 20, 14, 22, 24, 18, 12 }[(int)size]; // Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption

        /// <summary>
        /// Every name gives Color.Default, with no lookup of system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

        /// <summary>
        /// No browser opens; the URI is only reported as an "open" event.
        /// </summary>
        public void OpenUriAction(Uri uri) => _event("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Enqueue(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (_timers) { _timers.Remove(timer); timer.Dispose(); }
            }));
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => _quit();

        /// <summary>
        /// Every view measures 100 by 40 whatever the constraints, since no native view exists to
        /// measure.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 40));
    }
}
