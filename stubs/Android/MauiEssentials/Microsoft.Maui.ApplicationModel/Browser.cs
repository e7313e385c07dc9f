// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.ApplicationModel.Browser and its launch
// options. Opening a page starts the VIEW intent of another app, which is recorded.
using System;
using System.Threading.Tasks;
using Android.Stub;

namespace Microsoft.Maui.ApplicationModel
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    [Flags]
    public enum BrowserLaunchFlags
    {
        None = 0,
        LaunchAdjacent = 1,
        PresentAsPageSheet = 2,
        PresentAsFormSheet = 4,
    }

    public partial class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; } = BrowserLaunchMode.SystemPreferred;

        public BrowserLaunchFlags Flags { get; set; } = BrowserLaunchFlags.None;
    }

    public static partial class Browser
    {
        /// <summary>Opens the page in the browser app: records the VIEW intent. True when it was sent.</summary>
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            var parsed = new Uri(uri, UriKind.Absolute);
            Device.Send("intent", "android.intent.action.VIEW " + parsed.OriginalString);
            return Task.FromResult(true);
        }
    }
}
