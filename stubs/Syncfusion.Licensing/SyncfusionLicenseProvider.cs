// Stand-in for Syncfusion.Licensing: SyncfusionLicenseProvider.RegisterLicense, which App.xaml.cs
// calls with its key before the controls are used. The stand-in holds no key and accepts none:
// whatever is given, the controls stay unlicensed and a warning says so.
using System.Diagnostics;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            // No key is valid here, so the registration never succeeds.
            Trace.TraceWarning("Syncfusion licence: the key \"{0}\" is not a valid licence; the controls run unlicensed.", licenseKey);
        }
    }
}
