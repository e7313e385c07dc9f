/*
 * Listens to the system notification stream and passes batches of changes to the main activity's
 * NotificationDataList. Qualifying posted and removed notifications are appended under a lock to a
 * shared list, and the first entry of a batch arms a WeakHandler. When DelayedCallback runs, it
 * swaps the list out, clears the collection flag and processes the copy on a background task. On
 * connecting, the active notifications are replayed through OnNotificationPosted so they follow
 * the same path. ConvertToNotificationData builds the launcher's NotificationData from a
 * StatusBarNotification, either in full or with only package and key.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media.Session;
using Android.OS;
using Android.Runtime;
using Android.Service.Notification;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    [Service(Label = "Notification Listener", Exported = true, Permission = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE")]
    [IntentFilter(new string[] { "android.service.notification.NotificationListenerService" })]
    public class LauncherNotificationListenerService : NotificationListenerService
    {
        private const string WhatsappPackage = "com.whatsapp";

        // Tag for every log line of this service.
        private static readonly string TAG = "TalmeRexWinX_" + nameof(LauncherNotificationListenerService);

        // Set only after the replay of active notifications in OnListenerConnected, and cleared in
        // OnDestroy.
        public static LauncherNotificationListenerService Instance { get; private set; }

        WeakHandler handler;

        // Static lock guarding notificationDataActionList and collectionStarted, shared by the
        // listener callbacks and DelayedCallback.
        private static readonly object lockObject = new object();

        // True from the first notification of a batch until DelayedCallback runs. While it is
        // true, new entries join the pending batch without rescheduling.
        private bool collectionStarted;

        // Package names are compared against these entries in full, ignoring case.
        private readonly string[] bannedList = new string[] { "android" };

        public override IBinder OnBind(Intent intent)
        {
            Log.Debug(TAG, "Inside OnBind");
            return base.OnBind(intent);
        }

        public override void OnListenerConnected()
        {
            Log.Debug(TAG, "Inside OnListenerConnected");
            // The handler must exist before PopulateNotifications runs, because replayed
            // notifications may arm it.
            InitializeRunnablesIfNull();
            base.OnListenerConnected();
            PopulateNotifications();
            // Instance is published only after the replay, so it is not visible while the initial
            // batch is being collected.
            Instance = this;
        }

        private void InitializeRunnablesIfNull()
        {
            if (handler == null)
            {
                Action callback = new Action(() => {
                    // The callback is bound to DelayedCallback of this instance.
                    DelayedCallback();
                });
                handler = new WeakHandler(callback);
            }
        }

        private void DelayedCallback()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<NotificationDataAndAction> tempActionList;
                    // Copying and clearing under the lock, then resetting collectionStarted, means
                    // the next notification to arrive starts a new batch with a new delay.
                    lock (lockObject)
                    {
                        notificationDataActionList ??= new List<NotificationDataAndAction>();
                        tempActionList = notificationDataActionList.ToList();
                        notificationDataActionList.Clear();
                        collectionStarted = false;
                    }
                    var mainActivityRef = MainActivityBase.MainActivityInstance;
                    // If the activity or its list is unavailable, the copied batch is dropped. An
                    // empty batch is also skipped.
                    if (mainActivityRef != null && mainActivityRef.NotificationDataList != null && tempActionList.Count > 0)
                    {
                        Log.Debug(TAG, $"DelayedCallback Count:{tempActionList.Count}");
                        mainActivityRef.NotificationDataList.ProcessNotificationDataInBackground(tempActionList);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, $"DelayedCallback. Exception: {ex}");
                }
            });
        }

        private void PopulateNotifications()
        {
            try
            {
                // A null array means nothing is replayed.
                StatusBarNotification[] statusBarNotifications = GetActiveNotifications();
                if (statusBarNotifications == null)
                {
                    return;
                }

                foreach (StatusBarNotification sbn in statusBarNotifications)
                {
                    OnNotificationPosted(sbn);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"PopulateNotifications. Exception: {ex}");
            }
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        public static NotificationData ConvertToNotificationData(StatusBarNotification sbn, bool leanConversion)
        {
            try
            {
                string packageName = GetPackageName(sbn);
                // The lean form skips reading extras and building bitmaps.
                if (leanConversion)
                {
                    return new NotificationData
                    {
                        PackageName = packageName,
                        Key = sbn.Key,
                    };
                }

                Bundle extras = sbn.Notification.Extras;
                int progress = extras.GetInt(Notification.ExtraProgress, 0);
                int progressMax = extras.GetInt(Notification.ExtraProgressMax, 0);
                bool progressIsIndeterminate = extras.GetBoolean(Notification.ExtraProgressIndeterminate, false);
                MediaSession.Token mediaSessionToken = (MediaSession.Token)extras.GetParcelable(Notification.ExtraMediaSession);

                string title = extras.Get(Notification.ExtraTitle)?.ToString();
                string subText = extras.Get(Notification.ExtraSubText)?.ToString();
                // Example: title "Chat" with subtext "Work" gives "Chat:Work". Equal values keep
                // the title alone, and a missing title takes the subtext.
                if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(subText) && title != subText)
                {
                    title = title + ":" + subText;
                }
                else if (string.IsNullOrEmpty(title))
                {
                    title = subText;
                }

                string text = extras.Get(Notification.ExtraText)?.ToString();
                string bigText = extras.Get(Notification.ExtraBigText)?.ToString();
                if (string.IsNullOrEmpty(text))
                {
                    // The big text is used only when the plain text is null or empty.
                    text = bigText;
                }

                var smallIcon = sbn.Notification.SmallIcon;
                // The small icon is tinted with the theme text color, using
                // MainActivityBase.MainActivityInstance as context.
                Bitmap smallBm = smallIcon != null ? NotificationItemControl.CreateColoredBitmap(MainActivityBase.MainActivityInstance, smallIcon, ThemeUtilities.MyTextColor, sbn.PackageName, 1) : null;
                
                // An attached picture takes precedence over the large icon as the large bitmap.
                Bitmap largeBm = (Bitmap)extras.Get(Notification.ExtraPicture);
                if (largeBm == null)
                {
                    Icon largeIcon = sbn.Notification.GetLargeIcon();
                    largeBm = largeIcon != null ? NotificationItemControl.CreateColoredBitmap(MainActivityBase.MainActivityInstance, largeIcon, null, sbn.PackageName) : null;
                }

                string content = sbn.Notification.TickerText?.ToString();
                PendingIntent contentIntent = sbn.Notification.ContentIntent;
                RemoteViews contentRemoteView = sbn.Notification.ContentView;
                // A notification with no ticker text, large bitmap, text, title or custom content
                // view yields null.
                if (string.IsNullOrEmpty(content) && largeBm == null && string.IsNullOrEmpty(text) && string.IsNullOrEmpty(title) && contentRemoteView == null)
                {
                    return null;
                }

                // Notification.When is used when it is positive; otherwise the post time is used.
                long when = sbn.Notification.When > 0 ? sbn.Notification.When : sbn.PostTime;
                return new NotificationData
                {
                    Category = sbn.Notification.Category,
                    Key = sbn.Key,
                    PackageName = packageName,
                    When = when,
                    Title = title,
                    Text = text,
                    Content = content,
                    SmallIcon = smallBm,
                    LargeIcon = largeBm,
                    Progress = progress,
                    ProgressMax = progressMax,
                    ProgressIsIndeterminate = progressIsIndeterminate,
                    IsOngoing = sbn.IsOngoing,
                    ContextualActions = sbn.Notification.Actions,
                    ContentIntent = contentIntent,
                    ContentRemoteView = contentRemoteView
                };
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"ConvertToNotificationData. Exception: {ex}");
                // Any failure during conversion is logged and yields null.
                return null;
            }
        }

        public override void OnNotificationPosted(StatusBarNotification sbn)
        {
            base.OnNotificationPosted(sbn);
            string packageName = GetPackageName(sbn);

            // Postings that do not qualify are ignored before the shared list is touched.
            if (NotificationNotQualified(packageName, sbn.Tag, false))
            {
                return;
            }

            AccumulateNotifications(sbn, NotificationAction.Posted);
        }


        public override void OnNotificationRemoved(StatusBarNotification sbn)
        {
            base.OnNotificationRemoved(sbn);
            string packageName = GetPackageName(sbn);

            try
            {
                // Removals pass forRemoving as true, so the WhatsApp null-tag rule does not apply
                // to them.
                if (NotificationNotQualified(packageName, sbn.Tag, true))
                {
                    return;
                }
                
                AccumulateNotifications(sbn, NotificationAction.Removed);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnNotificationRemoved. Exception: {ex}");
            }
        }

        private void AccumulateNotifications(StatusBarNotification sbn, NotificationAction notificationAction)
        {
            lock (lockObject)
            {
                if (!collectionStarted)
                {
                    collectionStarted = true;
                    InitializeRunnablesIfNull();
                    // Only the first entry of a batch schedules the callback, after
                    // BaseConstants.NOTIFICATIONS_AGGREGATION_TIME_MS. Later entries within that
                    // time join the same batch.
                    handler.PostDelayed(BaseConstants.NOTIFICATIONS_AGGREGATION_TIME_MS);
                }
                notificationDataActionList.Add(new NotificationDataAndAction { Sbn = sbn, NotificationAction = notificationAction });
            }
        }

        // Pending batch of posted and removed notifications in arrival order.
        // AccumulateNotifications fills it and DelayedCallback drains it.
        private List<NotificationDataAndAction> notificationDataActionList = new List<NotificationDataAndAction>();

        private bool NotificationNotQualified(string packageName, string tag, bool forRemoving)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                return true;
            }
            // WhatsApp postings with no tag are rejected, but removals with no tag pass. The match
            // is a case-insensitive substring test on the package name.
            if (packageName.Contains(WhatsappPackage, StringComparison.InvariantCultureIgnoreCase) && tag == null && !forRemoving)
            {
                return true;
            }
            return bannedList.Any(t => string.Compare(packageName, t, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private static string GetPackageName(StatusBarNotification sbn)
        {
            if (sbn == null)
                return string.Empty;

            try
            {
                string packageName = sbn.PackageName;
                int userId = sbn.UserId;
                // Notifications of other users get the user id appended, so user 10 gives
                // "com.example.app:10" and the same app in different profiles gets distinct names.
                // User 0 keeps the bare package name.
                if (userId > 0)
                {
                    packageName = $"{packageName}{':'}{userId}";
                }
                return packageName;
            }
            catch
            {
                // A failure reading the package or user yields an empty string, which
                // NotificationNotQualified rejects.
                return string.Empty;
            }
        }
    }
}
