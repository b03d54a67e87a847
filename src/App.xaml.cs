/*
 * Sets up the app at launch by building the UI, opening a SQLite connection from the platform
 * service, registering dependencies and starting navigation. When the app starts, it ensures the
 * schema exists and schedules an hourly pull of all tables. A stopwatch is restarted on each sync
 * tick, sleep and resume.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Syncfusion.Licensing;
using System.Collections.Generic;
using LorroTix.Bootstrap;
using LorroTix.Enumerations;

namespace LorroTix
{
    public partial class App : Xamarin.Forms.Application
    {
        private SQLite.SQLiteConnection _db;
        private readonly System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            InitializeComponent();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
            // Must run before navigation and OnStart, because both resolve services from the
            // container.
            InitializeApp();
            // The task is not awaited, so the constructor returns before navigation setup
            // finishes.
            InitializeNavigation().ConfigureAwait(true);
        }  // public App

        private void InitializeApp()
        {
            AppContainer.RegisterDependencies();
        }  // private void InitializeApp

        private async Task InitializeNavigation()
        {
            await AppContainer.Resolve<INavigationService>().InitializeAsync().ConfigureAwait(true);
        }  // private async Task InitializeNavigation

        protected override void OnStart()
        {
            var helper = AppContainer.Resolve<ISQLLiteHelper>();
            // The schema is written before any timer-driven sync can use the connection.
            helper.InsertorReplaceSchema(_db);
            if(!stopWatch.IsRunning)
            {
                stopWatch.Start();
            }
            // Returning true keeps the timer repeating, so the first pull comes an hour after
            // start.
            Device.StartTimer(TimeSpan.FromMinutes(60), () =>
            {
                // The pull runs on the thread pool and is not awaited, so the timer callback
                // returns at once.
                Task.Run(async () => { await helper.Synchronization(new List<string>() { Tables.All }, Sync.Pull, null); });
                stopWatch.Restart();
                return true;
            });
        }  // protected override void OnStart

        protected override void OnSleep()
        {
            stopWatch.Restart();
        }  // protected override void OnSleep

        protected override void OnResume()
        {
            stopWatch.Restart();
        }  // protected override void OnResume
    }  // public partial class App
}  // namespace LorroTix
