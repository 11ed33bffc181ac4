// Stand-in for the phone: runs a Xamarin.Forms app with no real platform, shows its screen as text
// and takes typed input (tap N, enter N TEXT, tab N, back, quit).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public sealed class Phone : IDisposable
    {
        static readonly object setUpLock = new();
        static bool setUp;
        static Phone current;

        readonly MainLoop loop;
        readonly List<AlertArguments> alerts = new();
        long timerBaseline;
        List<Page> shown = new();

        /// <summary>Exceptions thrown by app code on the main thread (also printed to stderr).</summary>
        public List<Exception> Errors { get; } = new();

        Phone()
        {
            loop = new MainLoop(Report);
            loop.Drained = UpdateShown;
        }

        /// <summary>Sets up Forms (once per process), starts the main thread, creates the app on it and waits until idle.</summary>
        public static Phone Start(Func<Application> createApp)
        {
            SetUp();
            var phone = current = new Phone();
            PhoneServices.Main = phone.loop;
            phone.timerBaseline = Timer.ActiveCount;
            phone.loop.Invoke(() =>
            {
                var app = createApp();
                app.DescendantAdded += (_, e) => EnableAll(e.Element);
                if (app.MainPage != null) EnableAll(app.MainPage);
                app.SendStart();
                return 0;
            });
            phone.WaitIdle();
            return phone;
        }

        static void SetUp()
        {
            lock (setUpLock)
            {
                if (setUp) return;
                setUp = true;
                // The phone's own language, for every thread that the app does not set itself.
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
                Device.PlatformServices = new PhoneServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(setUpLock, Page.AlertSignalName, (_, a) => current?.OnAlert(a));
            }
        }

        // Pages that come into view appear and those that leave it disappear; the main page fills the screen.
        void UpdateShown()
        {
            var root = Application.Current?.MainPage;
            var size = Device.Info.ScaledScreenSize;
            if (root != null && root.Bounds.Size != size) root.Layout(new Rectangle(Point.Zero, size));
            var now = Platform.Screen.Pages(root);
            var gone = shown.FirstOrDefault(p => !now.Contains(p));
            var come = now.FirstOrDefault(p => !shown.Contains(p));
            shown = now;
            gone?.SendDisappearing();
            come?.SendAppearing();
        }

        // Pages and views behave as if a platform renders them (alerts are sent, layouts measure).
        static void EnableAll(Element element)
        {
            if (element is VisualElement v && !v.IsPlatformEnabled) v.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren) EnableAll(child);
        }

        void OnAlert(AlertArguments alert)
        {
            lock (alerts) alerts.Add(alert);
        }

        void Report(Exception e)
        {
            lock (Errors) Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        /// <summary>Runs on the main thread and returns; exceptions come back to the caller.</summary>
        public T OnMain<T>(Func<T> f) => loop.Invoke(f);

        public string Screen() => OnMain(() => Read().Text);

        Screen Read()
        {
            var root = Application.Current?.MainPage;
            if (root != null) EnableAll(root);
            List<AlertArguments> open;
            lock (alerts) open = alerts.ToList();
            return new Screen(root, open, Answer);
        }

        void Answer(AlertArguments alert, bool accepted)
        {
            lock (alerts) alerts.Remove(alert);
            alert.SetResult(accepted);
        }

        public void Tap(int n) => Act(s => s.Input(n).Tap());
        public void Enter(int n, string text) => Act(s => s.Input(n).Enter(text));
        public void Tap(string text) => Act(s => s.Find(text).Tap());
        public void Enter(string text, string value) => Act(s => s.Find(text).Enter(value));

        public void Tab(int n) => Act(s =>
        {
            var tabs = s.Tabs ?? throw new ArgumentException("No tabs on this screen.");
            if (s.Alerts.Count > 0) throw new ArgumentException("An alert is open: answer it first.");
            if (n < 1 || n > tabs.Children.Count) throw new ArgumentException($"No tab {n}.");
            return () => tabs.CurrentPage = tabs.Children[n - 1];
        });

        public void Back() => Act(s =>
        {
            if (s.Alerts.Count > 0) return () => Answer(s.Alerts[^1], false);
            var app = Application.Current;
            var modal = app.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                return () => { if (!modal.SendBackButtonPressed()) app.MainPage.Navigation.PopModalAsync(); };
            return () => { if (!app.MainPage.SendBackButtonPressed()) Console.Error.WriteLine("(back: nothing to go back to)"); };
        });

        // Finds the action on the main thread (bad input throws to the caller), runs it there
        // (app exceptions are reported), then waits until the app is idle.
        void Act(Func<Screen, Action> find)
        {
            OnMain(() =>
            {
                var action = find(Read());
                try { action(); }
                catch (Exception e) { Report(e); }
                return 0;
            });
            WaitIdle();
        }

        /// <summary>Parses and runs one command line; false for quit. Throws ArgumentException on a bad command.</summary>
        public bool Run(string command)
        {
            var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            int Number() => parts.Length > 1 && int.TryParse(parts[1], out var n) ? n : throw new ArgumentException("Expected a number.");
            switch (parts[0].ToLowerInvariant())
            {
                case "quit" or "exit": return false;
                case "back": Back(); break;
                case "tap": Tap(Number()); break;
                case "tab": Tab(Number()); break;
                case "enter": Enter(Number(), parts.Length > 2 ? parts[2] : ""); break;
                default: throw new ArgumentException($"Unknown command '{parts[0]}' (tap N, enter N TEXT, tab N, back, quit).");
            }
            return true;
        }

        public static void RunConsole(Func<Application> createApp)
        {
            using var phone = Start(createApp);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine();
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                try
                {
                    if (!phone.Run(line)) break;
                }
                catch (Exception e) when (e is ArgumentException or FormatException or InvalidOperationException)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Console.Write(phone.Screen());
            }
        }

        /// <summary>Waits until the main queue is empty, no timer is pending and no other thread runs work
        /// started from the main thread, steadily for 50 ms (at most 30 s).</summary>
        public void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            for (int stable = 0; stable < 5; stable = IsIdle() ? stable + 1 : 0)
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(30))
                {
                    Console.Error.WriteLine("(the app did not become idle within 30 s)");
                    return;
                }
                Thread.Sleep(10);
            }
        }

        bool IsIdle() => loop.IsIdle && Timer.ActiveCount <= timerBaseline && ThreadPool.PendingWorkItemCount == 0;

        /// <summary>Lets the app's pending work finish (so none of it runs into the next app), then stops.</summary>
        public void Dispose()
        {
            WaitIdle();
            loop.Stop();
            if (current == this) current = null;
        }
    }
}
