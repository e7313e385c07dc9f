// Stand-in of Mono.Android: Android.Content.PM.PackageItemInfo, ComponentInfo, ApplicationInfo, ActivityInfo,
// PackageInfo and ResolveInfo, filled from the device folder's apps.json.
using System.Collections.Generic;

namespace Android.Content.PM
{
    public partial class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }

        public string PackageName { get; set; }

        public int Icon { get; set; }

        public string NonLocalizedLabel { get; set; }

        public string LoadLabel(PackageManager pm) => NonLocalizedLabel ?? Name ?? PackageName;

        /// <summary>
        /// With DevicePackageManager this asks for the package's application icon, so an item of a
        /// package the device does not know throws NameNotFoundException, where Android's LoadIcon
        /// falls back to a default icon.
        /// </summary>
        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => pm.GetApplicationIcon(PackageName);
    }

    public partial class ComponentInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }

        public bool Enabled { get; set; } = true;

        public string ProcessName { get; set; }
    }

    public partial class ApplicationInfo : PackageItemInfo, Android.OS.IParcelable
    {
        public ApplicationInfoFlags Flags { get; set; }

        public string DataDir { get; set; }

        public string SourceDir { get; set; }

        public bool Enabled { get; set; } = true;

        public string ProcessName { get; set; }
    }

    public partial class ActivityInfo : ComponentInfo, Android.OS.IParcelable
    {
    }

    public partial class PackageInfo : Java.Lang.Object, Android.OS.IParcelable
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }

        public long LongVersionCode { get; set; }

        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public partial class ResolveInfo : Java.Lang.Object, Android.OS.IParcelable
    {
        public ActivityInfo ActivityInfo { get; set; }

        public bool IsDefault { get; set; }

        public string LoadLabel(PackageManager pm) => ActivityInfo?.LoadLabel(pm);

        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => ActivityInfo?.LoadIcon(pm);
    }
}
