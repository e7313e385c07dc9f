/*
 * Renders one app's grouped notification summary inside a layout whose child views must already
 * exist, since the constructors inflate nothing and InitializeAsync only looks views up by id.
 * InitializeAsync clears and refills the header (icon, label, merged text, progress, remote view,
 * action buttons, large icon, time, badge), wires the expand and close buttons, then calls
 * ToggleView(false) to apply the current expanded state. Expanding builds one
 * NotificationItemRowControl per notification after the first in the summary, reusing the icon and
 * label cached here. The static helpers are shared with the row control. Close removes every
 * notification of the package, while a tap sends the content PendingIntent or launches the app.
 */
using AndroidX.Core.Graphics;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;
using System.Collections.Generic;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class NotificationItemControl : LinearLayout
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(NotificationItemControl).Name;
        /// <summary>
        /// Reads the shared static activity instance on every access rather than holding its own
        /// reference.
        /// </summary>
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        /// <summary>
        /// Set by InitializeAsync; PackageName and every handler dereference it, so they throw
        /// NullReferenceException if used before initialization.
        /// </summary>
        private NotificationData notificationDataSummary;
        /// <summary>
        /// Starts false and changes only when ToggleView is called with true.
        /// </summary>
        private bool expanded;


        LinearLayout childNotificationsContainer;
        private CustomFontTextView expandContractButton;
        private CustomFontTextView closeButton;
        /// <summary>
        /// Icon and label are cached by InitializeAsync so child rows built on each expand can
        /// reuse them without reloading the icon.
        /// </summary>
        Bitmap bitmapIcon;
        string appLabel;
        private bool isAppHidden;
        bool isDisposed;

        public string PackageName { get => notificationDataSummary.PackageName; }
        public NotificationItemControl(Android.Content.Context context) : base(context)
        {
        }

        public NotificationItemControl(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NotificationItemControl(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected NotificationItemControl(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Removes all notification data for the package through the activity passed in, not the
        /// static instance.
        /// </summary>
        public void OnDismiss(MainActivityBase mainActivity)
        {
            mainActivity.NotificationDataList.RemoveNotificationData(notificationDataSummary.PackageName);
        }


        /// <summary>
        /// The press effect is awaited first so it plays before the data removal updates the list.
        /// </summary>
        private async void OnCloseButtonClickedAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            MainActivity.NotificationDataList.RemoveNotificationData(notificationDataSummary.PackageName);
        }

        private async void OnExpandContractButtonClickedAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            ToggleView(true);
        }

        public void NotificationItemControl_Click(object sender, EventArgs e)
        {
            OnNotificationClick(MainActivity, notificationDataSummary);
        }

        /// <summary>
        /// Falls back to launching the app when there is no content intent or sending it throws; a
        /// successful send also queues removal of this notification inside
        /// TryExecutingPendingIntent.
        /// </summary>
        public static void OnNotificationClick(MainActivityBase mainActivity, NotificationData notificationData)
        {
            if (notificationData.ContentIntent == null || !TryExecutingPendingIntent(mainActivity, notificationData.ContentIntent, notificationData))
            {
                mainActivity.AppService.LaunchApp(string.Empty, notificationData.PackageName);
            }
        }

        /// <summary>
        /// Every container and the content label are cleared first, so calling this again on a
        /// reused control does not keep the previous notification's views.
        /// </summary>
        public async Task InitializeAsync(NotificationData notificationDataSummary)
        {
            this.notificationDataSummary = notificationDataSummary;

            LinearLayout notificationFirstRow = FindViewById<LinearLayout>(Resource.Id.notificationFirstRow);
            childNotificationsContainer = FindViewById<LinearLayout>(Resource.Id.childNotificationsContainer);

            ImageView appIconView = FindViewById<ImageView>(Resource.Id.icon1);
            CustomFontTextView iconTextView = FindViewById<CustomFontTextView>(Resource.Id.iconText1);

            // Matches installed apps by package name only; the result is null when no installed
            // app matches, which drives the icon and label fallbacks below.
            AppUniqueInfo appUniqueInfo = new AppUniqueInfo(notificationDataSummary.PackageName, null, null);
            App appMatchingPackageName = AppServiceBase.FindUniqueItem(MainActivity.AppService.GetAllInstalledApps(), appUniqueInfo);
            isAppHidden = MainActivity.AppService.IsCurrentAppHidden(notificationDataSummary.PackageName);

            LinearLayout actionButtonsContainer = FindViewById<LinearLayout>(Resource.Id.actionButtonsContainer);
            actionButtonsContainer.RemoveAllViews();

            LinearLayout remoteViewContainer = FindViewById<LinearLayout>(Resource.Id.remoteViewContainer1);
            remoteViewContainer.RemoveAllViews();

            LinearLayout largeBitmapContainer = FindViewById<LinearLayout>(Resource.Id.largeBitmapContainer);
            largeBitmapContainer.RemoveAllViews();

            TextView contentLabel = FindViewById<TextView>(Resource.Id.contentLabel1);
            contentLabel.Text = string.Empty;

            if (!isAppHidden)
            {
                // Only non-hidden apps get a tap handler, so tapping a hidden app's header does
                // nothing.
                notificationFirstRow.Click += NotificationItemControl_Click;

                // The icon is loaded asynchronously only for a matched app; otherwise it stays
                // null and SetAppIcon can show only the notification's small icon.
                bitmapIcon = appMatchingPackageName != null ? BaseUtilities.ConvertDrawableToBitmap(MainActivity, await MainActivity.AppService.LoadIcon(appMatchingPackageName)) : null;

                if (appMatchingPackageName != null)
                {
                    appLabel = appMatchingPackageName.Label;
                }
                else
                {
                    // With no matching app the label is the last dotted segment of the package,
                    // for example "org.sample.reader" gives "reader".
                    var splitArray = notificationDataSummary.PackageName.Split('.');
                    appLabel = splitArray[splitArray.Length - 1];
                }

                SetAppIcon(appIconView, bitmapIcon, notificationDataSummary.SmallIcon);
                FindViewById<TextView>(Resource.Id.appNameLabel1).Text = appLabel;
                string content = GetContent(notificationDataSummary);
                contentLabel.Text = content;
                iconTextView.Visibility = ViewStates.Gone;

                // Only progress events touch the bar; for other notifications it keeps whatever
                // visibility the layout gives it.
                if (notificationDataSummary.IsProgressEvent)
                {
                    var progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                    progressBar.Visibility = ViewStates.Visible;
                    progressBar.Max = notificationDataSummary.ProgressMax;
                    progressBar.Progress = notificationDataSummary.Progress;
                    progressBar.Indeterminate = notificationDataSummary.ProgressIsIndeterminate;
                }

                ApplyRemoteViewToViewGroup(notificationDataSummary.ContentRemoteView, MainActivity, remoteViewContainer);
                AddContextualButtons(notificationDataSummary.ContextualActions, notificationDataSummary.PackageName, MainActivity, actionButtonsContainer);

                if (notificationDataSummary.LargeIcon != null)
                {
                    ImageView largeImageView = new ImageView(MainActivity);
                    largeImageView.SetScaleType(ImageView.ScaleType.FitXy);
                    largeImageView.SetImageBitmap(notificationDataSummary.LargeIcon);
                    largeImageView.SetPaddingRelative(MainActivity.DeviceConstants.ControlMargin, 0, 0, 0);
                    largeBitmapContainer.AddView(largeImageView);
                }
            }
            else
            {
                // Hidden apps show the text icon and a fixed label instead of the app icon, and
                // their content, remote view, actions and large icon stay empty.
                appIconView.Visibility = ViewStates.Gone;
                iconTextView.Visibility = ViewStates.Visible;

                appLabel = MainActivity.GetString(Resource.String.notification_hiddenApp);
                FindViewById<TextView>(Resource.Id.appNameLabel1).Text = appLabel;
            }
            // From here on runs for hidden and visible apps alike, so time, badge, expand and
            // close buttons are always set up.
            string format = "{1}";
            string displaybleDate = BaseUtilities.DisplayableDateLocalTime(MainActivity, notificationDataSummary.When, format);
            FindViewById<TextView>(Resource.Id.timeLabel1).Text = displaybleDate;
            LinearLayout badgeIcon = FindViewById<LinearLayout>(Resource.Id.badgeIcon1);
            BaseUtilities.SetBadgeColor(badgeIcon, ThemeUtilities.UnpressedButtonColor);
            FindViewById<TextView>(Resource.Id.badgeText1).Text = this.notificationDataSummary.GetBadgeCountText();
            expandContractButton = FindViewById<CustomFontTextView>(Resource.Id.expandContractButton1);
            // With a badge count of 0 or 1 there are no child rows to show, because expansion
            // skips the first notification, so the button is hidden.
            expandContractButton.Visibility = this.notificationDataSummary.GetBadgeCount() <= 1 ? ViewStates.Gone : ViewStates.Visible;
            BaseUtilities.ConfigureAsyncButtonHandlers(expandContractButton, OnExpandContractButtonClickedAsync);
            closeButton = FindViewById<CustomFontTextView>(Resource.Id.closeButton1);
            BaseUtilities.ConfigureAsyncButtonHandlers(closeButton, OnCloseButtonClickedAsync);
            // Passing false does not flip the state; it reapplies it, so a first call hides the
            // empty child container and sets the chevron, and a control already expanded rebuilds
            // its rows from the new data.
            ToggleView(false);
        }

        /// <summary>
        /// Does nothing when the package name is empty or there are no actions; actions whose
        /// button cannot be built return null and are skipped.
        /// </summary>
        public static void AddContextualButtons(IList<Android.App.Notification.Action> actions, string notificationPackageName, MainActivityBase mainActivity, ViewGroup parentViewGroup)
        {
            if (!string.IsNullOrEmpty(notificationPackageName) && actions != null && actions.Count > 0)
            {
                foreach (var action in actions)
                {
                    var actionButton = GenerateActionButton(mainActivity, action, notificationPackageName);
                    if (actionButton != null)
                    {
                        parentViewGroup.AddView(actionButton);
                    }
                }
            }
        }

        /// <summary>
        /// Inflates the app-supplied RemoteViews with the container as parent; any exception is
        /// swallowed and leaves the container empty.
        /// </summary>
        public static void ApplyRemoteViewToViewGroup(Android.Widget.RemoteViews remoteView, Context context, ViewGroup parentViewGroup)
        {
            if (remoteView != null)
            {
                try
                {
                    var remoteContainer = remoteView.Apply(context, parentViewGroup);
                    parentViewGroup.AddView(remoteContainer);
                }
                catch { }
            }
        }

        /// <summary>
        /// Inflates the shared action layout without a root, sets the title, tints the icon with
        /// the theme text color, and wires a tap that sends the action's intent without
        /// notification data, so the notification is not removed. Any exception returns null.
        /// </summary>
        public static ViewGroup GenerateActionButton(MainActivityBase MainActivity, Android.App.Notification.Action action, string packageName)
        {
            try
            {
                var actionIntent = action.ActionIntent;
                var actionButton = (ViewGroup)MainActivity.LayoutInflater.Inflate(Resource.Layout.notification_action, null);
                var actionButtonText = actionButton.FindViewById<TextView>(Resource.Id.action_text);
                if (actionButtonText != null)
                {
                    actionButtonText.Text = action.Title.ToString();
                    actionButtonText.SetTextColor(ThemeUtilities.MyTextColor);
                }
                Icon icon = action.Icon;
                var actionButtonIcon = actionButton.FindViewById<ImageView>(Resource.Id.action_image);
                if (actionButtonIcon != null)
                {
                    Bitmap coloredIcon = CreateColoredBitmap(MainActivity, action.Icon, ThemeUtilities.MyTextColor, packageName);
                    if (coloredIcon != null)
                    {
                        actionButtonIcon.SetImageBitmap(coloredIcon);
                    }
                }
                if (actionIntent != null)
                {
                    actionButton.Click += (s, e) => TryExecutingPendingIntent(MainActivity, actionIntent);
                }
                return actionButton;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns false only when sending throws; a null pendingIntent also yields true, so
        /// callers check for null themselves.
        /// </summary>
        static bool TryExecutingPendingIntent(MainActivityBase mainActivity, PendingIntent pendingIntent, NotificationData notificationData = null)
        {
            try
            {
                if(pendingIntent != null)
                {
                    Bundle bundle = null;
                    try
                    {
                        // The first send asks for background activity starts to be allowed; if
                        // building those options or sending with them throws, the intent is sent
                        // again without options.
                        bundle = ActivityOptions.MakeBasic().SetPendingIntentBackgroundActivityStartMode(BackgroundActivityStartMode.Allowed).ToBundle();
                        pendingIntent.Send(bundle);
                    }
                    catch
                    {
                        pendingIntent.Send();
                    }

                    // Only content-intent sends pass notification data, so only a tap on the
                    // notification itself queues its removal.
                    if (notificationData != null)
                    {
                        NotificationSerializableData notificationList = mainActivity.NotificationDataList;
                        notificationList.ProcessNotificationDataInBackground([new NotificationDataAndAction()
                        {
                            NotificationData = notificationData,
                            NotificationAction = NotificationAction.Removed
                        }],
                        true);
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The notification's small icon wins over the app icon; if the view is null or both
        /// bitmaps are null the view keeps whatever image it had.
        /// </summary>
        public static void SetAppIcon(ImageView appIconView, Bitmap appIconBitmap, Bitmap smallIcon)
        {
            try
            {
                if (appIconView == null || (smallIcon == null && appIconBitmap == null)) return;

                if (smallIcon != null)
                {
                    appIconView.SetImageBitmap(smallIcon);
                }
                else
                {
                    appIconView.SetImageBitmap(appIconBitmap);
                }
            }
            catch { }
        }

        /// <summary>
        /// The icon is loaded through a context for the posting package so its resources resolve.
        /// The bitmap size is the intrinsic size times scale, e.g. 48x48 at 1.5 gives 72x72. SrcIn
        /// keeps the icon's alpha shape and replaces its colors, and Mutate stops the tint reaching
        /// other users of the same drawable. Returns null for a null icon, a null drawable, or any
        /// exception, including a non-positive size from a drawable without intrinsic dimensions.
        /// </summary>
        public static Bitmap CreateColoredBitmap(MainActivityBase MainActivity, Android.Graphics.Drawables.Icon icon, Android.Graphics.Color? color, string notificationPackageName, double scale = 1.0)
        {
            try
            {
                if (icon == null) return null;

                var context = MainActivity.CreatePackageContext(notificationPackageName, PackageContextFlags.IgnoreSecurity);
                var drawable = icon.LoadDrawable(context);
                if (drawable != null)
                {
                    var width = (int)(drawable.IntrinsicWidth * scale);
                    var height = (int)(drawable.IntrinsicHeight * scale);
                    var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                    drawable.SetBounds(0, 0, width, height);
                    if (color != null)
                    {
                        drawable.Mutate().SetColorFilter(new PorterDuffColorFilter(color.Value, PorterDuff.Mode.SrcIn));
                    }
                    drawable.Draw(new Android.Graphics.Canvas(bitmap));
                    return bitmap;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Joins title, content and text with " : ", skipping a part whose punctuation-trimmed form
        /// already appears. Title "Meeting", Content "Room 4.", Text "Room 4" gives "Meeting : Room
        /// 4.", since "Room 4" is already contained. A part that trims to empty, such as "...", is
        /// always skipped because every string contains the empty string.
        /// </summary>
        public static string GetContent(NotificationData notificationData)
        {
            var content = string.Empty;
            if (!string.IsNullOrEmpty(notificationData.Title))
            {
                content = notificationData.Title;
            }
            if (!string.IsNullOrEmpty(notificationData.Content) && !content.Contains(notificationData.Content.Trim([',', '.', ':'])))
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content += " : ";
                }
                content += notificationData.Content;
            }
            if (!string.IsNullOrEmpty(notificationData.Text) && !content.Contains(notificationData.Text.Trim([',', '.', ':'])))
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content += " : ";
                }
                content += notificationData.Text;
            }
            return content;
        }

        /// <summary>
        /// Rebuilds the rows from scratch each time, skipping the first notification and adding one
        /// row per remaining entry with the cached icon, label and hidden flag. An empty label
        /// leaves the container empty, and an exception part-way keeps the rows added so far.
        /// </summary>
        private void InitializeChildNotificationsContainer(MainActivityBase MainActivity)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                childNotificationsContainer.RemoveAllViews();

                if (string.IsNullOrEmpty(appLabel))
                {
                    return;
                }

                bool isFirst = true;
                foreach (var notification in notificationDataSummary.Notifications)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        continue;
                    }
                    var notificationControl = new NotificationItemRowControl(MainActivity);
                    notificationControl.Initialize(notification, bitmapIcon, appLabel, isAppHidden);
                    childNotificationsContainer.AddView(notificationControl);
                }
            }
            catch { }
        }

        /// <summary>
        /// With toggle true the state flips; with false it is only reapplied. The chevron points
        /// down when expanded, otherwise left or right depending on layout direction. Collapsing
        /// removes the rows rather than just hiding them, so each expand reflects current data.
        /// </summary>
        public void ToggleView(bool toggle)
        {
            if (isDisposed)
            {
                return;
            }

            if (toggle)
            {
                expanded = !expanded;
            }
            // Throws InvalidCastException unless the control was created with a MainActivityBase
            // as its context.
            var _MainActivity = (MainActivityBase)Context;
            var viewVisibility = ViewStates.Visible;
            expandContractButton.Text = _MainActivity.GetString(expanded ?
                Resource.String.icon_cheveronDown : _MainActivity.DeviceConstants.IsRtl ?
                Resource.String.icon_chevronLeft : Resource.String.icon_chevronRight);
            int badgeText = expanded ? Resource.String.windowsView_shrink : Resource.String.windowsView_expand;
            try
            {
                // Wrapped in try so a failure setting the tooltip does not stop the container
                // update below.
                expandContractButton.TooltipText = MainActivity.GetString(badgeText);
            }
            catch { }
            if (expanded)
            {
                InitializeChildNotificationsContainer(_MainActivity);
            }
            else
            {
                childNotificationsContainer.RemoveAllViews();
                viewVisibility = ViewStates.Gone;
            }
            childNotificationsContainer.Visibility = viewVisibility;
        }

        /// <summary>
        /// Acts only when expanded, flipping the state back through ToggleView.
        /// </summary>
        public void Collapse()
        {
            if (isDisposed)
            {
                return;
            }

            if (!expanded)
            {
                return;
            }

            ToggleView(true);
        }

        /// <summary>
        /// A second call returns at once; the handlers are detached before their buttons are
        /// disposed, and the base dispose runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Remove event handlers
                BaseUtilities.RemoveButtonHandlers(expandContractButton, OnExpandContractButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(closeButton, OnCloseButtonClickedAsync);

                // Dispose of managed resources
                expandContractButton?.Dispose();
                closeButton?.Dispose();
            }
            isDisposed = true;
            base.Dispose(disposing); // Call the base class implementation
        }
    }
}
