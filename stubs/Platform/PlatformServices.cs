// Stand-in for the phone's Xamarin.Forms platform: no renderer and no screen. It gives Xamarin.Forms
// what a platform head gives it (IPlatformServices with a main-thread queue, timers, named sizes and
// the runtime platform; ISystemResourcesProvider) so that the app, its pages, bindings and navigation
// run on this machine. The thread that calls Run... is the main thread.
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
        /// moves the main thread to its caller.
        /// </summary>
        public static void Init(string runtimePlatform = Device.Android)
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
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

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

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
