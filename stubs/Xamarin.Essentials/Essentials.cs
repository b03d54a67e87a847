// Stand-in for Xamarin.Essentials: the package is served, but DeviceDisplay.MainDisplayInfo and
// Launcher.OpenAsync throw on this platform. Only the members the app uses: Launcher writes the
// address it would open to the console and keeps the last one; Clipboard writes the text it is given
// to the console and keeps it; DeviceDisplay reports a fixed phone-sized display; Permissions is only
// imported (`using static`).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>The last address OpenAsync was asked to open.</summary>
        public static Uri LastOpened { get; private set; }

        public static Task OpenAsync(Uri uri)
        {
            LastOpened = uri;
            Console.WriteLine("Open: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        /// <summary>The text last put on the clipboard.</summary>
        public static string Text { get; private set; }

        public static Task SetTextAsync(string text)
        {
            Text = text;
            Console.WriteLine("copied: " + text);
            return Task.CompletedTask;
        }
    }

    public static class DeviceDisplay
    {
        /// <summary>A 1080 x 1920 pixel portrait phone display.</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }
    }

    public static class Permissions
    {
    }
}
