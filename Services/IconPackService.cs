/*
 * Loads one icon pack's appfilter XML into lookup tables and builds app icon bitmaps from it. An
 * app gets either the pack drawable mapped to its component, or its own icon drawn over the pack's
 * back layer, cut by the mask layer and covered by the upon layer, at the pack's scale factor. The
 * loaded pack lives in shared fields, and each TryInitializeIconPack call replaces that state. So
 * code that reads another pack must reload the pack in use afterwards. The constructor regenerates
 * per-app icons stored in metadata from their own packs, then loads the pack in use. The class
 * also runs the per-app icon change dialog, applies images returned by the image picker, and asks
 * for a restart when the pack in use is uninstalled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Microsoft.Maui.ApplicationModel;
using XmlReader = System.Xml.XmlReader;
using XmlNodeType = System.Xml.XmlNodeType;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class IconPackService : IDisposable
    {
        /// <summary>
        /// Name of the item attribute that holds the app's component string; RES_DRAWABLE below is
        /// both the item attribute naming the drawable and the resource type passed to
        /// GetIdentifier.
        /// </summary>
        private const string COMPONENT = "component";
        public const string RES_DRAWABLE = "drawable";
        private const string RES_XML = "xml";
        private const string APPFILTER = "appfilter";

        private const string ATTR_ITEM = "item";
        /// <summary>
        /// Only attributes with these names are read from iconback, iconmask and iconupon elements;
        /// other attributes on those elements are ignored.
        /// </summary>
        private static readonly string[] ATTR_IMGS = new[] { "img1", "img2", "img3", "img4", "img5" };
        private const string ATTR_SCALE = "scale";
        private const string ATTR_FACTOR = "factor";
        private const string ATTR_ICON_BACK = "iconback";
        private const string ATTR_ICON_MASK = "iconmask";
        private const string ATTR_ICON_UPON = "iconupon";

        /// <summary>
        /// Stored as the icon pack name when the user picks an image by hand;
        /// IconChangeDialogResultCallback always treats this value as a change, so repeated manual
        /// picks are each saved.
        /// </summary>
        public const string UnknownIconPackForManualIcons = "Unknown.D4582FC2-293E-47E7-820D-F7852EE6D1C0";

        /// <summary>
        /// Edge length in pixels of every composed icon, read once from the device constants.
        /// </summary>
        private readonly int appIconSize;

        /// <summary>
        /// The support flags are true when at least one layer image was parsed, and the multiple
        /// flags when more than one was; GetThemedBitmap uses them to skip a layer or pick one at
        /// random.
        /// </summary>
        private bool supportIconBack;
        private bool supportIconMask;
        private bool supportIconUpon;
        private bool multipleIconBack;
        private bool multipleIconMask;
        private bool multipleIconUpon;

        /// <summary>
        /// One static matrix reused by GetResizeTranslateMatrix, which resets and returns this same
        /// instance, so each result must be used before the next call, as the drawing code does.
        /// </summary>
        private static readonly Matrix matrix = new Matrix();

        /// <summary>
        /// Resources of the last pack passed to PrepareIconPackOrThrow; ClearPrivateObjects leaves
        /// this field unchanged.
        /// </summary>
        private Resources iconPackResources;

        /// <summary>
        /// Created in SetPaints after a successful parse; GetThemedBitmap switches its transfer
        /// mode for the mask step and resets it afterwards.
        /// </summary>
        private Paint paint;

        /// <summary>
        /// Keys are package name plus class name joined by CreateKeyForDictionary; values are
        /// drawable resource names in the pack.
        /// </summary>
        private readonly Dictionary<string, string> appToDrawableDictionary = new Dictionary<string, string>();
        private readonly List<string> appFilterIconsBack = new List<string>(5);
        private readonly List<string> appFilterIconsMask = new List<string>(5);
        private readonly List<string> appFilterIconsUpon = new List<string>(5);
        /// <summary>
        /// Share of the icon size that the app's own icon fills when themed; 1 fills the whole
        /// icon.
        /// </summary>
        private float appFilterScaleFactor = 1f; // default size

        /// <summary>
        /// Picks among several back, mask or upon images when a pack declares more than one.
        /// </summary>
        private readonly Random random = new Random();

        #region Props

        protected MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        /// <summary>
        /// Pack chosen in launcher settings; empty string when no pack is chosen.
        /// </summary>
        public string IconPackPackageNameInUse { get; private set; }

        /// <summary>
        /// True when the pack in use loaded successfully; refreshed by the constructor and after
        /// each preview in FetchBitmapFromIconPack.
        /// </summary>
        public bool IsOperational { get; private set; }

        /// <summary>
        /// Set before the image picker is launched, read when its result arrives, then cleared.
        /// </summary>
        public IAppUniqueInfo CurrentAppUniqueInfoForIconChange { get; set; }

        #endregion Props

        #region Implemention and Events

        /// <summary>
        /// Raised after a per-app icon change is stored, so views can redraw.
        /// </summary>
        public event EventHandler AppIconPackChanged;

        protected bool disposedValue;

        #endregion Implemention and Events

        #region Constructor

        /// <summary>
        /// The order matters: stored per-app icons are regenerated first, because each group loads
        /// its own pack into the shared fields, and the pack in use is loaded last.
        /// </summary>
        public IconPackService()
        {
            appIconSize = MainActivity.DeviceConstants.AppDefaultSize;
            RegisterOrUnRegisterEvents(true);

            var launcherSettings = MainActivity.LauncherSettings;
            // The null-coalescing assignment also writes the empty string back into the settings
            // object, so later comparisons never see null.
            IconPackPackageNameInUse = launcherSettings.IconAppPackage ??= string.Empty;

            var anyBitmapUpdated = false;
            var pivotedData = MainActivity.AppService.GetAppsCustomMetadata().RegroupAppsCustomMetadataPivotOnIconPackPackage(true);
            foreach (var keyValuePair in pivotedData)
            {
                var currentIconPackPackageName = keyValuePair.Key;
                // Loads this group's pack into the shared fields, so the GetIconBitmap calls below
                // read that pack's tables; groups whose pack fails to load are left untouched.
                var initializationSuccessful = TryInitializeIconPack(currentIconPackPackageName);
                if (initializationSuccessful)
                {
                    keyValuePair.Value.ForEach((t) =>
                    {
                        var appUniqueInfo = new AppUniqueInfo(t.PackageName, t.Name, null);
                        // Entries pointing at the pack in use are removed, because FetchIconBitmap
                        // renders a missing entry from the active pack anyway.
                        if (t.IconPackPackageName == IconPackPackageNameInUse)
                        {
                            MainActivity.AppService.RemoveIconFromCustomMetadata(appUniqueInfo);
                        }
                        else
                        {
                            // Regenerates the stored bitmap from the pack recorded for that app
                            // and writes it into the metadata entry.
                            var newBitmap = GetIconBitmap(appUniqueInfo, t.LauncherActivityInfo, t.IconPackPackageName);
                            t.IconBitmap = newBitmap;
                            anyBitmapUpdated = true;
                        }
                    });
                }
            }

            // Storage is written once after the loop, and only when at least one bitmap changed.
            if (anyBitmapUpdated)
            {
                MainActivity.AppService.SaveAppsCustomMetadataToStorage();
            }

            // Needed last because the loop leaves the shared fields on whichever pack it loaded
            // most recently.
            IsOperational = TryInitializeIconPack(this.IconPackPackageNameInUse);
        }

        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Subscribed to the background-thread uninstall event, so the dialog is posted to the UI
        /// thread; any exception is swallowed.
        /// </summary>
        private void AppService_AppUninstalled(object sender, AppPackageEventArgs e)
        {
            try
            {
                // Only the uninstall of the pack currently in use, while it is loaded, triggers
                // the restart prompt.
                if (MainActivity.IconPackService.IsOperational && IconPackPackageNameInUse == e.PackageName)
                {
                    ((Activity)MainActivity).RunOnUiThread(() =>
                    {
                        BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivity, Resource.String.personalize_restartLauncherOnUninstallMessage);
                    });
                }
            }
            catch
            {
                // ignored
            }
        }

        #endregion Event Handlers

        #region Public Functions

        /// <summary>
        /// Renders an icon from any pack, for example to preview it. Returns null when that pack
        /// fails to load, and restores the pack in use afterwards.
        /// </summary>
        public Bitmap FetchBitmapFromIconPack(string iconPackPackageName, IAppUniqueInfo appUniqueInfo, LauncherActivityInfo activityInfo)
        {
            // Short-circuits so that asking for the pack in use does not reload it.
            var packageInitializationValue = ((iconPackPackageName == IconPackPackageNameInUse) || TryInitializeIconPack(iconPackPackageName));
            Bitmap iconBitmap = null;
            if (packageInitializationValue)
            {
                iconBitmap = GetIconBitmap(appUniqueInfo, activityInfo, iconPackPackageName);
            }

            if (iconPackPackageName != IconPackPackageNameInUse)
            {
                //retrigger the initialization, to eliminate preview icons and go back to original state
                IsOperational = TryInitializeIconPack(IconPackPackageNameInUse);
            }

            return iconBitmap;
        }

        /// <summary>
        /// Resolution order: the bitmap cached in custom metadata, then the active pack, otherwise
        /// null. Null is also returned when there is no activity info or no pack in use.
        /// </summary>
        public Drawable FetchIconBitmap(IAppUniqueInfo appUniqueInfo, LauncherActivityInfo activityInfo)
        {
            var cachedBitmap = MainActivity.AppService.GetAppsCustomMetadata().GetDrawable(appUniqueInfo);
            if (cachedBitmap != null)
            {
                return BaseUtilities.ConvertBitmapToDrawable(MainActivity, cachedBitmap);
            }

            // not available in custom metadata
            if (activityInfo == null)
            {
                return null;
            }

            var iconPackPackageNameToUse = this.IconPackPackageNameInUse;
            if (!string.IsNullOrEmpty(iconPackPackageNameToUse))
            {
                var bitmap = GetIconBitmap(appUniqueInfo, activityInfo, iconPackPackageNameToUse);
                return BaseUtilities.ConvertBitmapToDrawable(MainActivity, bitmap);
            }

            return null;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Uses the pack's mapped drawable when there is one. Otherwise the app's badged icon is
        /// themed with the pack's layers, and the plain icon is returned when theming gives null.
        /// activityInfo must be non-null whenever no drawable is mapped.
        /// </summary>
        private Bitmap GetIconBitmap(IAppUniqueInfo appUniqueInfo, LauncherActivityInfo activityInfo, string iconPackPackageName)
        {
            if (appUniqueInfo == null)
            {
                return null;
            }

            var bitmapFromIconPack = this.GetBitmapFromIconPackIcons(appUniqueInfo, iconPackPackageName);
            if (bitmapFromIconPack != null)
            {
                return bitmapFromIconPack;
            }

            // Density 0 asks LauncherActivityInfo for the icon at the default density.
            var icon = activityInfo.GetBadgedIcon(0);
            var appIcon = BaseUtilities.ConvertDrawableToBitmap(MainActivity, icon);
            var themedBitmap = this.GetThemedBitmap(appIcon, iconPackPackageName);
            return themedBitmap ?? appIcon;
        }

        /// <summary>
        /// Returns null for an empty pack name, an app without a mapping, or a mapped name that the
        /// pack does not contain.
        /// </summary>
        private Bitmap GetBitmapFromIconPackIcons(IAppUniqueInfo appUniqueInfo, string iconPackPackageName)
        {
            if (string.IsNullOrEmpty(iconPackPackageName))
            {
                return null;
            }

            var drawableName = this.FindMatchingDrawableStringInDictonary(appUniqueInfo);
            if (!string.IsNullOrEmpty(drawableName))
            {
                // GetIdentifier returns 0 when the resource does not exist.
                var id = iconPackResources.GetIdentifier(drawableName, RES_DRAWABLE, iconPackPackageName);

                if (id != 0)
                {
                    return BitmapFactory.DecodeResource(iconPackResources, id);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true only when a non-empty name was parsed without an exception. On an empty
        /// name or any failure, the tables are cleared so no stale mappings remain.
        /// </summary>
        private bool TryInitializeIconPack(string iconPackPackageName)
        {
            var success = false;
            try
            {
                if (!string.IsNullOrEmpty(iconPackPackageName))
                {
                    PrepareIconPackOrThrow(iconPackPackageName);
                    success = true;
                }
                else
                {
                    ClearPrivateObjects();
                }
            }
            catch (Exception e)
            {
                ClearPrivateObjects();
                // NameNotFoundException means the package is not installed; it is expected and not
                // reported.
                if (e is not PackageManager.NameNotFoundException)
                {
                    BaseUtilities.SendEmailForBenignException(MainActivity, e, $"IconPackService.InitializeIconPack, iconPackPackageName: {iconPackPackageName}");
                }
            }
            return success;
        }

        /// <summary>
        /// Resets every parsed table and flag to the state of a pack with no appfilter;
        /// iconPackResources and paint are kept.
        /// </summary>
        private void ClearPrivateObjects()
        {
            appToDrawableDictionary.Clear();
            appFilterIconsBack.Clear();
            appFilterIconsMask.Clear();
            appFilterIconsUpon.Clear();
            supportIconBack = supportIconMask = supportIconUpon = false;
            multipleIconBack = multipleIconMask = multipleIconUpon = false;
            appFilterScaleFactor = 1f;
        }

        /// <summary>
        /// Clears the tables first, then fills them from the pack's appfilter XML. A pack without
        /// that resource returns early with empty tables, and TryInitializeIconPack still counts it
        /// as success.
        /// </summary>
        private void PrepareIconPackOrThrow(string iconPackPackageName)
        {
            ClearPrivateObjects();
            // IgnoreSecurity allows a context for another app's package to be created, so its
            // resources can be read.
            var theme = ((Context)MainActivity).CreatePackageContext(iconPackPackageName, PackageContextFlags.IgnoreSecurity);
            iconPackResources = theme.Resources;
            var id = iconPackResources.GetIdentifier(APPFILTER, RES_XML, iconPackPackageName);
            if (id == 0)
            {
                return;
            }

            using (var xpp = iconPackResources.GetXml(id))
            {
                // Positions on the root element; the Read loop then walks every node, and only
                // element nodes are examined.
                xpp.MoveToContent();
                while (xpp.Read())
                {
                    if (xpp.NodeType == XmlNodeType.Element)
                    {
                        switch (xpp.Name)
                        {
                            case ATTR_ITEM:
                                string key = null;
                                string drawable = null;
                                for (var i = 0; i < xpp.AttributeCount; i++)
                                {
                                    xpp.MoveToAttribute(i);
                                    if (xpp.Name == COMPONENT)
                                    {
                                        key = xpp.Value;
                                    }
                                    else if (xpp.Name == RES_DRAWABLE)
                                    {
                                        drawable = xpp.Value;
                                    }
                                }

                                // Items missing either the component or the drawable attribute are
                                // skipped.
                                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(drawable))
                                {
                                    var componentName = GetComponentNameFromXmlAttribute(key);
                                    if (componentName != null)
                                    {
                                        var keyString = CreateKeyForDictionary(componentName.PackageName, componentName.ClassName);
                                        // TryAdd keeps the first mapping when a pack lists the
                                        // same component twice.
                                        appToDrawableDictionary.TryAdd(keyString, drawable);
                                    }
                                }
                                break;

                            case ATTR_ICON_BACK:
                                for (var i = 0; i < xpp.AttributeCount; i++)
                                {
                                    xpp.MoveToAttribute(i);
                                    // Accepts only the attribute names img1 to img5.
                                    if (ATTR_IMGS.Any(t => xpp.Name == t))
                                    {
                                        var imageBack = xpp.Value;
                                        if (!string.IsNullOrEmpty(imageBack))
                                        {
                                            appFilterIconsBack.Add(imageBack);
                                        }
                                    }
                                }
                                break;

                            case ATTR_ICON_MASK:
                                for (var i = 0; i < xpp.AttributeCount; i++)
                                {
                                    xpp.MoveToAttribute(i);
                                    if (ATTR_IMGS.Any(t => xpp.Name == t))
                                    {
                                        var imageMask = xpp.Value;
                                        if (!string.IsNullOrEmpty(imageMask))
                                        {
                                            appFilterIconsMask.Add(imageMask);
                                        }
                                    }
                                }
                                break;

                            case ATTR_ICON_UPON:
                                for (var i = 0; i < xpp.AttributeCount; i++)
                                {
                                    xpp.MoveToAttribute(i);
                                    if (ATTR_IMGS.Any(t => xpp.Name == t))
                                    {
                                        var imageUpon = xpp.Value;
                                        if (!string.IsNullOrEmpty(imageUpon))
                                        {
                                            appFilterIconsUpon.Add(imageUpon);
                                        }
                                    }
                                }
                                break;

                            case ATTR_SCALE:
                                for (var i = 0; i < xpp.AttributeCount; i++)
                                {
                                    xpp.MoveToAttribute(i);
#pragma warning disable CA1310 // Specify StringComparison for correctness
                                    if (xpp.Name == ATTR_FACTOR)
                                    {
                                        // A malformed factor throws; TryInitializeIconPack catches
                                        // it, clears the tables and reports failure.
                                        appFilterScaleFactor = float.Parse(xpp.Value, CultureInfo.InvariantCulture);
                                    }
#pragma warning restore CA1310 // Specify StringComparison for correctness
                                }
                                break;
                        }
                    }
                }
            }

            // The flags are derived only after the whole file is read, so several iconback
            // elements add to one list.
            supportIconBack = appFilterIconsBack.Count > 0;
            supportIconMask = appFilterIconsMask.Count > 0;
            supportIconUpon = appFilterIconsUpon.Count > 0;
            multipleIconBack = appFilterIconsBack.Count > 1;
            multipleIconMask = appFilterIconsMask.Count > 1;
            multipleIconUpon = appFilterIconsUpon.Count > 1;
            SetPaints();
        }

        /// <summary>
        /// Extracts the text between braces, then parses it. For example
        /// "ComponentInfo{com.a/com.a.Main}" becomes "com.a/com.a.Main". A string without braces is
        /// passed whole, and a string with only "{" is cut from after it to the end.
        /// </summary>
        private static ComponentName GetComponentNameFromXmlAttribute(string xmlAttribute)
        {
            var indexOf = xmlAttribute.IndexOf('{');
            var indexOf2 = xmlAttribute.IndexOf('}');

            if (indexOf2 < 0)
            {
                indexOf2 = xmlAttribute.Length;
            }

            if (indexOf2 > indexOf)
            {
                xmlAttribute = xmlAttribute.Substring(indexOf + 1, indexOf2 - indexOf - 1);
            }

            // UnflattenFromString returns null when there is no "/", and the caller then skips the
            // item.
            var componentName = ComponentName.UnflattenFromString(xmlAttribute);
            return componentName;
        }

        private void SetPaints()
        {
            paint = new Paint(PaintFlags.FilterBitmap)
            {
                AntiAlias = true,
            };
        }

        /// <summary>
        /// Normalizes the package name with ParsePackageNameForDualApps before the lookup; returns
        /// an empty string for null input or no match.
        /// </summary>
        private string FindMatchingDrawableStringInDictonary(IAppUniqueInfo appUniqueInfo)
        {
            if (appUniqueInfo != null)
            {
                var packageName = appUniqueInfo.PackageName.ParsePackageNameForDualApps(out _ , out _);
                var keyString = CreateKeyForDictionary(packageName, appUniqueInfo.Name);
                if (appToDrawableDictionary.TryGetValue(keyString, out var resourceName))
                {
                    return resourceName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Plain concatenation with no separator, for example "com.a" plus "com.a.Main" gives
        /// "com.acom.a.Main".
        /// </summary>
        public static string CreateKeyForDictionary(string packageName, string className)
        {
            return packageName + className;
        }

        #endregion Private Functions

        #region Bitmap Manipulations

        /// <summary>
        /// Maps the retriever's info to IconPackApp objects sorted by label; the retriever is
        /// disposed after the list is built.
        /// </summary>
        public IList<IconPackApp> LoadInstalledIconPacks()
        {
            var apps = new List<IconPackApp>();
            using (var retriever = new IconPackRetriever(MainActivity))
            {
                var iconPackAppsInfo = retriever.LoadIconPacksInfo();
                foreach (var item in iconPackAppsInfo)
                {
                    var app = new IconPackApp()
                    {
                        PackageName = item.PackageName,
                        Label = item.Label,
                        Icon = item.Icon
                    };
                    apps.Add(app);
                }

                return apps.OrderBy(t => t.Label).ToList();
            }
        }

        /// <summary>
        /// Draws layers bottom to top: the back image, the scaled app icon (cut by the mask when
        /// there is one), then the upon image. The layer lists always come from the currently
        /// loaded pack; iconPackPackageName is used only to resolve resource ids.
        /// </summary>
        public Bitmap GetThemedBitmap(Bitmap appIcon, string iconPackPackageName = null)
        {
            if (appIcon == null)
            {
                return null;
            }
            else if (string.IsNullOrEmpty(iconPackPackageName) && !this.IsOperational)
            {
                return appIcon;
            }

            if (string.IsNullOrEmpty(iconPackPackageName))
            {
                iconPackPackageName = this.IconPackPackageNameInUse;
            }

            Bitmap iconBack = null;
            if (supportIconBack)
            {
                // With several back images, each call picks one at random, so the same app can get
                // different backgrounds on different calls.
                var iconName = multipleIconBack ? this.RandomItem(appFilterIconsBack) : appFilterIconsBack[0];
                var id = iconPackResources.GetIdentifier(iconName, RES_DRAWABLE, iconPackPackageName);
                if (id != 0)
                {
                    iconBack = BitmapFactory.DecodeResource(iconPackResources, id);
                }
            }

            Bitmap iconUpon = null;
            if (supportIconUpon)
            {
                var iconName = multipleIconUpon ? this.RandomItem(appFilterIconsUpon) : appFilterIconsUpon[0];
                var id = iconPackResources.GetIdentifier(iconName, RES_DRAWABLE, iconPackPackageName);
                if (id != 0)
                {
                    iconUpon = BitmapFactory.DecodeResource(iconPackResources, id);
                }
            }

            Bitmap iconMask = null;
            if (supportIconMask)
            {
                var iconName = multipleIconMask ? this.RandomItem(appFilterIconsMask) : appFilterIconsMask[0];
                var id = iconPackResources.GetIdentifier(iconName, RES_DRAWABLE, iconPackPackageName);
                if (id != 0)
                {
                    iconMask = BitmapFactory.DecodeResource(iconPackResources, id);
                }
            }

            // The output is always appIconSize square, whatever the source sizes.
            var bitmapOut = Bitmap.CreateBitmap(appIconSize, appIconSize, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmapOut);

            if (iconBack != null)
            {
                canvas.DrawBitmap(iconBack, GetResizeMatrix(iconBack, appIconSize,
                        appIconSize), paint);
                // Recycled right after drawing, to free its pixel memory; the bitmap is not used
                // again.
                iconBack.Recycle();
            }

            // For example, with a size of 192 and a factor of 0.8, scale is (int)153.6 = 153 and
            // offset is 96 - 76 = 20, which centers the app icon.
            var scale = (int)(appIconSize * appFilterScaleFactor);
            var offset = (appIconSize / 2) - (scale / 2);
            if (iconMask != null)
            {
                // The mask is applied on a separate bitmap, so it cuts only the app icon and
                // leaves the back layer already drawn intact.
                var scratchBitmap = Bitmap.CreateBitmap(appIconSize, appIconSize,
                        Bitmap.Config.Argb8888);
                var scratchCanvas = new Canvas(scratchBitmap);
                scratchCanvas.DrawBitmap(appIcon, GetResizeTranslateMatrix(
                        appIcon, scale, scale, offset, offset), paint);
                // DstOut keeps destination pixels where the mask is transparent and erases them
                // where the mask is opaque.
                paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.DstOut));
                scratchCanvas.DrawBitmap(iconMask, GetResizeMatrix(iconMask, appIconSize,
                        appIconSize), paint);
                // Resets the shared paint so the later draws blend normally.
                paint.SetXfermode(null);
                iconMask.Recycle();
                canvas.DrawBitmap(scratchBitmap, 0, 0, paint);
                scratchBitmap.Recycle();
            }
            else
            {
                canvas.DrawBitmap(appIcon, GetResizeTranslateMatrix(
                        appIcon, scale, scale, offset, offset), paint);
            }

            // The upon layer is drawn last, on top of everything.
            if (iconUpon != null)
            {
                canvas.DrawBitmap(iconUpon, GetResizeMatrix(iconUpon, appIconSize, appIconSize), paint);
                iconUpon.Recycle();
            }

            return bitmapOut;
        }

        /// <summary>
        /// Random.Next(count) yields an index from 0 to count - 1; callers pass only non-empty
        /// lists.
        /// </summary>
        private T RandomItem<T>(List<T> list)
        {
            return list[random.Next(list.Count)];
        }

        private static Matrix GetResizeMatrix(Bitmap bm, int newWidth, int newHeight)
        {
            return GetResizeTranslateMatrix(bm, newWidth, newHeight, 0, 0);
        }

        /// <summary>
        /// Scales each axis on its own, so the aspect ratio is not kept, then translates in output
        /// pixels. For example, a 96x96 bitmap drawn to 153 scales by 1.59375 and then shifts by
        /// 20.
        /// </summary>
        private static Matrix GetResizeTranslateMatrix(Bitmap bm, int newWidth, int newHeight, float dx, float dy)
        {
            var width = bm.Width;
            var height = bm.Height;
            var scaleWidth = ((float)newWidth / width);
            var scaleHeight = ((float)newHeight / height);
            matrix.Reset();
            matrix.PostScale(scaleWidth, scaleHeight);
            matrix.PostTranslate(dx, dy);
            return matrix;
        }

        #endregion Bitmap Manipulations

        #region Dialogs

        /// <summary>
        /// Returns without showing the dialog when the subscription check fails; errors are
        /// reported rather than thrown.
        /// </summary>
        public void ShowIconChangeDialogForIndividualApps(IAppUniqueInfo appUniqueInfo, AppType appType, LauncherActivityInfo launcherActivityInfo)
        {
            try
            {
                if (!MainActivity.BillingService.DoesUserHaveActiveSubscription(true))
                {
                    return;
                }

                const string ft = "iconChangeDialog_fragment";
                var iconChangeDialog = new IconChangeDialog(appUniqueInfo, appType, launcherActivityInfo, IconChangeDialogResultCallback);
                iconChangeDialog.Show(((Activity)MainActivity).FragmentManager, ft);
            }
            catch (Exception e)
            {
                BaseUtilities.SendEmailForBenignException(MainActivity, e, $"Error during {nameof(ShowIconChangeDialogForIndividualApps)}");
            }
        }

        /// <summary>
        /// Stores the change only when the pack differs from the stored one, or when the image was
        /// picked by hand. It then notifies listeners, marks both services for disposal and asks
        /// the user to restart the launcher.
        /// </summary>
        protected void IconChangeDialogResultCallback(IAppUniqueInfo appUniqueInfo, string iconPackPackageName, Bitmap newBitmap)
        {
            var currentIconPackPackageName = MainActivity.AppService.GetAppsCustomMetadata().GetIconPackPackageName(appUniqueInfo);
            if (currentIconPackPackageName != iconPackPackageName || iconPackPackageName == UnknownIconPackForManualIcons)
            {
                MainActivity.AppService.UpdateIconPackOfCustomMetadata(appUniqueInfo, iconPackPackageName, newBitmap);
                // Refresh the view since icon has changed.
                AppIconPackChanged?.Invoke(this, new EventArgs());
                // Restart the launcher to clear dirty caches
                MainActivity.AppServiceNeedsDisposingBeforeRestart = true;
                MainActivity.IconPackServiceNeedsDisposingBeforeRestart = true;
                BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivity, Resource.String.personalize_restartLauncherToUpdateIconPackMessage);
            }
        }

        private void MainActivity_ActivityResultCalled(object sender, ActivityResultEventArgs e)
        {
            // Handles only a successful image-pick result that carries data, while an app is
            // waiting for an icon change.
            if (e.RequestCode == ActivityRequestCodes.PICK_IMAGE_FOR_ICON && e.ResultCode == Result.Ok && e.Data != null && CurrentAppUniqueInfoForIconChange != null)
            {
                try
                {
                    var uri = e.Data.Data;
                    using (var imageStream = ((Context)MainActivity).ContentResolver.OpenInputStream(uri))
                    {
                        var selectedImage = BitmapFactory.DecodeStream(imageStream);
                        // Scales the decoded image to app icon size before it is stored.
                        var scaledBitmap = BaseUtilities.CreateScaledBitmapForAppIcon(MainActivity, selectedImage, true);
                        IconChangeDialogResultCallback(CurrentAppUniqueInfoForIconChange, UnknownIconPackForManualIcons, scaledBitmap);
                    }
                }
                catch (Exception ex)
                {
                    BaseUtilities.ShowToast(MainActivity, Resource.String.quick_action_errorMessage, ToastLength.Long);
                    BaseUtilities.SendEmailForBenignException(MainActivity, ex, $"{nameof(IconPackService)}.{nameof(MainActivity_ActivityResultCalled)}");
                }
                finally
                {
                    // Cleared in every case, so a later result is not applied to this app.
                    CurrentAppUniqueInfoForIconChange = null;
                }
            }
        }

        #endregion Dialogs

        #region Registration and Cleanup

        public virtual void RegisterOrUnRegisterEvents(bool register)
        {
            // When the activity or its AppService is missing, nothing is subscribed or
            // unsubscribed.
            if (this.MainActivity == null || this.MainActivity.AppService == null)
            {
                return;
            }

            if (register)
            {
                this.MainActivity.ActivityResultCalled += MainActivity_ActivityResultCalled;
                this.MainActivity.AppService.AppUninstalledBackgroundThread += this.AppService_AppUninstalled;
            }
            else
            {
                this.MainActivity.ActivityResultCalled -= MainActivity_ActivityResultCalled;
                this.MainActivity.AppService.AppUninstalledBackgroundThread -= this.AppService_AppUninstalled;
            }
        }

        /// <summary>
        /// Runs only once; managed cleanup drops event subscribers and unsubscribes from the
        /// activity and AppService events.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.AppIconPackChanged = null;
                    this.RegisterOrUnRegisterEvents(false);
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Registration and Cleanup
    }
}
