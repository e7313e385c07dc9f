/*
 * Sets the device wallpaper from bundled drawables, the Bing daily image, local, media-store or
 * OneDrive files, or an image picked by the user, and derives the launcher theme color from the
 * result. Public setters do the decoding on a background task and then pass the bitmap to
 * SetWallPaperBitmap. That method rotates the bitmap and center-crops it to the screen before
 * handing it to WallpaperManager. On success the theme color is recomputed, from WallpaperColors,
 * a Palette swatch or the solid desktop color, then toned for dark mode and stored in settings.
 * GIF files are sent to the live wallpaper service instead. The constructor subscribes to settings
 * and activity-result events, so Dispose must run to detach them.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Palette.Graphics;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Services.LiveWallpaper;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Net;
using Java.Util;
using System;
using System.Threading;
using System.Threading.Tasks;
using IParcelable = Android.OS.IParcelable;
using Object = Java.Lang.Object;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class WinXWallpaperService : IDisposable
    {
        /// <summary>
        /// Weight passed to ThemeUtilities.ConvertColorPartWeight for each RGB channel, together
        /// with the dark-mode flag, before the theme color is stored.
        /// </summary>
        private const double COLOR_WEIGHT = 0.6;
        private const string WALLPAPER_URL_PREFIX = "https://www.bing.com";
        private const string WALLPAPER_URL_POSTFIX = "_1366x768.jpg";
        private const string WALLPAPER_URL_POSTFIX_HD = "_1920x1080.jpg";
        private const string BING_ARCHIVE_URL_FORMAT = "https://www.bing.com/HPImageArchive.aspx?format=js&idx=0&n=1&mkt={0}";

        private readonly static string TAG = "TalmeRexWinX_" + typeof(WinXWallpaperService).Name;
        private MainActivityBase mainActivity;
        private readonly WallpaperManager wallpaperManager;
        /// <summary>
        /// Bing metadata is written by GetBingWallpaperUrlAsync during the download and read back
        /// by SetWallpaperFromBingAsync once the wallpaper is set. These fields are the only
        /// channel between the two.
        /// </summary>
        private DateTime bingWallpaperChangeDateTimeUtc;
        private string bingWallPaperTitle;
        private string copyrightText;
        /// <summary>
        /// Guards Dispose so that a second call does not unsubscribe or clear anything again.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Subscribing here ties this instance to the activity's events, so the instance must be
        /// disposed to remove the handlers and drop the activity reference.
        /// </summary>
        public WinXWallpaperService(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
            this.wallpaperManager = WallpaperManager.GetInstance(this.mainActivity.ApplicationContext);
            this.mainActivity.LauncherSettings.TakeWallpaperThemeSettingChanged += LauncherSettings_TakeWallpaperThemeSettingChanged;
            this.mainActivity.ActivityResultCalled += MainActivity_ActivityResultCalled;
        }

        /// <summary>
        /// Both theme paths are called, but each checks DesktopBackgroundType. The solid-color path
        /// acts only for Color and the wallpaper path only for other types, so at most one changes
        /// the theme.
        /// </summary>
        private void LauncherSettings_TakeWallpaperThemeSettingChanged(object sender, EventArgs e)
        {
            SetThemeColorFromSolidColorBackground();
            _ = SetThemeColorAsPrimaryColorOfWallpaperAsync();
        }

        /// <summary>
        /// Failures are logged and swallowed, so callers get no signal that clearing failed.
        /// </summary>
        public void ClearWallPaper()
        {
            try
            {
                this.wallpaperManager.ClearWallpaper();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"ClearWallPaper. Exception: {ex}");
            }
        }

        /// <summary>
        /// SetWinXWallpaper returns a Task&lt;bool&gt; from the lambda, and Task.Run unwraps it, so
        /// one await yields the bool. Settings and the theme are updated only when the wallpaper
        /// was applied.
        /// </summary>
        public async Task<bool> SetWinXWallpaperAsync(int wallpaperIndex)
        {
            Task<bool> setWallpaperTask = Task.Run(() =>
            {
                TaskCompletionSource<bool> t = new TaskCompletionSource<bool>();
                bool result = this.SetWinXWallpaper(wallpaperIndex);
                t.TrySetResult(result);
                return t.Task;
            });

            bool success = await setWallpaperTask;

            if (success)
            {
                this.mainActivity.LauncherSettings.UpdateWinXWallpaperLastRefreshDateTimeInUtcSetting(DateTime.UtcNow);
                // raiseEvent is false, so listeners on the default index are not notified by this
                // save.
                this.mainActivity.LauncherSettings.SetDefaultWallpaperIndex(wallpaperIndex, raiseEvent: false);

                await SetThemeColorAsPrimaryColorOfWallpaperAsync();
            }

            return success;
        }

        /// <summary>
        /// The async lambda makes Task.Run produce Task&lt;Task&lt;bool&gt;&gt;, which is why the
        /// result is awaited twice. The Bing fields filled during the download are saved only after
        /// success.
        /// </summary>
        public async Task<bool> SetWallpaperFromBingAsync()
        {
            Task<Task<bool>> setWallpaperTask = Task.Run(async () =>
            {
                TaskCompletionSource<bool> t = new TaskCompletionSource<bool>();
                bool result = await SetWallpaperFromBingPrivateAsync();
                t.TrySetResult(result);
                return t.Task;
            });

            bool success = await await setWallpaperTask;

            if (success)
            {
                this.mainActivity.LauncherSettings.UpdateBingWallpaperSettings(
                    this.bingWallpaperChangeDateTimeUtc,
                    this.bingWallPaperTitle,
                    this.copyrightText
                    );

                await SetThemeColorAsPrimaryColorOfWallpaperAsync();
            }

            return success;
        }

        /// <summary>
        /// GIF files start the live wallpaper flow, and the inner call returns false for them, so
        /// this path then skips the theme update.
        /// </summary>
        public async Task<bool> SetWallpaperFromFileAsync(string fileName, string label, StorageMediaType storageMediaType)
        {

            Task<Task<bool>> setWallpaperTask = Task.Run(async () =>
            {
                TaskCompletionSource<bool> t = new TaskCompletionSource<bool>();
                bool result = await this.SetAsWallPaperFromFileMeantForNonUIThread(fileName, label, storageMediaType);
                t.TrySetResult(result);
                return t.Task;
            });

            bool success = await await setWallpaperTask;

            if (success)
            {
                await SetThemeColorAsPrimaryColorOfWallpaperAsync();
            }

            return success;
        }
        /// <summary>
        /// Any exception while fetching or setting makes the method pass the current desktop color
        /// back to SetDesktopColor and return false. A null bitmap returns false through
        /// SetWallPaperBitmap without that reset.
        /// </summary>
        public async Task<bool> SetWallpaperFromBingPrivateAsync()
        {
            try
            {
                Bitmap currentBitmap = await GetBitmapFromBingUrlAsync();

                return this.SetWallPaperBitmap(currentBitmap);
            }
            catch
            {
                this.mainActivity.LauncherSettings.SetDesktopColor(this.mainActivity.LauncherSettings.DesktopColor);
            }

            return false;
        }

        /// <summary>
        /// With resetColorToTransparent the view is only cleared, and settings stay unchanged.
        /// Otherwise the background type is saved as Color, and the stored color is parsed and
        /// applied. Color.ParseColor throws on a malformed string.
        /// </summary>
        public void SetBackgroundAsColor(ViewGroup desktopView, bool resetColorToTransparent = false)
        {
            if (resetColorToTransparent)
            {
                desktopView.SetBackgroundColor(Color.Transparent);
                return;
            }

            this.mainActivity.LauncherSettings.DesktopBackgroundType = DesktopBackgroundType.Color;
            Color backgroundColor = Color.ParseColor(mainActivity.LauncherSettings.DesktopColor);
            desktopView.SetBackgroundColor(backgroundColor);

            SetThemeColorFromSolidColorBackground();
        }

        /// <summary>
        /// Reacts only to a successful result for PICK_IMAGE_FOR_WALLPAPER that carries data. Other
        /// request codes from the shared activity event are ignored.
        /// </summary>
        private void MainActivity_ActivityResultCalled(object sender, ActivityResultEventArgs e)
        {
            if (e.RequestCode == ActivityRequestCodes.PICK_IMAGE_FOR_WALLPAPER && e.ResultCode == Result.Ok && e.Data != null)
            {
                try
                {
                    var dataUri = e.Data.Data;
                    // The display name serves as the label for GIF detection, and the full URI
                    // string serves as the path saved for the live wallpaper.
                    string dataUriString = this.GetFileNameFromPickedFile(dataUri, out StorageMediaType storageMediaType);
                    if (!this.TryStartLiveWallPaperService(dataUri.ToString(), dataUriString, storageMediaType))
                    {
                        using (var stream = mainActivity.ContentResolver.OpenInputStream(dataUri))
                        {
                            // A still image is decoded straight from the content stream. The theme
                            // update is started without awaiting it.
                            Bitmap bitmap = BitmapFactory.DecodeStream(stream);

                            this.SetWallPaperBitmap(bitmap);

                            _ = SetThemeColorAsPrimaryColorOfWallpaperAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure shows a toast and reports the exception. The exception is not
                    // rethrown.
                    BaseUtilities.ShowToast(mainActivity, Resource.String.quick_action_errorMessage, ToastLength.Long);
                    BaseUtilities.SendEmailForBenignException(mainActivity, ex, "Method:PersonalizeView.MainActivity_ActivityResultCalled");
                }
            }
        }

        /// <summary>
        /// A file: URI is returned whole and keeps media type Files. A content: URI switches the
        /// type to Images and returns the _display_name column of the first row. A null URI, any
        /// other scheme, no row or no such column gives an empty string.
        /// </summary>
        private string GetFileNameFromPickedFile(Android.Net.Uri fileUri, out StorageMediaType mediaType)
        {
            string fileUriString = fileUri != null ? fileUri.ToString() : null;
            mediaType = StorageMediaType.Files;

            if (!string.IsNullOrEmpty(fileUriString))
            {
                if (fileUriString.StartsWith("file:"))
                {
                    return fileUriString;
                }

                if (fileUriString.StartsWith("content:"))
                {
                    mediaType = StorageMediaType.Images;
                    Android.Database.ICursor cursor = mainActivity.ContentResolver.Query(fileUri, null, null, null, null);
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        int index = cursor.GetColumnIndex("_display_name");
                        if (index != -1)
                        {
                            string title = cursor.GetString(index);
                            return title;
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true once the live wallpaper settings are saved and the system live-wallpaper
        /// chooser is requested for LiveWallpaperService. The result of TryStartActivity is not
        /// checked. Non-GIF labels return false, and nothing is changed.
        /// </summary>
        private bool TryStartLiveWallPaperService(string filePath, string label, StorageMediaType storageMediaType)
        {
            if (MimeHelper.IsGifImageFile(label))
            {
                mainActivity.LauncherSettings.UpdateLiveWallperSettings(filePath, label, storageMediaType);

                Intent intent = new Intent();
                intent.SetAction(WallpaperManager.ActionChangeLiveWallpaper);
                intent.PutExtra(
                    WallpaperManager.ExtraLiveWallpaperComponent,
                    (IParcelable)new ComponentName(mainActivity, Java.Lang.Class.FromType(typeof(LiveWallpaperService)))
                    );

                mainActivity.TryStartActivity(intent);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Despite the name, it can run on any thread. Callers here invoke it inside Task.Run.
        /// </summary>
        private async Task<bool> SetAsWallPaperFromFileMeantForNonUIThread(string filePath, string label, StorageMediaType storageMediaType)
        {
            try
            {
                if (this.TryStartLiveWallPaperService(filePath, label, storageMediaType))
                {
                    return false;
                }

                Bitmap bitmap = null;

                // Files decode from a path, Images resolve the string as a content URI, and
                // OneDrive loads through the OneDrive service. Any other media type leaves bitmap
                // null, so SetWallPaperBitmap returns false.
                if (storageMediaType == StorageMediaType.Files)
                {
                    bitmap = await BitmapFactory.DecodeFileAsync(filePath);
                }
                else if (storageMediaType == StorageMediaType.Images)
                {
                    var uri = Android.Net.Uri.Parse(filePath);
                    bitmap = MediaStore.Images.Media.GetBitmap(mainActivity.ApplicationContext.ContentResolver, uri);
                }
                else if (storageMediaType == StorageMediaType.OneDrive)
                {
                    bitmap = await mainActivity.OneDriveService.LoadImageFileAsBitmapAsync(filePath, CancellationToken.None);
                }

                // The background type is switched to SystemWallpaper before the bitmap is applied,
                // so the switch is saved even if setting the bitmap then fails.
                this.mainActivity.LauncherSettings.SetBackgroundWallpaper(DesktopBackgroundType.SystemWallpaper);

                return this.mainActivity.WinXWallpaperService.SetWallPaperBitmap(bitmap);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens a chooser for any image type only when the storage permission check passes. The
        /// request code comes back through ActivityResultCalled, where only
        /// PICK_IMAGE_FOR_WALLPAPER is handled.
        /// </summary>
        public void SelectImage(int pickImageRequestCode)
        {
            if (this.mainActivity.PermissionsManager.CheckWriteStoragePermission(PermissionsManager.StoragePermissionRequestId))
            {
                Intent intent = new Intent(Intent.ActionPick);
                intent.SetType("image/*");
                mainActivity.TryStartActivityForResult(
                    Intent.CreateChooser(intent, mainActivity.GetString(Resource.String.personalize_select_image)),
                    pickImageRequestCode,
                    Resource.String.quick_action_errorMessage,
                    "SelectWallpaperButton_Click",
                    true
                    );
            }
        }

        /// <summary>
        /// The bitmap passed in is recycled along the way, by Rotate, ScaleBitmap or the final
        /// Recycle, so callers must not use it afterwards. Null returns false, and errors are
        /// logged and return false.
        /// </summary>
        private bool SetWallPaperBitmap(Bitmap currentBitmap)
        {
            try
            {
                if (currentBitmap != null)
                {
                    currentBitmap = this.TransformBitmap(currentBitmap);

                    wallpaperManager.SetBitmap(currentBitmap);

                    // By this point the transformed copy has been handed to WallpaperManager, and
                    // it is released here.
                    currentBitmap.Recycle();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"SetWallPaperBitmap. Exception: {ex}");
            }

            return false;
        }

        private async Task<string> GetBingWallpaperUrlAsync()
        {
            try
            {
                string cultureInfo = this.mainActivity.CurrentCulture.Name;
                string urlString = string.Format(BING_ARCHIVE_URL_FORMAT, cultureInfo);
                BingArchiveUrlDataList bingArchiveUrlDataList = await BaseUtilities.ReadJsonFromServerAsync<BingArchiveUrlDataList>(urlString);

                if (bingArchiveUrlDataList != null && bingArchiveUrlDataList.Images != null && bingArchiveUrlDataList.Images.Count > 0)
                {
                    string bingWallpaperPostfixUrl = mainActivity.LauncherSettings.UseHighResolutoinBingImage ? WALLPAPER_URL_POSTFIX_HD : WALLPAPER_URL_POSTFIX;
                    string bingArchiveUrlBase = bingArchiveUrlDataList.Images[0].UrlBase;
                    string startDateUtcString = bingArchiveUrlDataList.Images[0].FullstartDateUtc;
                    bingWallpaperChangeDateTimeUtc = this.ConvertToDateTimeUtc(startDateUtcString);
                    bingWallPaperTitle = bingArchiveUrlDataList.Images[0].Title;
                    copyrightText = bingArchiveUrlDataList.Images[0].Copyright;

                    return WALLPAPER_URL_PREFIX + bingArchiveUrlBase + bingWallpaperPostfixUrl;
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"GetBingWallpaperUrl. Exception: {ex}");
            }

            return string.Empty;
        }
        /// <summary>
        /// Reads the first 12 characters as four-digit year, month, day, hour and minute at fixed
        /// offsets, builds a UTC time and adds one day to it. Null or strings shorter than 12 give
        /// DateTime.MinValue. Non-digits or out-of-range parts throw to the caller.
        /// </summary>
        private DateTime ConvertToDateTimeUtc(string fullstartDateUtc)
        {
            if (string.IsNullOrEmpty(fullstartDateUtc) || fullstartDateUtc.Length < 12)
            {
                return DateTime.MinValue;
            }

            int year = int.Parse(fullstartDateUtc.Substring(0, 4));
            int month = int.Parse(fullstartDateUtc.Substring(4, 2));
            int date = int.Parse(fullstartDateUtc.Substring(6, 2));
            int hour = int.Parse(fullstartDateUtc.Substring(8, 2));
            int minute = int.Parse(fullstartDateUtc.Substring(10, 2));

            DateTime dateTime = new DateTime(year, month, date, hour, minute, 0, DateTimeKind.Utc);
            return dateTime.AddDays(1);
        }

        private async Task<Bitmap> GetBitmapFromBingUrlAsync()
        {
            try
            {
                string urlString = await this.GetBingWallpaperUrlAsync();
                return await GetBitmapFromExternalUrlAsync(urlString);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"GetBitmapFromBingUrlAsync. Exception: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Returns null for an empty URL or any failure while opening or decoding, so a failed Bing
        /// lookup ends up as a null bitmap rather than an exception.
        /// </summary>
        public static async Task<Bitmap> GetBitmapFromExternalUrlAsync(string urlString)
        {
            try
            {
                if (string.IsNullOrEmpty(urlString))
                {
                    return null;
                }

                URL url = new URL(BaseUtilities.WebUrl(urlString));
                Bitmap image = await BitmapFactory.DecodeStreamAsync(url.OpenStream());
                return image;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"GetBitmapFromExternalUrlAsync. Exception: {ex}");
                return null;
            }
        }

        /// <summary>
        /// wallpaperIndex indexes PersonalizeSettingsData.WallPaperDrawables. An index out of range
        /// throws inside the try, so it is logged, the desktop color is reapplied and false is
        /// returned.
        /// </summary>
        private bool SetWinXWallpaper(int wallpaperIndex)
        {
            try
            {
                Bitmap currentBitmap = BitmapFactory.DecodeResource(mainActivity.Resources, PersonalizeSettingsData.WallPaperDrawables[wallpaperIndex]);

                return this.SetWallPaperBitmap(currentBitmap);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"SetWinXWallpaper. Exception: {ex}");
                this.mainActivity.LauncherSettings.SetDesktopColor(this.mainActivity.LauncherSettings.DesktopColor);
            }

            return false;
        }

        /// <summary>
        /// The bitmap is turned to match the screen's orientation, filled to the exact screen size,
        /// then given a 270-degree pass. On a portrait screen the scaled bitmap is already taller
        /// than wide, so the last pass leaves it as is. On a landscape screen, for example
        /// 1920x1080, the scaled bitmap is rotated to 1080x1920. With DontAlignWallpaperAspectRatio
        /// set, both rotations return the input and only scaling applies.
        /// </summary>
        private Bitmap TransformBitmap(Bitmap bitmap)
        {
            DisplayMetrics metrics = mainActivity.Resources.DisplayMetrics;
            int screenHeight = metrics.HeightPixels;
            int screenWidth = metrics.WidthPixels;

            bitmap = Rotate(this.mainActivity, bitmap, 90, screenHeight > screenWidth);
            bitmap = ScaleBitmap(bitmap, screenWidth, screenHeight);
            bitmap = Rotate(this.mainActivity, bitmap, 270, true);

            return bitmap;
        }

        /// <summary>
        /// Scales uniformly by the larger of the two ratios and centers the overflow, so the screen
        /// is covered and the excess is cropped. For example, 1000x500 onto 1080x1920 gives scaleX
        /// 1.08 and scaleY 3.84. The else branch scales by 3.84 to 3840 wide and shifts x by
        /// (1080-3840)/2 = -1380.
        /// </summary>
        private Bitmap ScaleBitmap(Bitmap originalImage, int deviceWidth, int deviceHeight)
        {
            Bitmap scalled = Bitmap.CreateBitmap(deviceWidth, deviceHeight, Bitmap.Config.Argb8888);
            float originalWidth = originalImage.Width;
            float originalHeight = originalImage.Height;
            Canvas canvas = new Canvas(scalled);

            float scaleX = deviceWidth / originalWidth;
            float scaleY = deviceHeight / originalHeight;

            Matrix scaleMatrix = new Matrix();
            if (scaleY < scaleX)
            {
                float xTranslation = 0.0f;
                float yTranslation = (deviceHeight - originalHeight * scaleX) / 2.0f;
                // Because PreScale is applied after PostTranslate, the matrix scales first and
                // then translates, so the translation is in device pixels.
                scaleMatrix.PostTranslate(xTranslation, yTranslation);
                scaleMatrix.PreScale(scaleX, scaleX);
            }
            else
            {
                float xTranslation = (deviceWidth - originalWidth * scaleY) / 2.0f;
                float yTranslation = 0.0f;
                scaleMatrix.PostTranslate(xTranslation, yTranslation);
                scaleMatrix.PreScale(scaleY, scaleY);
            }

            Paint paint = new Paint { FilterBitmap = true };
            canvas.DrawBitmap(originalImage, scaleMatrix, paint);
            // The source is recycled here, so callers must use the returned bitmap only.
            originalImage.Recycle();

            return scalled;
        }

        /// <summary>
        /// Rotates only when the bitmap's orientation disagrees with the portrait flag: landscape
        /// when portrait is requested, or portrait when it is not. Square bitmaps and matching ones
        /// come back as the same instance, unrecycled. The setting check makes every call a no-op
        /// when aspect alignment is disabled.
        /// </summary>
        private static Bitmap Rotate(MainActivityBase mainActivity, Bitmap source, float angle, bool portrait, bool recycleSourceBitmap = true)
        {
            if (mainActivity.LauncherSettings.DontAlignWallpaperAspectRatio)
            {
                return source;
            }

            bool manageRotation = ((source.Width > source.Height) && portrait) || ((source.Width < source.Height) && !portrait);
            if (manageRotation)
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(angle);
                // The filter flag is true, so the rotated copy is resampled smoothly. The source
                // is recycled only when the caller allows it.
                var rotatedBitmap = Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
                if (recycleSourceBitmap) source.Recycle();
                return rotatedBitmap;
            }

            return source;
        }

        /// <summary>
        /// Waits WALLPAPER_THEME_UPDATE_DELAY_MS before reading the wallpaper. Dispose can clear
        /// mainActivity during that wait, which is why it is checked afterwards. Solid-color
        /// backgrounds and a disabled TakeWallpaperTheme leave the theme unchanged. Errors are only
        /// logged.
        /// </summary>
        public async Task SetThemeColorAsPrimaryColorOfWallpaperAsync()
        {
            try
            {
                await Task.Delay(BaseConstants.WALLPAPER_THEME_UPDATE_DELAY_MS);

                if (mainActivity != null && this.mainActivity.LauncherSettings.TakeWallpaperTheme && this.mainActivity.LauncherSettings.DesktopBackgroundType != DesktopBackgroundType.Color)
                {
                    bool suceeded = false;

                    // WallpaperColors exist from Android 8.1 (API 27). Below that, or when no
                    // colors are reported, the current wallpaper drawable is converted to a bitmap
                    // and analyzed with Palette.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.OMr1)
                    {
                        WallpaperColors wallpaperColors = wallpaperManager.GetWallpaperColors(WallpaperManagerFlags.System);
                        if (wallpaperColors != null)
                        {
                            ColorObject primaryColor = wallpaperColors.PrimaryColor;
                            WinXWallpaperService.SetThemeColor(mainActivity, primaryColor);
                            suceeded = true;
                        }
                    }

                    if (!suceeded)
                    {
                        Android.Graphics.Drawables.Drawable wallpaperDrawable = wallpaperManager.Drawable;
                        Bitmap wallpaperBitmap = BaseUtilities.ConvertDrawableToBitmap(mainActivity, wallpaperDrawable);
                        WinXWallpaperService.SetThemeColorFromBitmap(mainActivity, wallpaperBitmap);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"SetThemeColorAsPrimaryColorOfWallpaperAsync. Exception: {ex}");
            }
        }

        /// <summary>
        /// If Palette fails on the source, one more attempt is made on a rotated copy created
        /// without recycling the source. Both failures leave the theme unchanged. The vibrant
        /// swatch wins, then the dominant one, and with neither no color is set.
        /// </summary>
        public static void SetThemeColorFromBitmap(MainActivityBase mainActivity, Bitmap source)
        {
            Palette palette = null;
            Bitmap newSource = null;

            try
            {
                palette = Palette.From(source).Generate();
            }
            catch
            {
                try
                {
                    newSource = Rotate(mainActivity, source, 90, true, false);
                    palette = Palette.From(newSource).Generate();
                }
                catch
                {
                }
            }

            if (palette != null)
            {
                Palette.Swatch colorSwatch = palette.VibrantSwatch;
                if (colorSwatch == null) colorSwatch = palette.DominantSwatch;

                if (colorSwatch != null)
                {
                    int swatchRGB = colorSwatch.Rgb;
                    int red = Color.GetRedComponent(swatchRGB);
                    int green = Color.GetGreenComponent(swatchRGB);
                    int blue = Color.GetBlueComponent(swatchRGB);

                    WinXWallpaperService.SetThemeColor(mainActivity, red, green, blue);
                }
            }

            // Don't forget: A Source Bitmap cannot be recycled because it will be recycled by the wallpaperManager!
            // also, one should not recycle the Bitmap which derived from the Drawable obtained from the WallPaperManager.
            // (See Android Source: WallpaperManager.java > getDrawable method)
            newSource?.Recycle();
        }

        /// <summary>
        /// Mirrors the wallpaper path for Color backgrounds only. Both TakeWallpaperTheme and a
        /// Color background type are required.
        /// </summary>
        private void SetThemeColorFromSolidColorBackground()
        {
            if (mainActivity.LauncherSettings.TakeWallpaperTheme && mainActivity.LauncherSettings.DesktopBackgroundType == DesktopBackgroundType.Color)
            {
                // This might throw Argument-Exception if the BackgroundColor format is wrong. So Don't call it from the Designer because it will mess it up.
                Color desktopColor = Color.ParseColor(mainActivity.LauncherSettings.DesktopColor);
                WinXWallpaperService.SetThemeColor(mainActivity, desktopColor.R, desktopColor.G, desktopColor.B);
            }
        }

        /// <summary>
        /// WallpaperColors channels are floats from 0 to 1, scaled to 0-255 and truncated. For
        /// example, 0.5 becomes 127. A null color leaves the theme unchanged.
        /// </summary>
        public static void SetThemeColor(MainActivityBase mainActivity, ColorObject colorObject)
        {
            if (colorObject != null)
            {
                int red = (int)(colorObject.Red() * 255);
                int green = (int)(colorObject.Green() * 255);
                int blue = (int)(colorObject.Blue() * 255);

                WinXWallpaperService.SetThemeColor(mainActivity, red, green, blue);
            }
        }

        /// <summary>
        /// Every caller converges here. Each channel is weighted for the current dark mode,
        /// formatted as a hex string with alpha 1, and saved with the current UTC time.
        /// </summary>
        private static void SetThemeColor(MainActivityBase mainActivity, int red, int green, int blue)
        {
            red = ThemeUtilities.ConvertColorPartWeight(mainActivity.LauncherSettings.IsDarkMode, red, COLOR_WEIGHT);
            green = ThemeUtilities.ConvertColorPartWeight(mainActivity.LauncherSettings.IsDarkMode, green, COLOR_WEIGHT);
            blue = ThemeUtilities.ConvertColorPartWeight(mainActivity.LauncherSettings.IsDarkMode, blue, COLOR_WEIGHT);

            string colorString = BaseUtilities.GetHexColorStringFromRGBA(red, green, blue, 1, true);

            mainActivity.LauncherSettings.SetThemeColorSetting(colorString, DateTime.UtcNow);
        }

        /// <summary>
        /// Only the managed path detaches the two handlers subscribed in the constructor and drops
        /// the activity reference. The null checks let disposal proceed when the activity or its
        /// settings are already gone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Manage Events subscribed on the MainActivity, as well as the mainActivity reference itself to avoid Memory-Leaks 
                    if (mainActivity != null)
                    {
                        mainActivity.ActivityResultCalled -= MainActivity_ActivityResultCalled;
                    }

                    if (mainActivity != null && mainActivity.LauncherSettings != null)
                    {
                        mainActivity.LauncherSettings.TakeWallpaperThemeSettingChanged -= LauncherSettings_TakeWallpaperThemeSettingChanged;
                    }

                    mainActivity = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // The class declares no finalizer. The call still follows the standard dispose pattern
            // for subclasses that override Dispose(bool).
            GC.SuppressFinalize(this);
        }
    }
}
