/*
 * Static helpers for the launcher's Android UI, grouped around a little shared state. Focus and
 * hover handlers shift a view's background alpha and record focused views in a static set;
 * UpdateDynamicViewsVisibility reads that set to clear highlights and tracks the id of the one
 * dynamic panel it last showed. Other helpers convert dates, byte counts, memory sizes and ARGB
 * colors, and pick battery, Wi-Fi and brightness values for status icons. The rest shows dialogs,
 * toasts and the soft keyboard, applies immersive mode, fetches JSON, scales and rotates bitmaps,
 * and sends error reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Renderscripts;
using Android.Text;
using Android.Text.Format;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Wifi;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Views;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Util;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using ProgressDialog = Com.TalmeRex.Launcher.WinX.Views.Controls.ProgressDialog;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public static class BaseUtilities
    {
        /// <summary>
        /// Raised by UpdateDynamicViewsVisibility after a panel is shown or hidden. The sender is
        /// the requested panel, which is null when only an older panel was closed.
        /// </summary>
        public static event EventHandler DynamicViewVisibilityChanged;

        private static readonly string TAG = "TalmeRexWinX_" + typeof(BaseUtilities).Name;

        /// <summary>
        /// Admits one caller at a time, so the press and unpress alpha shifts of
        /// ShowPressEffectAsync never interleave across buttons.
        /// </summary>
        private static readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Views that gained focus or hover through OnHighlightChange with storing on. They are
        /// removed again when they lose it.
        /// </summary>
        private static readonly HashSet<View> inFocusViews = new HashSet<View>();

        public static View InFocusView
        {
            get
            {
                // Takes the last element in the set's enumeration order, which is null when the
                // set is empty.
                View infocusView = inFocusViews.LastOrDefault();
                // When more than one view is tracked, the set is emptied after this read, so the
                // next read returns null until a view gains focus again.
                if (inFocusViews.Count > 1) { inFocusViews.Clear(); }
                return infocusView;
            }
        }

        /// <summary>
        /// Id of the dynamic panel that UpdateDynamicViewsVisibility last made visible, or null
        /// when none is. IsAnyDynamicViewVisible and ResetCurrentVisibleViewId share it.
        /// </summary>
        private static int? currentVisibleViewId = null;

        public static void SetBadgeColor(LinearLayout badge, string colorString)
        {
            try
            {
                // ParseColor throws on text it cannot read. The catch below swallows that, and the
                // badge keeps its old color.
                Color color = Color.ParseColor(colorString);
                SetBadgeColor(badge, color);
            }
            catch
            {
                //no-op
            }
        }

        public static void SetBadgeColor(LinearLayout badge, Color color)
        {
            // Mutate gives this view its own drawable state, so recoloring does not change other
            // views that share the same background resource. The cast requires a GradientDrawable
            // background.
            GradientDrawable background = (GradientDrawable)badge.Background.Mutate();
            background.SetColor(color);
            badge.Background = background;
        }

        public static ProgressDialog ShowProgressDialog(MainActivityBase mainActivity, Action cancelAction, string title, int messageResource, int maxProgressValue)
        {
            string tag = "progressDialog_fragment";
            // The dialog is returned so the caller can advance its progress up to maxProgressValue
            // or dismiss it later.
            ProgressDialog newFragment = new ProgressDialog(title, messageResource, maxProgressValue, cancelAction);
            newFragment.Show(mainActivity.FragmentManager, tag);
            return newFragment;
        }

        public static void SetContentDescription(View view, string content)
        {
            try
            {
                view.ContentDescription = content;
            }
            catch
            {
                //no-op
            }
        }

        public static StorageMediaType GetStorageMediaType(string storageMediaType)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric strings. Text that
            // does not parse maps to None.
            if (Enum.TryParse(storageMediaType, out StorageMediaType storageMedia)) { return storageMedia; }
            return StorageMediaType.None;
        }

        public static void ShowAlertDialog(AlertDialog dialog)
        {
            try
            {
                dialog.Show();
            }
            catch
            {
                //no-op
            }
        }

        public static void UpdateProgressBarProgress(int progressPercentage, ProgressBar progressBar)
        {
            progressBar.Progress = progressPercentage;
            // The bar hides only at exactly 100. For example, 99 keeps it visible.
            progressBar.Visibility = progressPercentage == 100 ? ViewStates.Gone : ViewStates.Visible;
        }

        public static bool SearchAppsFilterPredicate(this App app, string filterString)
        {
            // An empty or null filter matches every app. Otherwise the label is searched with
            // culture-aware case folding and the package name with ordinal case folding. For
            // example, "cam" matches the label "Camera" or a package name containing "cam". A null
            // label or package simply fails its half of the test.
            bool predicate = !string.IsNullOrEmpty(filterString) ? app.Label?.Contains(filterString, StringComparison.CurrentCultureIgnoreCase) == true || app.PackageName != null && app.PackageName.Contains(filterString, StringComparison.OrdinalIgnoreCase) : true;
            return predicate;
        }

        public static int BatteryCharge
        {
            get
            {
                int batteryCharge = 50;
                try
                {
                    // ChargeLevel is a fraction, and the cast truncates it. For example, 0.987
                    // becomes 98. The value stays 50 if the platform call throws.
                    batteryCharge = (int)(Battery.ChargeLevel * 100);
                }
                catch { }

                return batteryCharge;
            }
        }

        public static BatteryState BatteryState
        {
            get
            {
                // This default is returned when reading the platform battery state throws.
                BatteryState batteryState = BatteryState.NotCharging;

                try
                {
                    batteryState = Battery.State;
                }
                catch { }

                return batteryState;
            }
        }

        public static int TopDesktopPadding { get; set; }
        public static int LeftDesktopPadding { get; set; }

        public static Color ConvertColorResourceToColor(this Context context, int colorResource)
        {
            // ContextCompat resolves the resource against the context's theme and returns packed
            // ARGB, which is wrapped here in a Color.
            return new Color(ContextCompat.GetColor(context, colorResource));
        }

        public static bool IsAnyDynamicViewVisible()
        {
            return currentVisibleViewId.HasValue;
        }

        public static void ResetCurrentVisibleViewId()
        {
            currentVisibleViewId = null;
        }

        /// <summary>
        /// Hides the previously tracked panel when a different one is requested, then toggles the
        /// requested panel. An already visible panel is hidden, unless show is set, in which case
        /// it stays shown. A hidden panel is shown. For example, with A visible, a call for B hides
        /// A and shows B. A second call for B hides B and clears the tracked id. wasAnythingVisible
        /// reports whether a tracked, undisposed panel existed on entry.
        /// </summary>
        public static View UpdateDynamicViewsVisibility(MainActivityBase context, int? currentViewId, out bool wasAnythingVisible, bool show = false)
        {
            bool visibilityChanged = false;
            wasAnythingVisible = false;
            // A destroyed activity cannot look up views, so the call returns with no change to the
            // tracked id.
            if (context.IsDestroyed) { return null; }

            View focusView = InFocusView;
            // Passes hasFocus false with storing on. This removes the remembered focus view from
            // the set and undoes its hover alpha before panels change.
            OnFocusChange(focusView, new View.FocusChangeEventArgs(false), true);
            if (currentVisibleViewId.HasValue)
            {
                DynamicViewLayoutBase oldView = context.FindViewById<DynamicViewLayoutBase>(currentVisibleViewId.Value);
                if (oldView != null && !oldView.IsDisposed)
                {
                    wasAnythingVisible = true;
                    // A request for the panel that is already tracked skips this block and is
                    // handled by the toggle below.
                    if (currentViewId != currentVisibleViewId)
                    {
                        oldView.ChangeVisibilityWithAnimation(ViewStates.Gone);
                        currentVisibleViewId = null;
                        visibilityChanged = true;
                    }
                }
            }

            DynamicViewLayoutBase currentView = null;
            if (currentViewId != null)
            {
                try
                {
                    currentView = context.FindViewById<DynamicViewLayoutBase>(currentViewId.Value);
                }
                catch { }

                if (currentView != null && !currentView.IsDisposed)
                {
                    visibilityChanged = true;

                    ViewStates currentVisibilty = currentView.Visibility;

                    if (currentVisibilty == ViewStates.Visible)
                    {
                        if (show)
                        {
                            currentView.ChangeVisibilityWithAnimation(ViewStates.Visible);
                            currentVisibleViewId = currentViewId;
                            // Re-showing a panel that is already visible resets the flag, so such
                            // a call raises no event and keeps the keyboard state.
                            visibilityChanged = false;
                        }
                        else
                        {
                            currentView.ChangeVisibilityWithAnimation(ViewStates.Gone);
                            currentVisibleViewId = null;
                        }
                    }
                    else
                    {
                        currentView.ChangeVisibilityWithAnimation(ViewStates.Visible);
                        currentVisibleViewId = currentViewId;
                    }
                }
            }

            if (visibilityChanged)
            {
                // The keyboard is hidden first, and then listeners learn of the change.
                HideSoftKeyboard(context, context.CurrentFocus);
                DynamicViewVisibilityChanged?.Invoke(currentView, new System.EventArgs());
            }

            return currentView;
        }

        public static void SetLayoutPositionBasedOnTaskbarPosition(MainActivityBase mainActivity, LinearLayout currentView)
        {
            // The parameters are edited in place. Each case removes the opposite alignment rule
            // before adding its own, so the view is never pinned to both edges. Other positions
            // leave the rules unchanged.
            RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)currentView.LayoutParameters;

            switch (mainActivity.LauncherSettings.CurrentTaskbarPosition)
            {
                case TaskbarPosition.Bottom:
                    layoutParams.RemoveRule(LayoutRules.AlignParentTop);
                    layoutParams.AddRule(LayoutRules.AlignParentBottom);
                    break;

                case TaskbarPosition.Top:
                    layoutParams.RemoveRule(LayoutRules.AlignParentBottom);
                    layoutParams.AddRule(LayoutRules.AlignParentTop);
                    break;

                case TaskbarPosition.LeftVertical:
                    layoutParams.RemoveRule(LayoutRules.AlignParentRight);
                    layoutParams.AddRule(LayoutRules.AlignParentLeft);
                    break;

                case TaskbarPosition.RightVertical:
                    layoutParams.RemoveRule(LayoutRules.AlignParentLeft);
                    layoutParams.AddRule(LayoutRules.AlignParentRight);
                    break;
            }
        }

        public static void ConfigureAsyncButtonHandlers(View button, EventHandler eventHandler)
        {
            // A click handler is attached only when the view has none yet, so a second call with
            // another handler leaves the first in place.
            if (!button.HasOnClickListeners)
            {
                button.Click += eventHandler;
            }

            // Removing before adding keeps exactly one focus subscription, however many times this
            // runs for the same button.
            button.FocusChange -= OnFocusChange;
            button.FocusChange += OnFocusChange;
        }

        public static void RemoveButtonHandlers(View button, EventHandler eventHandler)
        {
            // Nothing is detached when either argument is null.
            if (button != null && eventHandler != null)
            {
                button.Click -= eventHandler;
                button.FocusChange -= OnFocusChange;
            }
        }

        public static void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Used as the FocusChange event handler. It always records or forgets the view in the
            // focus set.
            OnHighlightChange((View)sender, true, e.HasFocus);
        }

        public static void OnFocusChange(object sender, View.FocusChangeEventArgs e, bool storeIt)
        {
            // Lets a direct caller choose whether the focus set is updated.
            // UpdateDynamicViewsVisibility uses it to clear a stored view.
            OnHighlightChange((View)sender, true, e.HasFocus, storeIt);
        }

        public static void OnViewHover(object sender, View.HoverEventArgs e)
        {
            OnHover((View)sender, e);
        }

        public static void OnViewHoverNoColorChange(object sender, View.HoverEventArgs e)
        {
            OnHover((View)sender, e, false);
        }

        private static void OnHover(View view, View.HoverEventArgs e, bool colorChange = true)
        {
            // Only hover enter and exit change anything. Hover moves and other actions are
            // ignored.
            if (e.Event.Action == MotionEventActions.HoverEnter)
            {
                OnHighlightChange(view, colorChange, true);
            }
            else if (e.Event.Action == MotionEventActions.HoverExit)
            {
                OnHighlightChange(view, colorChange, false);
            }
        }

        private static void OnHighlightChange(View view, bool colorChange, bool hasFocus, bool storeIt = true)
        {
            // A null view, such as an empty InFocusView, is ignored.
            if (view == null) return;

            try
            {
                if (hasFocus)
                {
                    if (colorChange) { ModifyBackgroundColor(view, ViewState.HoverEnter); }
                    // The Contains check keeps the set free of duplicates.
                    if (storeIt && !inFocusViews.Contains(view)) { inFocusViews.Add(view); }
                }
                else
                {
                    if (colorChange) { ModifyBackgroundColor(view, ViewState.HoverExit); }
                    if (storeIt && inFocusViews.Contains(view)) { inFocusViews.Remove(view); }
                }
            }
            catch
            {
                //no-op
            }
        }

        public static void ChangeButtonState(TextView button, bool enable)
        {
            button.Enabled = enable;
            // A disabled button keeps its text but is drawn in the theme's dull contrast color.
            button.SetTextColor(enable ? ThemeUtilities.MyTextColor : ThemeUtilities.MyDullTextContrastColor);
        }

        public static async Task OpenBrowserAsync(this MainActivityBase mainActivity, string uri, bool displayToast = true)
        {
            try
            {
                BrowserLaunchOptions options = new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    Flags = mainActivity.LauncherSettings.LaunchAppsInMultiScreen ? BrowserLaunchFlags.LaunchAdjacent : BrowserLaunchFlags.None
                };
                await Browser.OpenAsync(uri, options);
            }
            catch (Exception ex)
            {
                // Failures are not rethrown. The caller gets a toast naming the address, unless it
                // is suppressed, and a benign error report is sent.
                if (displayToast) { BaseUtilities.ShowToast(mainActivity, string.Format(mainActivity.GetString(Resource.String.couldNotOpenUriErrorFormat), uri)); }
                SendEmailForBenignException(mainActivity, ex, "Uri:" + uri);
            }
        }

        public static void FullScreenImmersive(MainActivityBase mainActivity, Window window)
        {
            try
            {
                // Returns early when the status bar is meant to show and the navigation bar is
                // meant to show, since there is nothing to hide. Because of this, at least one bar
                // is always hidden below.
                if (window == null || mainActivity == null || mainActivity.LauncherSettings == null || (!mainActivity.LauncherSettings.HideAndroidStatusBar && mainActivity.LauncherSettings.ShowAndroidNavigationBar))
                {
                    return;
                }

                // Before Android R the legacy SystemUiVisibility flags are used. From R on, the
                // WindowInsetsController API is used.
                if (Build.VERSION.SdkInt < BuildVersionCodes.R)
                {
                    StatusBarVisibility uiOptions = window.DecorView.SystemUiVisibility;
                    int newUiOptions = (int)uiOptions;

                    // Flags are OR-ed into the current value, so this path only ever adds hiding
                    // flags and never clears flags already set.
                    newUiOptions |= mainActivity.LauncherSettings.ShowAndroidNavigationBar ? 0 : (int)SystemUiFlags.HideNavigation;
                    newUiOptions |= mainActivity.LauncherSettings.HideAndroidStatusBar ? ((int)SystemUiFlags.LayoutFullscreen | (int)SystemUiFlags.Fullscreen) : 0;
                    // Sticky immersive mode lets a swipe show the bars briefly without leaving
                    // immersive mode.
                    newUiOptions |= (int)SystemUiFlags.ImmersiveSticky;

                    window.DecorView.SystemUiVisibility = (StatusBarVisibility)newUiOptions;
                }
                else // R or above
                {
                    IWindowInsetsController insetsController = window.DecorView.WindowInsetsController;
                    if (insetsController != null)
                    {
                        //Hide both navigation bar and status bar
                        int navigationToHide = mainActivity.LauncherSettings.ShowAndroidNavigationBar ? 0 : WindowInsets.Type.NavigationBars();
                        int statusBarToHide = mainActivity.LauncherSettings.HideAndroidStatusBar ? WindowInsets.Type.StatusBars() : 0;
                        insetsController.Hide(navigationToHide | statusBarToHide);

                        //Force system bars to appear after user interaction and disappear after some time.
                        insetsController.SystemBarsBehavior = (int)WindowInsetsControllerBehavior.ShowTransientBarsBySwipe;
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns milliseconds since 1970 by subtracting raw ticks, and Kind is not considered. A
        /// local DateTime therefore yields its local clock reading, not a UTC instant. For example,
        /// one day after the epoch gives 86,400,000.
        /// </summary>
        public static long DateTimeInLong(this DateTime date)
        {
            long dateTicks = date.Ticks;
            long timeZerTicks = new DateTime(1970, 1, 1).Ticks;
            long buf = dateTicks - timeZerTicks;
            return buf / TimeSpan.TicksPerMillisecond;
        }

        public static DateTime ConvertLongToDateTime(this long dateNum, bool utc = false)
        {
            // Zero or negative input maps to DateTime.MinValue.
            if (dateNum <= 0) { return DateTime.MinValue; }
            long timeZerTicks = new DateTime(1970, 1, 1).Ticks;
            // The input is read as UTC milliseconds and converted to device-local time unless utc
            // is set. So DateTimeInLong of a UTC value followed by this call returns that instant
            // in local time.
            DateTime localTime = new DateTime(timeZerTicks + (dateNum * TimeSpan.TicksPerMillisecond), DateTimeKind.Utc);
            if (!utc) { localTime = localTime.ToLocalTime(); }
            return localTime;
        }

        public static string DisplayableDateLocalTime(MainActivityBase mainActivity, long dateNum, string format)
        {
            // Only exactly 0 gives an empty string. Negative values are formatted as
            // DateTime.MinValue.
            if (dateNum == 0) { return string.Empty; }
            DateTime date = ConvertLongToDateTime(dateNum);
            return DateTimeToLocalString(mainActivity, date, format);
        }

        public static string DateTimeToLocalString(MainActivityBase mainActivity, DateTime dateAndTime, string timeFormat)
        {
            string time = TimeToLocalString(mainActivity, dateAndTime, "t");
            string date = DateToLocalString(mainActivity, dateAndTime, "d");
            // timeFormat is a composite format in which {0} is the short date and {1} is the short
            // time. For example, "{0} {1}" joins them with a space.
            return string.Format(timeFormat, date, time);
        }

        public static string TimeToLocalString(MainActivityBase mainActivity, DateTime dateAndTime, string format)
        {
            string returnFormat = format;
            try
            {
                if (mainActivity != null)
                {
                    // When the device uses a 24-hour clock, "t" becomes "HH:mm" and any other
                    // format becomes "HH:mm:ss". Otherwise the format is used unchanged with the
                    // activity's culture.
                    bool is24HourFormat = DateFormat.Is24HourFormat(mainActivity);
                    if (is24HourFormat)
                    {
                        returnFormat = format == "t" ? "HH:mm" : "HH:mm:ss";
                    }
                    return dateAndTime.ToString(returnFormat, mainActivity.CurrentCulture);
                }
            }
            catch
            { }

            // Reached when the activity is null or culture formatting threw. The current thread
            // culture is used, with the format possibly already replaced above.
            return dateAndTime.ToString(returnFormat);
        }

        public static string DateToLocalString(MainActivityBase mainActivity, DateTime dateAndTime, string format)
        {
            string date;
            try
            {
                // Falls back to the thread culture when the activity or its culture cannot be
                // used.
                date = dateAndTime.ToString(format, mainActivity.CurrentCulture);
            }
            catch
            {
                date = dateAndTime.ToString(format);
            }
            return date;
        }

        public static string GetWindowViewId(string packageName, string name, string label = null)
        {
            // Joins name with the package name, or with the label when the package name is empty.
            // For example, name "Main" plus package "p" gives "Mainp".
            string windowViewId = name + (string.IsNullOrEmpty(packageName) ? label : packageName);
            return windowViewId;
        }

        public static string DisplayableBytes(long sizeInBytes)
        {
            // Integer division truncates at each step. For example, 1025 bytes gives "1 KB", and
            // 5,000,000 bytes gives 4882 KB and 4 MB, so "4882 KB" is returned. A unit is used
            // only while the next larger one would be below 10.
            if (sizeInBytes <= 1024) { return $"{sizeInBytes} Bytes"; }
            long sizeInKb = sizeInBytes / 1024;
            long sizeInMb = sizeInKb / 1024;
            if (sizeInMb < 10) { return $"{sizeInKb} KB"; }
            int sizeInGb = (int)(sizeInMb / 1024);
            if (sizeInGb < 10) { return $"{sizeInMb} MB"; }
            int sizeInTb = sizeInGb / 1024;
            if (sizeInTb < 10) { return $"{sizeInGb} GB"; }
            return $"{sizeInTb} TB";
        }

        /// <summary>
        /// An outside web address as the app calls it: unchanged, or, when the LAUNCHER_WEB_BASE setting names a
        /// replacement server, the same host and path on that server (base/host/path?query).
        /// </summary>
        public static string WebUrl(string url)
        {
            string webBase = System.Environment.GetEnvironmentVariable("LAUNCHER_WEB_BASE");
            if (string.IsNullOrEmpty(webBase))
            {
                return url;
            }
            // The Uri constructor throws on a relative or malformed address, but only when a
            // replacement base is set. Trailing slashes on the base are trimmed, so the host is
            // never preceded by two slashes.
            var uri = new Uri(url);
            return webBase.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }

        public static async Task<T> ReadJsonFromServerAsync<T>(string url, bool bypassCertValidation = false) where T : new()
        {
            HttpClientHandler clientHandler = new HttpClientHandler();

            using CancellationTokenSource cts = new CancellationTokenSource();

            // The 15-second token is passed only to GetAsync. Reading the body afterwards is not
            // bound by it.
            cts.CancelAfter(TimeSpan.FromSeconds(15));

            using HttpClient client = new HttpClient(clientHandler);
            HttpResponseMessage response = await client.GetAsync(WebUrl(url), cts.Token);
            // Throws HttpRequestException for any non-success status, so the caller must handle
            // failures.
            response.EnsureSuccessStatusCode();
            string jsonString = await response.Content.ReadAsStringAsync();

            // Json.NET returns null when the body is the JSON literal null.
            T launcherNotificationsJsonData = JsonConvert.DeserializeObject<T>(jsonString);
            return launcherNotificationsJsonData;
        }

        public static Android.Content.Res.Orientation GetCurrentScreenOrientation(Context context)
        {
            return context.Resources.Configuration.Orientation;
        }

        public static Java.Util.Locale DeviceLocale(MainActivityBase mainActivity)
        {
            // The single Locale property is used up to SDK 24, and the first entry of the locale
            // list above it.
            Java.Util.Locale locale = (int)Build.VERSION.SdkInt <= 24 ? mainActivity.Resources.Configuration.Locale : mainActivity.Resources.Configuration.Locales.Get(0);
            return locale;
        }

        public static string ParsePackageNameForDualApps(this string packageName, out bool isCurrentUser, out long userAgentId)
        {
            userAgentId = 0;
            string validPackageName = packageName;
            // A name with no colon, or an empty name, counts as the current user's app and is
            // returned unchanged with id 0.
            isCurrentUser = string.IsNullOrEmpty(packageName) || !packageName.Contains(":");

            try
            {
                if (!isCurrentUser)
                {
                    string[] packageSplit = packageName.Split(":");
                    // For example, "pkg:10" gives "pkg" and id 10. If the second part is not a
                    // number, the parse throws before the name is split, so the full string with
                    // its colon is returned, isCurrentUser stays false and the id stays 0.
                    userAgentId = long.Parse(packageSplit[1], CultureInfo.InvariantCulture);
                    validPackageName = packageSplit[0];
                }
            }
            catch { }

            return validPackageName;
        }
        public static Drawable ConvertBitmapToDrawable(this MainActivityBase mainActivity, Bitmap bitmap)
        {
            // A null bitmap yields a null drawable instead of an empty one.
            if (bitmap == null) return null;

            return new BitmapDrawable(mainActivity.Resources, bitmap);
        }

        public static Color GetColorForContactThumbnails(long contactId)
        {
            Color[] thumbnailColors = BaseConstants.ThumbnailColors;
            // The id picks a palette entry by remainder, so a given contact always gets the same
            // color. For example, with an 8-color palette, id 21 takes index 5.
            long colorIndex = contactId % thumbnailColors.Length;
            return thumbnailColors[colorIndex];
        }

        public static void OrganizeGridLayoutColumns(this GridLayout gridLayout, int availableWidth, int columnWidth)
        {
            // Invalid input leaves the grid untouched.
            if (gridLayout == null || availableWidth <= 0 || columnWidth <= 0) { return; }

            // Calculate number of columns based on available width
            int newColumnCount = availableWidth / columnWidth;
            // For example, 1000 px of width with 300 px columns gives 3 columns. A width below one
            // column still yields 1.
            newColumnCount = Math.Max(1, newColumnCount); // Ensure at least one column

            if (newColumnCount == gridLayout.ColumnCount)
            {
                return;
            }

            // The count is raised before children are repositioned and lowered only afterwards.
            // This way the grid's column count always covers every column index being assigned.
            if (newColumnCount > gridLayout.ColumnCount)
            {
                gridLayout.ColumnCount = newColumnCount;
            }

            // Get the total number of child views
            int childCount = gridLayout.ChildCount;

            // Loop through each child view and set its grid position
            for (int i = 0; i < childCount; i++)
            {
                // Calculate row and column positions based on index
                int column = i % newColumnCount; // Column index
                // Children are laid out row-major by index. For example, with 3 columns, child 7
                // goes to row 2, column 1.
                int row = i / newColumnCount;    // Row index

                // Get the LayoutParams for the child view
                View child = gridLayout.GetChildAt(i);
                GridLayout.LayoutParams layoutParams = child.LayoutParameters as GridLayout.LayoutParams;

                // Update grid position for the child
                layoutParams.ColumnSpec = GridLayout.InvokeSpec(column);
                // The layout parameters are assumed to be GridLayout parameters.
                layoutParams.RowSpec = GridLayout.InvokeSpec(row);

                // Apply updated LayoutParams to the child
                child.LayoutParameters = layoutParams;
            }

            // Request layout update
            gridLayout.RequestLayout();
            // Applied last, for the case where the count shrinks.
            gridLayout.ColumnCount = newColumnCount;
        }

        public static void SetRoundedViewColorAndRadius(ViewGroup viewLayout, Color? color, int radius = -1, Color? strokeColor = null /*Stroke*/)
        {
            try
            {
                if (viewLayout == null)
                {
                    return;
                }

                // The shape is mutated so other views sharing the resource are not recolored. A
                // null color or a negative radius leaves that property as it was.
                GradientDrawable background = (GradientDrawable)viewLayout.Background.Mutate();
                if (color != null)
                {
                    background.SetColor(color.Value);
                }

                if (radius >= 0)
                {
                    background.SetCornerRadius(radius);
                }

                if (strokeColor != null)
                {
                    // A 2 px stroke is drawn in the given color. Without a stroke color, any
                    // earlier stroke is removed by setting its width to 0.
                    background.SetStroke(2, strokeColor.Value);
                }
                else
                {
                    background.SetStroke(0, Color.Transparent);
                }

                viewLayout.Background = background;
            }
            catch
            {
                // When the background is missing or is not a GradientDrawable, a flat color is
                // used instead, so rounding and stroke are lost.
                if (color != null)
                {
                    viewLayout?.SetBackgroundColor(color.Value);
                }
            }
        }

        public static void ShowConfirmationDialogForRestartingLauncher(MainActivityBase mainActivity, int messageResource)
        {
            // No cancel action is passed, so declining just closes the dialog.
            ShowDialogForConfirmation(mainActivity, () => { mainActivity.RestartLauncher(); }, null,
                Resource.String.power_menu_restartLauncher, messageResource,
                Resource.String.personalize_restartLauncherOkButtonText, Resource.String.personalize_restartLauncherCancelButtonText);
        }

        public static void ShowDialogForConfirmation(this MainActivityBase mainActivity, Action okAction, Action cancelAction, int titleResource, int messageResource,
                           int okButtonResource = 0, int cancelButtonResource = 0, string messageString = "")
        {
            try
            {
                string tag = "confirmationDialog_fragment";
                string title = mainActivity.GetString(titleResource);
                // A positive message resource takes precedence over messageString. Button
                // resources of 0 pass empty text to the dialog.
                string message = messageResource > 0 ? mainActivity.GetString(messageResource) : messageString;
                string okButton = okButtonResource > 0 ? mainActivity.GetString(okButtonResource) : string.Empty;
                string cancelButton = cancelButtonResource > 0 ? mainActivity.GetString(cancelButtonResource) : string.Empty;

                ConfirmationDialog newFragment = new ConfirmationDialog(title, message, okButton, cancelButton, okAction, cancelAction);
                
                try
                {
                    newFragment.Show(mainActivity.FragmentManager, tag);
                }
                catch
                {
                    // If the fragment cannot be shown, a plain AlertDialog is used instead. It has
                    // the same title, message and actions, but uses fixed yes and no labels in
                    // place of the custom button texts.
                    AlertDialog.Builder dialog = new AlertDialog.Builder(mainActivity);
                    dialog.SetTitle(titleResource);
                    dialog.SetMessage(message);
                    dialog.SetCancelable(true);
                    dialog.SetNegativeButton(Resource.String.no, (s, e) => { cancelAction?.Invoke(); });
                    dialog.SetPositiveButton(Resource.String.yes, (s, e) => { okAction?.Invoke(); });
                    AlertDialog alertDialog = dialog.Create();
                    BaseUtilities.ShowAlertDialog(alertDialog);
                }
            }
            catch
            {
                //no-op
            }
        }

        public static int GetSystemInt(MainActivityBase mainActivity, string sysetmSetingValue, int mode)
        {
            try
            {
                // Android returns mode when the setting does not exist. Any other exception gives
                // 0.
                return Android.Provider.Settings.System.GetInt(mainActivity.ContentResolver, sysetmSetingValue, mode);
            }
            catch
            {
                return 0;
            }
        }

        public static int GetSystemInt(MainActivityBase mainActivity, string sysetmSetingValue)
        {
            try
            {
                // Without a default, Android throws for a missing setting, and that case returns 0
                // here.
                return Android.Provider.Settings.System.GetInt(mainActivity.ContentResolver, sysetmSetingValue);
            }
            catch
            {
                return 0;
            }
        }

        public static int GetIconResourceForBatteryPercent()
        {
            BatteryState batteryState = BatteryState;

            // Charging or full always shows the charging glyph, whatever the level.
            bool isCharging = batteryState == BatteryState.Charging || batteryState == BatteryState.Full;
            int batteryCharge = BatteryCharge;

            if (isCharging) return Resource.String.icon_batteryCharging;
            // Below 5% shows a warning. After that each glyph covers a 10-point band. For example,
            // 47% falls under 55 and gives icon_battery_5, and 95% and above is full. The returned
            // value is a string resource holding an icon glyph.
            if (batteryCharge < 5) return Resource.String.icon_batteryWarning;
            else if (batteryCharge < 15) return Resource.String.icon_battery_1;
            else if (batteryCharge < 25) return Resource.String.icon_battery_2;
            else if (batteryCharge < 35) return Resource.String.icon_battery_3;
            else if (batteryCharge < 45) return Resource.String.icon_battery_4;
            else if (batteryCharge < 55) return Resource.String.icon_battery_5;
            else if (batteryCharge < 65) return Resource.String.icon_battery_6;
            else if (batteryCharge < 75) return Resource.String.icon_battery_7;
            else if (batteryCharge < 85) return Resource.String.icon_battery_8;
            else if (batteryCharge < 95) return Resource.String.icon_battery_9;
            else return Resource.String.icon_batteryFull;
        }

        public static string GetIconTextForWifiSignal(MainActivityBase mainActivity)
        {
            LauncherWifiService wifiService = mainActivity.LauncherWifiService;
            WifiSignalStrength wifiSignalStrength = WifiSignalStrength.NoSignal;

            try
            {
                if (wifiService != null)
                {
                    WifiNetwork wifiNetwork = wifiService.GetCurrentNetWork();
                    // No service, no current network, or a failed lookup all fall back to
                    // NoSignal.
                    wifiSignalStrength = wifiNetwork == null ? WifiSignalStrength.NoSignal : wifiNetwork.SignalStrength;
                }

            }
            catch { }

            return GetIconTextForWifiSignal(mainActivity, wifiSignalStrength);
        }

        public static string GetIconTextForWifiSignal(MainActivityBase mainActivity, WifiSignalStrength signalStrength)
        {
            // Good maps to icon_wifi_1, Medium to icon_wifi_2 and Week to icon_wifi_3. Any value
            // not listed is treated like NoSignal.
            int wifiStatus = signalStrength switch
            {
                WifiSignalStrength.AirplaneMode => Resource.String.icon_airplaneMode,
                WifiSignalStrength.Good => Resource.String.icon_wifi_1,
                WifiSignalStrength.Medium => Resource.String.icon_wifi_2,
                WifiSignalStrength.Week => Resource.String.icon_wifi_3,
                WifiSignalStrength.NoSignal => Resource.String.icon_wifi_warning,
                _ => Resource.String.icon_wifi_warning,
            };

            return mainActivity.GetString(wifiStatus);
        }

        public static int GetScreenBrightnessPercentage(MainActivityBase mainActivity)
        {
            try
            {
                int brightness = GetSystemInt(mainActivity, Android.Provider.Settings.System.ScreenBrightness);
                // The raw reading is passed to the settings before dividing, so the settings can
                // maintain the maximum used as the divisor.
                mainActivity.LauncherSettings.UpdateBrightnessMaxScore(brightness);
                // For example, a raw 128 with a maximum of 255 gives 50 after integer division. A
                // failure, including a zero maximum, returns 50 from the catch.
                int brightnessPercent = brightness * 100 / mainActivity.LauncherSettings.GetBrightnessMaxScore();
                return brightnessPercent;
            }
            catch
            {
                return 50;
            }
        }

        public static WifiSecurity IsSecure(string capabilities)
        {
            // Matching is by lower-cased substring on the capability text, so
            // "[WPA2-PSK-CCMP][ESS]" gives WPA. WPA and PSK are checked before WEP, and anything
            // else counts as open.
            capabilities = capabilities.ToLower();
            if (capabilities.Contains("wpa") || capabilities.Contains("psk"))
            {
                return WifiSecurity.WPA;
            }
            else if (capabilities.Contains("wep"))
            {
                return WifiSecurity.WEP;
            }

            return WifiSecurity.Open;
        }

        public static WifiSignalStrength GetSignalStrength(int rssi)
        {
            // For example, -85 gives Week and -80 gives Medium, because the comparison is strict.
            // -75 is Medium, and anything from -71 up, such as -60 or -40, is Good.
            if (rssi < -80) return WifiSignalStrength.Week;
            if (rssi < -71) return WifiSignalStrength.Medium;
            if (rssi < -55) return WifiSignalStrength.Good;
            return WifiSignalStrength.Good;
        }

        public static bool IsQualifiedForMotion(Point lastTouchLocation, Point currentTouchLocation, int distanceThresholdForMotion)
        {
            try
            {
                if (currentTouchLocation != null && lastTouchLocation != null)
                {
                    // Compares the Manhattan distance strictly against the threshold. For example,
                    // (10,10) to (15,18) moves 5 + 8 = 13, which exceeds a threshold of 12. A null
                    // point returns false.
                    return Math.Abs(currentTouchLocation.X - lastTouchLocation.X) + Math.Abs(currentTouchLocation.Y - lastTouchLocation.Y) > distanceThresholdForMotion;
                }
            }
            catch { }
            return false;
        }

        public static bool IsTimeWithinThreshold(this DateTime initialTime, int thresholdInMS = 500, bool isUtc = false)
        {
            TimeSpan timespan = new TimeSpan(0, 0, 0, 0, thresholdInMS);
            return IsTimeWithinThreshold(initialTime, timespan, isUtc);
        }

        public static bool IsTimeWithinThreshold(this DateTime initialTime, TimeSpan threshholdTimeSpan, bool isUtc = false)
        {
            DateTime currentTime = isUtc ? DateTime.UtcNow : DateTime.Now;
            TimeSpan timeDifference = currentTime - initialTime;
            // A future initialTime gives a negative difference and so also counts as within the
            // threshold. isUtc must match how initialTime was captured, or the local UTC offset
            // skews the result.
            bool timeDifferenceIsWithinThreshold = timeDifference < threshholdTimeSpan;
            return timeDifferenceIsWithinThreshold;
        }

        public static void ShowToast(this Context context, int stringResource, ToastLength duration = ToastLength.Long)
        {
            try
            {
                // A zero or negative resource id shows nothing.
                if (stringResource > 0 && context != null)
                {
                    ShowToast(context, context.GetString(stringResource), duration);
                }
            }
            catch { }
        }

        public static void ShowToast(this Context context, string message, ToastLength duration = ToastLength.Long)
        {
            try
            {
                // Empty or null messages show nothing, and failures, such as calls from a thread
                // without a looper, are swallowed.
                if (!string.IsNullOrEmpty(message))
                {
                    Toast toast = Toast.MakeText(context, message, duration);
                    toast.Show();
                }
            }
            catch { }
        }

        public static Rect ViewToRectangle(View view)
        {
            int x = (int)view.GetX();
            int y = (int)view.GetY();
            var redRectangle = new Rect();
            // GetDrawingRect reports the view's own coordinates, offset by its scroll position.
            view.GetDrawingRect(redRectangle);
            // An unscrolled rectangle starting at 0,0 is shifted to the view's position in its
            // parent. For example, a 200 by 50 view at (40,100) becomes 40,100 to 240,150.
            if (redRectangle.Left == 0 && redRectangle.Top == 0)
            {
                redRectangle.Left = x;
                redRectangle.Top = y;
                redRectangle.Right = x + redRectangle.Right;
                redRectangle.Bottom = y + redRectangle.Bottom;
            }

            return redRectangle;
        }

        public static void ShowSoftKeyboard(this MainActivityBase context, View view)
        {
            try
            {
                if (view != null && context != null)
                {
                    // The keyboard is requested only when the view actually takes focus.
                    if (view.RequestFocus())
                    {
                        InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                        inputMethodManager.ShowSoftInput(view, ShowFlags.Forced);
                    }
                }
            }
            catch { }
        }

        public static void HideSoftKeyboard(this MainActivityBase context, View view)
        {
            try
            {
                if (view != null && context != null)
                {
                    InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                    // Flag 0 hides the keyboard whatever way it was opened.
                    inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
                }
            }
            catch { }
            finally { context.FullScreenImmersive(); }
        }

        public static decimal GetLauncherCodeVersion(MainActivityBase mainActivity)
        {
            string codeVersion = mainActivity.ApplicationContext.PackageManager.GetPackageInfo(mainActivity.ApplicationContext.PackageName, 0).VersionName;
            // The version name is parsed as an en-US decimal with only a point allowed. For
            // example, "2.15" gives 2.15, while "2.1.3" fails and yields 0. As decimals, "2.10"
            // compares lower than "2.9".
            if (decimal.TryParse(codeVersion, NumberStyles.AllowDecimalPoint, new CultureInfo("en-US"), out decimal decimalValue))
            {
                return decimalValue;
            }
            return decimal.Zero;
        }

        public static Color AddAlphaToColor(Color color, int alphaNumber)
        {
            int red = color.R;
            int green = color.G;
            int blue = color.B;
            // The sum is clamped to 0 through 255 in GetHexColorStringFromRGBA, so a large shift
            // saturates instead of wrapping.
            int alpha = color.A + alphaNumber;

            return GetColorFromRGBA(red, green, blue, alpha);
        }

        public static Color ChangeColorWeight(this Color color, int colorWeight, bool byMultiplying = false)
        {
            // Multiplying treats the weight as a percentage, so R 200 at 50 becomes 100. Adding
            // shifts each channel, so R 250 plus 20 clamps to 255.
            int red = byMultiplying ? color.R * colorWeight / 100 : color.R + colorWeight;
            int green = byMultiplying ? color.G * colorWeight / 100 : color.G + colorWeight;
            int blue = byMultiplying ? color.B * colorWeight / 100 : color.B + colorWeight;

            //do not darken/brighten alpha.
            int alpha = color.A;
            return GetColorFromRGBA(red, green, blue, alpha);
        }

        public static Color GetColorFromRGBA(int red, int green, int blue, int alpha, bool skipAlpha = false)
        {
            try
            {
                string hexColor = GetHexColorStringFromRGBA(red, green, blue, alpha, skipAlpha);
                return Color.ParseColor(hexColor);
            }
            catch
            {
                // Because every channel is clamped first, this fallback covers only a parse
                // failure.
                return Color.DarkGray;
            }
        }

        public static string GetHexColorStringFromRGBA(int red, int green, int blue, int alpha, bool skipAlpha)
        {
            red = Math.Max(0, red);
            red = Math.Min(255, red);

            green = Math.Max(0, green);
            green = Math.Min(255, green);

            blue = Math.Max(0, blue);
            blue = Math.Min(255, blue);

            alpha = Math.Max(0, alpha);
            alpha = Math.Min(255, alpha);

            // Clamped values are written as two-digit hex, in #AARRGGBB order or as #RRGGBB when
            // alpha is skipped. For example, red 300, green -5, blue 16 and alpha 128 give
            // "#80FF0010".
            return skipAlpha ? $"#{red:X2}{green:X2}{blue:X2}" : $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";
        }

        public static string GetHexString(Color color, bool skipAlpha = true)
        {
            int red = color.R;
            int green = color.G;
            int blue = color.B;
            int alpha = color.A;
            // Skips alpha by default, giving "#RRGGBB".
            return GetHexColorStringFromRGBA(red, green, blue, alpha, skipAlpha);
        }

        public static string UpdateIconWithColor(int iconResource, string color)
        {
            string icon = MainActivityBase.MainActivityInstance.GetString(iconResource);
            // Inserting at the end appends a space and the color to the glyph text. The text comes
            // from the static main activity instance, so that must already exist.
            return icon.Insert(icon.Length, $" {color}");
        }

        public static MemoryDetails ConvertToMemoryDetails(int totalMemoryInMB, int availableMemoryInMB)
        {
            int takenMemory = totalMemoryInMB - availableMemoryInMB;
            // A total of 0 reports 100% taken. For example, 4096 MB total with 1024 MB free gives
            // 3072 MB taken and 75%.
            int percentTaken = totalMemoryInMB == 0 ? 100 : (takenMemory * 100 / totalMemoryInMB);

            // Above 1024 MB both figures are shown in GB with two decimals in the current culture,
            // such as "4.00 GB". Otherwise they are shown in whole MB.
            string totalGbMb = totalMemoryInMB > 1024 ? $"{totalMemoryInMB / 1024f:0.00} GB" : $"{totalMemoryInMB} MB";
            string availableGbMb = totalMemoryInMB > 1024 ? $"{availableMemoryInMB / 1024f:0.00} GB" : $"{availableMemoryInMB} MB";
            return new MemoryDetails { Available = availableGbMb, Total = totalGbMb, TotalInMB = totalMemoryInMB, AvailableInMB = availableMemoryInMB, FillPercentage = percentTaken };
        }

        public static void SendEmailForBenignException(this MainActivityBase mainActivity, Exception ex, string additionalMessageToLog)
        {
            string emailSubject = "Benign Exception report";
            SendEmailForException(mainActivity, emailSubject, ex, additionalMessageToLog, false);
        }

        public static void SendEmailForException(MainActivityBase mainActivity, string emailSubject, Exception ex, string additionalMessageToLog, bool secondAccount = false)
        {
            try
            {
                //Ex: Error in method exactMethodNameThatFailed. AdditionalMessage. Exception: {ex}
                StackTrace stackTrace = new StackTrace();
                // Frame 1 is the direct caller of this method, so the logged name is whichever
                // method called it directly.
                StackFrame stackFrame = stackTrace.GetFrame(1);
                string methodName = stackFrame.GetMethod().Name;
                string addiotionalMessage = !string.IsNullOrEmpty(additionalMessageToLog) ? $" Hint: {additionalMessageToLog}," : string.Empty;
                string exceptionMessageToLog = $"Method: {methodName},{addiotionalMessage} Error: {ex}";

                Log.Error(TAG, $"Error logging in SendEmailForException. Hint: '{exceptionMessageToLog}'. Exception: {ex}");

                // The send is started but not awaited, so delivery failures surface on the
                // returned task and are not caught here.
                SendgridEmailService.SendReportEmailAsync(mainActivity, emailSubject, exceptionMessageToLog, false, secondAccount);
            }
            catch { }
        }

        public static void SendEmailForInfo(MainActivityBase mainActivity, string emailSubject, string messageToLog, bool usePermanentKey = false, bool secondAccount = false)
        {
            try
            {
                // A null message becomes an empty string.
                string message = !string.IsNullOrEmpty(messageToLog) ? $"{messageToLog}" : string.Empty;

                SendgridEmailService.SendReportEmailAsync(mainActivity, emailSubject, message, usePermanentKey, secondAccount);
            }
            catch { }
        }

        public static async Task ShowPressEffectAsync(View button)
        {
            if (button == null) return;

            await semaphoreSlim.WaitAsync();

            try
            {
                // Raises alpha, waits about a millisecond and lowers it by the same amount, so the
                // background ends as it started unless clamping occurred.
                ModifyBackgroundColor(button, ViewState.Press);
                await Task.Delay(1);
                ModifyBackgroundColor(button, ViewState.Unpress);
            }
            catch { }
            finally { semaphoreSlim.Release(); }
        }

        /// <summary>
        /// Press and unpress, and made active and made inactive, shift alpha by equal and opposite
        /// amounts. They only cancel out when paired and when no clamping at 0 or 255 happened in
        /// between. Hover enter and hover exit use the same amounts as press and unpress.
        /// </summary>
        public static void ModifyBackgroundColor(this View view, ViewState viewState)
        {
            try
            {
                // Every case reads the view's current background color, so repeated calls stack on
                // whatever alpha the view already has.
                Color color = view.GetBackgroundColor();

                switch (viewState)
                {
                    case ViewState.Press:
                    case ViewState.HoverEnter:
                        Color newColor = AddAlphaToColor(color, BaseConstants.HoverAlpha);
                        view.SetBackgroundColor(newColor);
                        break;

                    case ViewState.ViewMadeActive:
                        newColor = AddAlphaToColor(color, BaseConstants.ActiveAlpha);
                        view.SetBackgroundColor(newColor);
                        break;

                    case ViewState.Unpress:
                    case ViewState.HoverExit:
                        newColor = AddAlphaToColor(color, -BaseConstants.HoverAlpha);
                        view.SetBackgroundColor(newColor);
                        break;

                    case ViewState.ViewMadeInactive:
                        newColor = AddAlphaToColor(color, -BaseConstants.ActiveAlpha);
                        view.SetBackgroundColor(newColor);
                        break;
                }
            }
            catch { }
        }

        public static Bitmap ConvertDrawableToBitmap(MainActivityBase mainActivity, Drawable drawable)
        {
            if (drawable is StateListDrawable stateListDrawable)
            {
                //Gets the drawable in Normal state
                Drawable normalStateDrawable = stateListDrawable.Current;
                // The drawable for the current state is cast to BitmapDrawable, so this branch
                // expects a bitmap in that state.
                return ((BitmapDrawable)normalStateDrawable).Bitmap;
            }

            if (drawable is BitmapDrawable bitmapDrawable)
            {
                return bitmapDrawable.Bitmap;
            }

            if (drawable is AdaptiveIconDrawable adaptiveIconDrawable)
            {
                // Adaptive icons have no backing bitmap, so one is rendered. Any other drawable
                // type returns null.
                return CreateBitmapFromAdaptiveIconDrawable(mainActivity, drawable);
            }

            return null;
        }

        public static string GetFolderAppBreadcrumbPath(MainActivityBase mainActivity, string label, bool appendToDesktopFolder)
        {
            string desktopFolderString = mainActivity.GetString(Resource.String.fileExplorer_desktopFolder);
            // For example, label "Games" becomes the desktop folder name, a slash, then "Games".
            return appendToDesktopFolder ? desktopFolderString + "/" + label : label;
        }

        private static Bitmap CreateBitmapFromAdaptiveIconDrawable(MainActivityBase mainActivity, Drawable drawable)
        {
            float adaptiveIconScaleFactor = 1;
            // A zero intrinsic size falls back to the device's default app size. Scaling by 1
            // leaves the size unchanged.
            int width = drawable.IntrinsicWidth == 0 ? mainActivity.DeviceConstants.AppDefaultSize : drawable.IntrinsicWidth;
            int height = drawable.IntrinsicHeight == 0 ? mainActivity.DeviceConstants.AppDefaultSize : drawable.IntrinsicHeight;
            Bitmap bitmap = Bitmap.CreateBitmap((int)(width * adaptiveIconScaleFactor), (int)(height * adaptiveIconScaleFactor), Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);

            // Setting the bounds to the canvas makes the icon fill the whole bitmap.
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return bitmap;
        }

        public static bool IsAppLayoutFrozen(MainActivityBase mainActivity)
        {
            if (mainActivity != null && mainActivity.LauncherSettings.FreezeAppLayout)
            {
                // The toast is shown as a side effect, so callers only need to stop when this
                // returns true.
                ShowToast(mainActivity, Resource.String.toast_message_layout_frozen, ToastLength.Short);
                return true;
            }

            return false;
        }

        public static void UninstallLauncher(MainActivityBase mainActivity)
        {
            // Device admin is disabled before the uninstall is requested, because Android does not
            // uninstall an app that is still an active device administrator.
            BaseUtilities.ShowDialogForConfirmation(mainActivity, () => { mainActivity.DeviceAdminService.DisableActiveAdmin(); mainActivity.AppService.UninstallApp(mainActivity.PackageName); }, null,
                Resource.String.power_menu_uninstallLauncher, Resource.String.power_menu_uninstallLauncherMessage,
                Resource.String.Ok, Resource.String.cancel);
        }

        public static bool IsDoNotDisturbModeOn(NotificationManager notificationManager)
        {
            // Priority and None both count as Do Not Disturb. Other filters, such as All or
            // Alarms, do not.
            bool isDoNotDisturbModeOn = notificationManager.CurrentInterruptionFilter == InterruptionFilter.Priority || notificationManager.CurrentInterruptionFilter == InterruptionFilter.None;
            return isDoNotDisturbModeOn;
        }

        public static void UpdateDoNotDisturbMode(this NotificationManager notificationManager, bool turnOnDoNotDisturb)
        {
            // Turning it on selects priority-only mode, and turning it off allows all
            // interruptions. Android requires notification policy access for this call.
            InterruptionFilter isDoNotDisturbMode = turnOnDoNotDisturb ? InterruptionFilter.Priority : InterruptionFilter.All;
            notificationManager.SetInterruptionFilter(isDoNotDisturbMode);
        }

        public static Bitmap RotateBitmap(this Bitmap source, float angle, bool recycleOriginalBitmap)
        {
            if (source == null || source.Width == 0 || source.Height == 0)
            {
                // Null or empty bitmaps are returned as they are.
                return source;
            }

            Matrix matrix = new Matrix();
            matrix.PostRotate(angle);
            Bitmap bitmap = Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
            // Recycling the original is opt-in. After it, the caller must use only the returned
            // bitmap.
            if (recycleOriginalBitmap) { source.Recycle(); }
            return bitmap;
        }

        public static Bitmap CreateScaledBitmapForAppIcon(MainActivityBase mainActivity, Bitmap bitmap, bool recycleOriginalBitmap)
        {
            bool recycleBitmap = false;
            try
            {
                int maxBitmapSize = mainActivity.DeviceConstants.AppMaxSize;

                int newHeight = 0;
                int newWidth = 0;

                int width = bitmap.Width;
                int height = bitmap.Height;

                // A zero dimension asks for a square at the maximum size. Square images take the
                // width branch.
                if (height == 0 || width == 0)
                {
                    newWidth = maxBitmapSize;
                    newHeight = maxBitmapSize;
                    recycleBitmap = true;
                }
                else if (height > width)
                {
                    if (maxBitmapSize < height)
                    {
                        recycleBitmap = true;
                        newHeight = maxBitmapSize;
                        // The longer side is capped at the maximum and the other side is scaled to
                        // keep the ratio. For example, with a maximum of 192, a 400 by 300 bitmap
                        // becomes 192 by 144. A bitmap already within the limit is returned
                        // unchanged.
                        newWidth = (maxBitmapSize * width) / height;
                    }
                }
                else
                {
                    if (maxBitmapSize < width)
                    {
                        recycleBitmap = true;
                        newWidth = maxBitmapSize;
                        newHeight = (maxBitmapSize * height) / width;
                    }
                }

                return recycleBitmap ? Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, false) : bitmap;
            }
            finally
            {
                try
                {
                    // The source is recycled only when the caller allows it and a new scaled
                    // bitmap was made, so a bitmap that is returned unchanged is never recycled.
                    if (recycleOriginalBitmap && recycleBitmap)
                    {
                        bitmap.Recycle();
                    }
                }
                catch { }
            }
        }
    }
}
