// Stands in for the Android head around the app: its main thread, its dialogs and the device it runs on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using Plugin.NFC;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public static class Phone
    {
        internal static MainLoop Loop;
        static readonly List<Alert> alerts = new List<Alert>();
        static readonly object subscriber = new object();

        /// <summary>Starts the main thread and does what Forms.Init does on the phone; the app's files go under dataDir.</summary>
        public static void Init(string dataDir)
        {
            FileSystem.Root = System.IO.Directory.CreateDirectory(dataDir).FullName;
            if (Loop != null) return;
            Loop = new MainLoop();
            Invoke(() =>
            {
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                    Show(new Alert(a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                    Show(new Alert(a.Title, null, new[] { a.Destruction }.Concat(a.Buttons ?? new string[0]).Concat(new[] { a.Cancel }), a.SetResult)));
            });
        }

        static void Show(Alert alert) { lock (alerts) alerts.Add(alert); }

        /// <summary>Drops every timer started so far, as when the app's process ends.</summary>
        public static void EndTimers() => Invoke(Loop.EndTimers);

        static Page shownMain, shownTop;

        // Like the Android head after each turn of its loop: the main page and the top page of its
        // navigation are drawn (platform-enabled), and pages that came or went hear Appearing/Disappearing.
        internal static void ShowPages()
        {
            var main = Application.Current?.MainPage;
            var top = (main as NavigationPage)?.CurrentPage ?? main;
            if (main == shownMain && top == shownTop) return;
            if (main != shownMain) shownMain?.SendDisappearing(); else shownTop?.SendDisappearing();
            shownMain = main;
            shownTop = top;
            if (main == null) return;
            main.IsPlatformEnabled = top.IsPlatformEnabled = true;
            main.SendAppearing();
            top.SendAppearing();
        }

        internal static void Close(Alert alert) { lock (alerts) alerts.Remove(alert); }

        /// <summary>The open dialogs, oldest first.</summary>
        public static IReadOnlyList<Alert> PendingAlerts { get { lock (alerts) return alerts.ToArray(); } }

        /// <summary>What the app handed to other apps (browser, maps, mail, ...), oldest first.</summary>
        public static IReadOnlyList<string> Opened { get { lock (Launcher.Opened) return Launcher.Opened.ToArray(); } }

        public static bool IsMainThread => Thread.CurrentThread == Loop.Thread;

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (IsMainThread) { action(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Loop.Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>Lets the main thread work for a while (real clock), then waits until what it queued by then is done.</summary>
        public static void Run(TimeSpan time)
        {
            Thread.Sleep(time);
            Invoke(() => { });
        }

        /// <summary>Checks the condition on the main thread until it holds (true) or the timeout passes (false).</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!Invoke(condition))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>Turns the network on (Internet) or off (None); the app hears it on the main thread.</summary>
        public static void SetOnline(bool online)
        {
            // Offline, no request leaves the phone: each one goes to a proxy that refuses it.
            HttpClient.DefaultProxy = online ? SystemProxy : new NoNetwork();
            Invoke(() => Connectivity.Set(online ? NetworkAccess.Internet : NetworkAccess.None));
        }

        static readonly IWebProxy SystemProxy = HttpClient.DefaultProxy;

        class NoNetwork : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => new Uri("http://127.0.0.1:9");
            public bool IsBypassed(Uri host) => false;
        }

        /// <summary>Gives the phone a GPS fix.</summary>
        public static void SetGps(double latitude, double longitude) => Invoke(() => Geolocation.SetFix(new Location(latitude, longitude)));

        /// <summary>Holds a card with this identifier (hex, as the chip sends it) to the phone.</summary>
        public static void DeliverNfc(string hex) => Invoke(() => CrossNFC.Device.Hold(hex));
    }

    /// <summary>An alert or action sheet waiting for the user.</summary>
    public sealed class Alert
    {
        readonly Action<string> answer;

        internal Alert(string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToArray();
            this.answer = answer;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>Taps a button; the code awaiting the dialog goes on on the main thread.</summary>
        public void Answer(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException($"No button '{button}' on '{Title}'");
            Phone.Invoke(() => { Phone.Close(this); answer(button); });
        }
    }

    /// <summary>The main thread: runs queued work and due timers in turn; awaits on it come back to it.</summary>
    sealed class MainLoop : SynchronizationContext
    {
        class Timer { public DateTime Due; public TimeSpan Every; public Func<bool> Tick; }

        readonly Queue<Action> work = new Queue<Action>();
        readonly List<Timer> timers = new List<Timer>();
        public readonly Thread Thread;

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Phone.Invoke(() => d(state));

        public void Post(Action action)
        {
            lock (work) { work.Enqueue(action); Monitor.Pulse(work); }
        }

        public void StartTimer(TimeSpan every, Func<bool> tick)
        {
            lock (work) { timers.Add(new Timer { Due = DateTime.UtcNow + every, Every = every, Tick = tick }); Monitor.Pulse(work); }
        }

        public void EndTimers()
        {
            lock (work) timers.Clear();
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next;
                lock (work)
                {
                    while (true)
                    {
                        if (work.Count > 0) { next = work.Dequeue(); break; }
                        var timer = timers.OrderBy(t => t.Due).FirstOrDefault();
                        var wait = timer == null ? Timeout.Infinite : (int)Math.Ceiling((timer.Due - DateTime.UtcNow).TotalMilliseconds);
                        if (timer != null && wait <= 0)
                        {
                            timers.Remove(timer);
                            next = () => { if (timer.Tick()) StartTimer(timer.Every, timer.Tick); };
                            break;
                        }
                        Monitor.Wait(work, wait);
                    }
                }
                // On the phone an uncaught exception ends the app; here it is reported and the loop goes on.
                try { next(); Phone.ShowPages(); }
                catch (Exception e) { Console.Error.WriteLine("Unhandled on main thread: " + e); }
            }
        }
    }
}
