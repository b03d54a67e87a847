// Stand-in for the phone's Xamarin.Forms platform: no renderer and no screen. It gives Xamarin.Forms
// what a platform head gives it (IPlatformServices with a main-thread queue, timers, named sizes and
// the runtime platform; ISystemResourcesProvider) so that the app, its pages, bindings and navigation
// run on this machine. The thread that calls Run... is the main thread. Page alerts and action sheets
// (DisplayAlert / DisplayActionSheet), which a phone's platform shows, are written to the console and kept
// in Messages; they take the answer queued in AlertAnswers / ActionSheetAnswers, else "yes" / the first choice.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Platform
{
    public class PlatformServices : IPlatformServices
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread mainThread;
        static bool initialized;
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Sets up Xamarin.Forms on the calling thread, which becomes the main thread; a later call
        /// moves the main thread to its caller and starts afresh.
        /// </summary>
        public static void Init(string runtimePlatform = Device.Android)
        {
            mainThread = Thread.CurrentThread;
            // A later start is a new app: what the earlier one left queued, and its continuations
            // still to come, are dropped.
            context?.Close();
            context = new MainThreadContext();
            while (queue.TryTake(out _))
            {
            }
            SynchronizationContext.SetSynchronizationContext(context);
            lock (messages)
            {
                messages.Clear();
            }
            AlertAnswers.Clear();
            ActionSheetAnswers.Clear();
            // The new app's dialogs are answered here (subscribed afresh: a start may have cleared MessagingCenter).
            MessagingCenter.Unsubscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName, (page, alert) => Alert(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName, (page, sheet) => ActionSheet(sheet));
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.PlatformServices = new PlatformServices(runtimePlatform);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
        }

        /// <summary>
        /// Runs the main-thread queue until done() is true or the timeout (Timeout.InfiniteTimeSpan:
        /// none) passes; returns done(). done() is asked after every action the queue runs.
        /// </summary>
        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            while (!done())
            {
                if (DateTime.UtcNow >= end)
                {
                    return false;
                }
                if (queue.TryTake(out var action, 50))
                {
                    action();
                }
            }
            return true;
        }

        /// <summary>
        /// What a phone head does when it loads the app: its platform shows the app's main page, which
        /// from then on sends its alerts and action sheets (a page without a platform keeps them pending).
        /// </summary>
        public static void LoadApplication(Application app)
        {
            if (app.MainPage != null)
            {
                app.MainPage.IsPlatformEnabled = true;
            }
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != null)
                {
                    app.MainPage.IsPlatformEnabled = true;
                }
            };
        }

        static readonly object dialogs = new object();
        static readonly List<string> messages = new List<string>();

        /// <summary>Answers for the next DisplayAlert calls with two buttons (true: accept), taken in order.</summary>
        public static Queue<bool> AlertAnswers { get; } = new Queue<bool>();

        /// <summary>Answers (button texts) for the next DisplayActionSheet calls, taken in order.</summary>
        public static Queue<string> ActionSheetAnswers { get; } = new Queue<string>();

        /// <summary>Every alert and action sheet shown so far, as written to the console.</summary>
        public static IReadOnlyList<string> Messages
        {
            get { lock (messages) return messages.ToArray(); }
        }

        static void Write(string kind, string title, string message)
        {
            var line = string.IsNullOrEmpty(title) ? kind + ": " + message : kind + ": " + title + ": " + message;
            lock (messages)
            {
                messages.Add(line);
            }
            Console.WriteLine(line);
        }

        static void Alert(AlertArguments alert)
        {
            Write("Alert", alert.Title, alert.Message);
            var answer = alert.Accept == null || AlertAnswers.Count == 0 || AlertAnswers.Dequeue();
            Console.WriteLine("  -> " + (answer ? alert.Accept ?? alert.Cancel : alert.Cancel));
            alert.SetResult(answer);
        }

        static void ActionSheet(ActionSheetArguments sheet)
        {
            var buttons = new List<string>(sheet.Buttons ?? new string[0]);
            Write("ActionSheet", sheet.Title, string.Join(" | ", buttons));
            var answer = ActionSheetAnswers.Count > 0 ? ActionSheetAnswers.Dequeue() : buttons.Count > 0 ? buttons[0] : sheet.Cancel;
            Console.WriteLine("  -> " + answer);
            sheet.SetResult(answer);
        }

        /// <summary>True once the app has asked to quit.</summary>
        public static bool HasQuit { get; private set; }

        public PlatformServices(string runtimePlatform) => RuntimePlatform = runtimePlatform;

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform { get; }

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Body: return 14;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the stand-in platform");

        /// <summary>The last address Device.OpenUri was asked to open.</summary>
        public static Uri LastOpened { get; private set; }

        public void OpenUriAction(Uri uri)
        {
            LastOpened = uri;
            Console.WriteLine("open " + uri);
        }

        public void QuitApplication() => HasQuit = true;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        static MainThreadContext context;

        class MainThreadContext : SynchronizationContext
        {
            volatile bool closed;

            public void Close() => closed = true;

            public override void Post(SendOrPostCallback d, object state)
            {
                if (!closed)
                {
                    queue.Add(() => d(state));
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => queue.Add(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        /// <summary>Keeps Application.Properties for the life of the process.</summary>
        public class PropertiesStore : IDeserializer
        {
            static IDictionary<string, object> saved = new Dictionary<string, object>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                saved = new Dictionary<string, object>(properties);
                return Task.CompletedTask;
            }
        }

        public class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
