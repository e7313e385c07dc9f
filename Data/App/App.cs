#nullable enable

using Android.Content.PM;
using Android.Graphics;
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
    /// <summary>
    /// An app entry as it is stored; the JSON names are the persisted keys.
    /// </summary>
    public class App : IAppUniqueInfo
    {
        /// <summary>
        /// The bitmap is stored in JSON through BitmapJsonConverter.
        /// </summary>
        private Bitmap? shortcutBitmap;

        [JsonProperty("sortRank")]
        public int SortRank { get; set; }

        [JsonProperty("packageName")]
        public string? PackageName { get; set; }

        [JsonProperty("label")]
        public string? Label { get; set; }

        [JsonProperty("type")]
        public AppType AppType { get; set; }

        [JsonProperty("IsSecure")]
        public bool IsSecure { get; set; }

        /// <summary>
        /// An icon for a component. 
        /// When .rsrcName and iconPackPackageName are available, prefer to use that.
        /// In most cases, IconBitmap serves as a fallback if possible.
        /// However, if a component is a web shortcut, IconBitmap should be used opposed to IconResource.
        /// </summary>
        [JsonProperty("bitmap")]
        [JsonConverter(typeof(BitmapJsonConverter))]
        public Bitmap? ShortcutBitmap
        {
            get => shortcutBitmap;
            set => shortcutBitmap = value;
        }

        [JsonProperty("iconResource")]
        public int IconResource { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Runtime-only fields are not saved, so they must be filled in again after loading.
        /// </summary>
        [JsonIgnore]
        public LauncherActivityInfo? LauncherActivityInfo { get; set; }

        [JsonIgnore]
        public bool HasDynamicIcon { get; set; }
    }

    /// <summary>
    /// Package and label mapping. For custom pack label and icon overide.
    /// </summary>
    public class AppCustomMetadata
    {
        [JsonProperty("packageName")]
        public string? PackageName { get; set; }

        [JsonProperty("label")]
        public string? Label { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("iconPackPackageName")]
        public string? IconPackPackageName { get; set; }

        [JsonIgnore]
        public LauncherActivityInfo? LauncherActivityInfo { get; set; }

        [JsonProperty("iconBitmap")]
        [JsonConverter(typeof(BitmapJsonConverter))]
        public Bitmap? IconBitmap { get; set; }
    }
}
