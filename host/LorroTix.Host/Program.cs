// The program's start: LorroTix.Host <server address> [data folder]. It starts the app against the
// server and prints each page the app shows, with its title, until the app quits.
using System;
using System.IO;
using LorroTix.Platform;
using Xamarin.Forms;

namespace LorroTix.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: LorroTix.Host <server address> [data folder]");
                return;
            }
            var dataFolder = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "lorrotix-data");
            Directory.CreateDirectory(dataFolder);
            var app = AppStart.Start(args[0], dataFolder);
            Page shown = null;
            PlatformServices.RunUntil(() =>
            {
                var page = AppStart.VisiblePage(app.MainPage);
                if (page != shown && page != null)
                {
                    shown = page;
                    Console.WriteLine("page: " + page.GetType().Name + " \"" + page.Title + "\"");
                }
                return PlatformServices.HasQuit;
            }, System.Threading.Timeout.InfiniteTimeSpan);
        }
    }
}
