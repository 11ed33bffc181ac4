// Stand-in for the phone (the Xamarin.Forms platform): platform services, timers, ticker and device info.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    /// <summary>The main thread: one dedicated thread running a queue; also its synchronization context.</summary>
    sealed class MainLoop : SynchronizationContext
    {
        // Marks work started from a main thread: timers, tasks and continuations carry it in their execution context.
        static readonly AsyncLocal<MainLoop> owner = new(OnOwnerChanged);
        readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new();
        readonly Action<Exception> onError;
        int pending; // queued or running
        int elsewhere; // other threads now running work started from this main thread
        public readonly Thread Thread;
        public Action Drained; // runs on the main thread each time the queue empties

        public MainLoop(Action<Exception> onError)
        {
            this.onError = onError;
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool IsIdle => Volatile.Read(ref pending) == 0 && Volatile.Read(ref elsewhere) == 0;
        public bool IsCurrent => Thread.CurrentThread == Thread;

        public void Enqueue(Action action)
        {
            Interlocked.Increment(ref pending);
            try { queue.Add(action); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref pending); } // stopped
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        public override SynchronizationContext CreateCopy() => this;

        public T Invoke<T>(Func<T> f)
        {
            if (IsCurrent) return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Stop() => queue.CompleteAdding();

        static void OnOwnerChanged(AsyncLocalValueChangedArgs<MainLoop> e)
        {
            if (!e.ThreadContextChanged) return;
            if (e.PreviousValue is { IsCurrent: false } left) Interlocked.Decrement(ref left.elsewhere);
            if (e.CurrentValue is { IsCurrent: false } entered) Interlocked.Increment(ref entered.elsewhere);
        }

        void Run()
        {
            SetSynchronizationContext(this);
            owner.Value = this;
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    if (queue.Count == 0) Drained?.Invoke();
                }
                catch (Exception e) { onError(e); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }
    }

    sealed class PhoneServices : IPlatformServices
    {
        public static MainLoop Main; // the running phone's main thread

        static MainLoop Loop => Main ?? throw new InvalidOperationException("The phone is not started.");

        public bool IsInvokeRequired => !Loop.IsCurrent;
        /// <summary>
        /// Always reports Android and a light theme, whatever the host runs on.
        /// </summary>
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Loop.Enqueue(action);

        static readonly System.Collections.Generic.HashSet<Timer> timers = new(); // kept alive while running

        // Calls back on the main thread after each interval for as long as the callback returns true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Loop.Enqueue(() =>
            {
                if (callback()) { timer.Change(interval, Timeout.InfiniteTimeSpan); return; }
                timer.Dispose();
                lock (timers) timers.Remove(timer);
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Ignores the name and always gives Color.Default.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Only writes the link to standard error; nothing is opened.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine($"(open {uri})");
        /// <summary>
        /// Only writes a note; the application keeps running.
        /// </summary>
        public void QuitApplication() => Console.Error.WriteLine("(quit requested)");
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

        // This phone has no network.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromException<Stream>(new NotSupportedException($"no network to fetch {uri}"));

        /// <summary>
        /// Fixed sizes that ignore targetElementType and useOldSizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium => 17,
            NamedSize.Large => 22, NamedSize.Header => 19, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            _ => 14,
        };

        // A rough estimate from the text length and font size; enough for layouts to settle.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            if (view is Switch or CheckBox) return new SizeRequest(new Size(50, 30));
            var text = view switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => b.Text,
                Entry e => string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text,
                Editor e => e.Text,
                TimePicker or DatePicker => "2000-00-00",
                _ => null,
            };
            if (text == null) return new SizeRequest(new Size(40, 40));
            var fontSize = view.GetType().GetProperty("FontSize")?.GetValue(view) as double? ?? 14;
            double width = Math.Max(1, text.Length) * fontSize * 0.55, lines = 1;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                lines = Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, lines * fontSize * 1.3 + (view is Label ? 0 : 16)));
        }
    }

    /// <summary>Drives animations: ticks every 16 ms on the main thread while any is running.</summary>
    // A text screen shows no motion: each tick moves every animation a minute on, so it ends at once.
    sealed class PhoneTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() =>
            timer ??= new Timer(_ => PhoneServices.Main?.Enqueue(() => SendSignals(60000)), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// A fixed 1080 by 1920 pixel screen at scale 3, never the host's display.
        /// </summary>
        public override Size PixelScreenSize => new(1080, 1920);
        public override Size ScaledScreenSize => new(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Gives an empty dictionary, so none of the built-in Device.Styles text styles a platform
        /// supplies are defined here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The application's own storage: a folder under the device folder (DEVICE_DATA).</summary>
    sealed class FolderStore : IIsolatedStorageFile
    {
        static string Full(string path)
        {
            return Path.Combine(Directory.CreateDirectory(DeviceFolder.Combine("isolated")).FullName, path);
        }

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(Full(path)));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
