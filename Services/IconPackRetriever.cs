/*
 * Lists installed icon packs for the launcher. It queries activities that declare a specific theme
 * intent category. It keeps only packages whose own resources define the boolean config_iconpack
 * as true. For each one it returns the package name, icon and label.
 */
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class IconPackRetriever : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MainActivityBase? mainActivity;

        const string CATEGORY_APEX_THEME = "com.anddoes.launcher.THEME";
        const string ATTR_SUPPORT_ICON_PACK = "config_iconpack";
        const string RES_BOOL = "bool";
        const string RES_ARRAY = "array";
        const string ICONS = "icon_pack";

        public IconPackRetriever(MainActivityBase mainActivity) => this.mainActivity = mainActivity;

        public List<IconPackInfo> LoadIconPacksInfo()
        {
            Intent apexIntent = new Intent(Intent.ActionMain, null);
            apexIntent.AddCategory(CATEGORY_APEX_THEME);

            PackageManager packageManager = this.mainActivity!.PackageManager!;

            // Flags 0 means no extra filtering, so every activity matching the main action plus
            // category is returned.
            IList<ResolveInfo>? apexIcons = packageManager.QueryIntentActivities(apexIntent, 0);
            List<IconPackInfo> iconPacksInfo = new List<IconPackInfo>();

            foreach (var apexInfoObj in apexIcons)
            {
                // Null entries are skipped.
                if (apexInfoObj is not null)
                {
                    if (SupportsIconPack(apexInfoObj))
                    {
                        IconPackInfo pack = new IconPackInfo
                        {
                            PackageName = apexInfoObj.ActivityInfo!.PackageName,
                            Icon = apexInfoObj.ActivityInfo.LoadIcon(packageManager),
                            Label = apexInfoObj.ActivityInfo.LoadLabel(packageManager),
                        };

                        iconPacksInfo.Add(pack);
                    }
                }
            }

            return iconPacksInfo;
        }

        /// <summary>
        /// Reads the other package's resources through a package context; if that context cannot be
        /// created, the package is treated as unsupported.
        /// </summary>
        bool SupportsIconPack(ResolveInfo resolveInfo)
        {
            Resources res;
            try
            {
                res = this.mainActivity!.CreatePackageContext(resolveInfo.ActivityInfo!.PackageName!, PackageContextFlags.IgnoreSecurity)!.Resources!;
            }
            catch
            {
                return false;
            }

            // GetIdentifier returns 0 when the package has no such boolean, and that counts as
            // unsupported.
            int resId = res.GetIdentifier(ATTR_SUPPORT_ICON_PACK, RES_BOOL, resolveInfo.ActivityInfo!.PackageName);
            return resId != 0 && res.GetBoolean(resId);
        }

        /// <summary>
        /// The result row for one icon pack, filled from the activity's package name, icon and
        /// label.
        /// </summary>
        public class IconPackInfo
        {
            public string? PackageName { get; set; }
            public Android.Graphics.Drawables.Drawable? Icon { get; set; }
            public string? Label { get; set; }
        }

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the activity reference is released; the class holds no other resources.
                    this.mainActivity = null!;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
