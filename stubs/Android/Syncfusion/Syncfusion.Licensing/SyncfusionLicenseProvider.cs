// Stand-in of Syncfusion.Licensing: SyncfusionLicenseProvider. It keeps the registered key; every key
// (or none) counts as valid, and nothing in the app reads the result.
namespace Syncfusion.Licensing
{
    public static partial class SyncfusionLicenseProvider
    {
        static string licenseKey;

        public static void RegisterLicense(string licenseKey)
        {
            SyncfusionLicenseProvider.licenseKey = licenseKey;
        }

        /// <summary>The key last registered, or null.</summary>
        internal static string LicenseKey => licenseKey;
    }
}
