// The start code shared by the program and the tests: what a phone head does before and after it
// creates the app.
using System;
using System.IO;
using LorroTix.Helper;
using LorroTix.Models;
using LorroTix.Platform;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Plugin.Settings;
using Xamarin.Forms;

namespace LorroTix.Host
{
    public static class AppStart
    {
        /// <summary>
        /// Sets up the platform stand-in and the head's services over dataFolder, points the app and
        /// its store lookups at serverAddress, creates the app and gives it its start. Call it on the
        /// thread that then runs the main-thread queue.
        /// </summary>
        public static App Start(string serverAddress, string dataFolder)
        {
            PlatformServices.Init();
            var output = Path.Combine(dataFolder, "output");
            Directory.CreateDirectory(output);
            CrossSettings.Current = new FileSettings(Path.Combine(dataFolder, "settings.json"));
            DependencyService.RegisterSingleton<ISQLConnection>(new SQLConnection(Path.Combine(dataFolder, "lorrotix.db3")));
            DependencyService.RegisterSingleton<ISave>(new FileSave(output));
            DependencyService.RegisterSingleton<IDownloader>(new FileDownloader(output));
            DependencyService.RegisterSingleton<IAppVersion>(new AppVersion());
            var settings = new SettingsService();
            settings.ServerAddressSetting = serverAddress;
            settings.AppStoreAddressSetting = settings.PlayStoreAddressSetting = serverAddress;
            var app = new App();
            PlatformServices.LoadApplication(app);
            app.SendStart();
            return app;
        }

        /// <summary>The page the user sees: the top of the modal stack, the detail of the main page, the top of a navigation stack.</summary>
        public static Page VisiblePage(Page page)
        {
            if (page == null)
            {
                return null;
            }
            if (page.Navigation.ModalStack.Count > 0)
            {
                page = page.Navigation.ModalStack[page.Navigation.ModalStack.Count - 1];
            }
            switch (page)
            {
                case FlyoutPage flyout: return VisiblePage(flyout.Detail);
                case NavigationPage navigation: return VisiblePage(navigation.CurrentPage);
                case TabbedPage tabbed: return VisiblePage(tabbed.CurrentPage);
                default: return page;
            }
        }
    }
}
