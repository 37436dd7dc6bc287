// Stand-in for the app's Android host (src/Droid/MainActivity.cs and Xamarin.Forms' Android
// platform), which no machine here builds. It does the host's part and no more, it is not a
// renderer: what Forms.Init sets, one main thread, showing pages (IsPlatformEnabled, Appearing and
// Disappearing, layout to the screen), alerts and action sheets answered from a queue, and the
// device services. Settings: WELNEVIK_API_URL (the audit service's address on this machine).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelneVik.Library.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelneVik.FormsHost
{
    public static class Host
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread mainThread;
        static readonly object subscriber = new object();
        static readonly HashSet<object> hooked = new HashSet<object>();
        static List<Page> shown = new List<Page>();
        static bool refreshing, again;

        /// <summary>Answers for the next alerts and action sheets, each taken by the first dialog that offers it.</summary>
        public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        /// <summary>Every alert and action sheet shown: title, message and buttons.</summary>
        public static readonly List<string> Dialogs = new List<string>();

        /// <summary>Addresses handed to the device's browser.</summary>
        public static readonly List<Uri> OpenedUris = new List<Uri>();

        /// <summary>Exceptions thrown on the main thread.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static App App { get; private set; }

        /// <summary>The page on top: the top modal or the main page, through its detail and navigation.</summary>
        public static Page Shown => shown.LastOrDefault();

        /// <summary>Every page shown: the main page or top modal down to Shown, with a menu (Master) beside its detail.</summary>
        public static IReadOnlyList<Page> ShownPages => shown;

        public static Action<string> Log = Console.WriteLine;

        /// <summary>What Forms.Init and the Android head do before LoadApplication.</summary>
        public static void Init()
        {
            if (mainThread != null)
                return;
            mainThread = new Thread(MainLoop) { IsBackground = true, Name = "main" };
            mainThread.Start();

            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Tablet);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<IDeviceInfo>(new DeviceServices());
            DependencyService.RegisterSingleton<Controls.IMediaService>(new DeviceServices());
            DependencyService.RegisterSingleton<Controls.IPicturePicker>(new DeviceServices());
            Api.Url = Environment.GetEnvironmentVariable("WELNEVIK_API_URL") ?? "http://127.0.0.1:5080/auditapi/";

            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
            {
                var answer = Dialog("alert", a.Title + ": " + a.Message, a.Accept, a.Cancel);
                Post(() => a.SetResult(answer != null && answer == a.Accept));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = new[] { a.Destruction, a.Cancel }.Concat(a.Buttons ?? new string[0]).ToArray();
                var answer = Dialog("action sheet", a.Title, buttons);
                Post(() => a.SetResult(answer ?? a.Cancel));
            });
        }

        /// <summary>LoadApplication(new App()): creates the app, shows its main page and starts it.</summary>
        public static App Start()
        {
            Init();
            return Run(() =>
            {
                // A running app is closed first, as when its activity ends.
                foreach (var page in Enumerable.Reverse(shown))
                    page.SendDisappearing();
                shown = new List<Page>();
                var app = new App();
                App = app;
                app.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage" && s == App) Refresh(); };
                app.ModalPushed += (s, e) => Refresh();
                app.ModalPopped += (s, e) => Refresh();
                Refresh();
                app.SendStart();
                return app;
            });
        }

        static string Dialog(string kind, string text, params string[] buttons)
        {
            buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToArray();
            string answer = null;
            if (Answers.TryPeek(out var next) && buttons.Contains(next))
                Answers.TryDequeue(out answer);
            var line = "[" + kind + "] " + text + " {" + string.Join(" | ", buttons) + "} -> " + (answer ?? "dismissed");
            lock (Dialogs)
                Dialogs.Add(line);
            Log(line);
            return answer;
        }

        static void MainLoop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    lock (Errors)
                        Errors.Add(ex);
                    Log("[error] " + ex);
                }
            }
        }

        /// <summary>Work queued for the main thread.</summary>
        public static int Pending => queue.Count;

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the function on the main thread and waits for it.</summary>
        public static T Run<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Run(Action action) => Run(() => { action(); return true; });

        /// <summary>Waits until the condition, checked on the main thread, holds.</summary>
        public static void WaitFor(Func<bool> condition, string what = "condition", int timeoutMs = 15000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("Waited for " + what + "; shown: " + Shown?.GetType().Name + "; last dialog: " + Dialogs.LastOrDefault() + "; last error: " + Errors.LastOrDefault());
                Thread.Sleep(20);
            }
        }

        public static T WaitForPage<T>() where T : Page
        {
            WaitFor(() => Shown is T, typeof(T).Name);
            return (T)Run(() => Shown);
        }

        /// <summary>Waits for a dialog whose line holds the text, after the given count of dialogs.</summary>
        public static void WaitForDialog(string text, int after = 0)
        {
            WaitFor(() => { lock (Dialogs) return Dialogs.Skip(after).Any(d => d.Contains(text)); }, "dialog \"" + text + "\"");
        }

        /// <summary>Recomputes the pages shown, as a renderer would after any navigation.</summary>
        static void Refresh()
        {
            if (refreshing)
            {
                again = true;
                return;
            }
            refreshing = true;
            try
            {
                do
                {
                    again = false;
                    RefreshOnce();
                } while (again);
            }
            finally
            {
                refreshing = false;
            }
        }

        static void RefreshOnce()
        {
            var main = App?.MainPage;
            var chain = new List<Page>();
            Walk(main?.Navigation.ModalStack.LastOrDefault() ?? main, chain);

            var leaving = shown.Where(p => !chain.Contains(p)).Reverse().ToList();
            var coming = chain.Where(p => !shown.Contains(p)).ToList();
            var before = Shown;
            shown = chain;
            foreach (var page in leaving)
                page.SendDisappearing();
            foreach (var page in coming)
                page.IsPlatformEnabled = true;
            if (main != null && coming.Count > 0)
                main.Layout(new Rectangle(0, 0, Device.Info.ScaledScreenSize.Width, Device.Info.ScaledScreenSize.Height));
            if (Shown != before && Shown != null)
                Log("[page] " + Shown.GetType().Name + (string.IsNullOrEmpty(Shown.Title) ? "" : " \"" + Shown.Title + "\""));
            foreach (var page in coming)
            {
                page.SendAppearing();
                if (again)
                    return;
            }
        }

        static void Walk(Page page, List<Page> chain)
        {
            if (page == null)
                return;
            chain.Add(page);
            if (hooked.Add(page))
            {
                if (page is MasterDetailPage)
                    page.PropertyChanged += (s, e) => { if (e.PropertyName == "Detail" || e.PropertyName == "Master") Refresh(); };
                if (page is NavigationPage nav)
                {
                    nav.Pushed += (s, e) => Refresh();
                    nav.Popped += (s, e) => Refresh();
                    nav.PoppedToRoot += (s, e) => Refresh();
                }
            }
            if (page is MasterDetailPage md)
            {
                Walk(md.Master, chain);
                Walk(md.Detail, chain);
            }
            else if (page is IPageContainer<Page> container)
                Walk(container.CurrentPage, chain);
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
