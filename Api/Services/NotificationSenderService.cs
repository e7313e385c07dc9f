/*
 * Reads a JSON list of launcher notifications from a URL and posts each one the user has not yet
 * seen as an Android notification. DisplayNotificationsIfPendingAsync is the entry point: it skips
 * the fetch when the stored last-fetch time is too recent, and it calls TrySendingNotification for
 * each item whose Id is above the stored latest Id. The stored latest Id and the fetch time live
 * in the activity's LauncherAgnosticSettings. Failures are caught here and are never thrown to the
 * caller.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Api.Services
{
    public class NotificationSenderService : IDisposable
    {
        /// <summary>
        /// Fixed at false here. When true, the fetch interval is ignored, a fixed sample feed is
        /// read, settings are left unchanged and the first failure of each method is emailed.
        /// </summary>
        private readonly bool debugMode = false;

        private static readonly string ChannelId = "my_notification_channel";
        /// <summary>
        /// Every post uses this one Id, so each new notification replaces the one already shown
        /// rather than stacking.
        /// </summary>
        private static readonly int NotificationId = 100;

        private bool disposedValue;
        /// <summary>
        /// These counters cap each reporting email at one per instance of the service.
        /// </summary>
        private int trySendingNotificationFailCount = 0;
        private int displayNotificationsIfPendingFailCount = 0;
        private MainActivityBase mainActivity;
        private int displayNotificationsOnSuccessCount = 0;

        private static int NotificationIcon { get { return Resource.Drawable.launcherLogoTransparent; } }

        public NotificationSenderService(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        /// <summary>
        /// Returns true only once Notify has been reached. It returns false if post permission is
        /// missing or anything throws, and the caller advances the stored Id only on true.
        /// </summary>
        private bool TrySendingNotification(string title, string message)
        {
            try
            {
                if (!mainActivity.PermissionsManager.CheckPostNotificationsPermissions())
                {
                    return false;
                }

                NotificationManager? notificationManager = (NotificationManager)mainActivity.GetSystemService(Context.NotificationService);

                // Channels exist only from API 26. Creating a channel whose id already exists does
                // not add a second one, so repeating this on each send is harmless.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    NotificationChannel channel = new NotificationChannel(ChannelId, "My Notifications", NotificationImportance.Default)
                    {
                        Description = "General notifications"
                    };
                    notificationManager.CreateNotificationChannel(channel);
                }

                var notificationBuilder = new NotificationCompat.Builder(mainActivity, ChannelId).SetAutoCancel(false).SetContentTitle(title).SetContentText(message).SetSmallIcon(NotificationIcon);

                var intent = new Intent(mainActivity, typeof(MainActivityBase));
                // Request code 0 with UpdateCurrent makes every notification reuse one pending
                // intent that opens MainActivityBase. Immutable is required on newer Android
                // versions.
                var pendingIntent = PendingIntent.GetActivity(mainActivity, 0, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
                notificationBuilder.SetContentIntent(pendingIntent);

                notificationManager.Notify(NotificationId, notificationBuilder.Build());
                return true;
            }
            catch (Exception ex)
            {
                if (debugMode && trySendingNotificationFailCount < 1)
                {
                    BaseUtilities.SendEmailForBenignException(mainActivity, ex, "TrySendingNotification");
                    trySendingNotificationFailCount++;
                }
                return false;
            }
        }

        public async Task DisplayNotificationsIfPendingAsync(string LauncherNotificationsExternalUrl)
        {
            LauncherAgnosticSettings settings = mainActivity.LauncherAgnosticSettings;
            // A refresh is due only when the threshold check on the last fetch time fails, so most
            // calls return before any network work.
            bool isItTimeToRefersh = !BaseUtilities.IsTimeWithinThreshold(settings.LauncherNotificationsLastFetchedDateTimeUtc, BaseConstants.LAUNCHER_NOTIFICATIONS_FETCH_AFTER_MS, true);

            if (debugMode)
            {
                isItTimeToRefersh = true;
            }

            if (!isItTimeToRefersh)
            {
                return;
            }

            bool sendSuccessEmail = false;

            try
            {
                // Read once before the loop. With a stored value of 5 and feed Ids 4, 6 and 7,
                // item 4 is skipped and 6 and 7 are sent, because updates made inside the loop do
                // not change this comparison value.
                int currentLatestNotificationIdAlreadyDisplayed = settings.LatestNotificationId;

                if (debugMode)
                {
                    LauncherNotificationsExternalUrl = "https://notifications.example/launcherNotifications_sample.json";
                }

                LauncherNotificationsJsonData? launcherNotificationsJsonData = await BaseUtilities.ReadJsonFromServerAsync<LauncherNotificationsJsonData>(LauncherNotificationsExternalUrl);
                // A null feed, a null list or an empty list sends nothing, but the finally block
                // still records the fetch time.
                if (launcherNotificationsJsonData != null && launcherNotificationsJsonData.LauncherNotifications != null && launcherNotificationsJsonData.LauncherNotifications.Count > 0)
                {
                    sendSuccessEmail = launcherNotificationsJsonData.SendSuccessEmail;

                    foreach (var launcherNotification in launcherNotificationsJsonData.LauncherNotifications)
                    {
                        if (launcherNotification.Id > currentLatestNotificationIdAlreadyDisplayed)
                        {
                            var notificationSent = TrySendingNotification(launcherNotification.Title, launcherNotification.Message);
                            if (notificationSent && !debugMode)
                            {
                                settings.UpdateLatestNotificationIdSetting(launcherNotification.Id);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (debugMode && displayNotificationsIfPendingFailCount < 1)
                {
                    BaseUtilities.SendEmailForBenignException(mainActivity, ex, "DisplayNotificationsIfPending");
                    displayNotificationsIfPendingFailCount++;
                }
            }
            finally
            {
                // This sits in finally, so a failed or empty fetch also starts a new wait interval
                // before the next attempt.
                if (!debugMode)
                {
                    settings.UpdateLauncherNotificationsLastFetchedDateTimeUtcSetting(DateTime.UtcNow);
                }

                // The success email goes out only when the feed asked for it, and at most once per
                // instance.
                if (!debugMode & sendSuccessEmail && displayNotificationsOnSuccessCount < 1)
                {
                    BaseUtilities.SendEmailForInfo(mainActivity, "Read notification data Success", "DisplayNotificationsIfPendingAsync");
                    displayNotificationsOnSuccessCount++;
                }
            }
        }

        /// <summary>
        /// The disposing path drops the reference to the activity. disposedValue makes any later
        /// call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    mainActivity = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
