/*
 * Keeps the launcher's notification state for each package, saves it as JSON through the local
 * storage service, and derives badge counts from it. GetInstance loads the saved instance and
 * attaches the activity and storage service, which the save and folder-badge paths rely on. Posted
 * and removed notifications arrive in batches through ProcessNotificationDataInBackground. They
 * are merged per package, saved once per batch, and announced through NotificationDataChangedAsync
 * with the names of the changed packages. Folder badge totals are cached in a dictionary that is
 * not persisted and sums the children's counts. Clearing also cancels the matching system
 * notifications through the listener service.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Service.Notification;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data.Settings
{
    public class NotificationSerializableData
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(NotificationSerializableData).Name;

        [JsonIgnore]
        private LocalStorageServiceBase? localStorageService;
        [JsonIgnore]
        private MainActivityBase? mainActivity;

        /// <summary>
        /// Raised by MarkNotificationsRead.
        /// </summary>
        public event EventHandler? NotificationsRead;
        /// <summary>
        /// Raised before data is cleared or removed, and after a batch when an instant refresh is
        /// asked for.
        /// </summary>
        public event EventHandler? UpdateNotificationPanel;
        /// <summary>
        /// Carries package names or folder ids whose badge data changed; the Task the handler
        /// returns is not awaited by the raising method.
        /// </summary>
        public event AppPackageListEventHandlerAsync? NotificationDataChangedAsync;

        /// <summary>
        /// Set to true by any posted notification and to false only by MarkNotificationsRead; it is
        /// saved with the rest of the data.
        /// </summary>
        [JsonProperty("unreadNotifications")]
        public bool UnreadNotifications { get; private set; }

        [JsonIgnore]
        public bool IsNotificationListEmpty => NotificationDictionary.Count == 0;

        /// <summary>
        /// Keyed by package name; each value holds that package's list of notifications.
        /// </summary>
        [JsonProperty("notificationDictionary")]
        public Dictionary<string, NotificationData> NotificationDictionary { get; set; }

        /// <summary>
        /// Not saved, so folder totals are rebuilt on demand after a load. Lookups that are not for
        /// folders also read it.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, int> FolderBadgeCountDictionary { get; set; } = new();


        /// <summary>
        /// Each access builds a new empty instance, with no storage service or activity attached.
        /// </summary>
        [JsonIgnore]
        public static NotificationSerializableData Default => new()
        {
            NotificationDictionary = new()
        };

        public delegate Task AppPackageListEventHandlerAsync(object sender, AppPackageListEventArgs e);

        public static NotificationSerializableData GetInstance(MainActivityBase mainActivity, LocalStorageServiceBase localStorageService)
        {
            var instance = localStorageService.LoadNotificationDataList();
            instance.localStorageService = localStorageService;
            instance.mainActivity = mainActivity;
            return instance;
        }

        /// <summary>
        /// Lookup order: a package with its own notifications returns their count. Otherwise, a
        /// folder id has its total computed and cached on the first request, and any other name
        /// only finds a cached value. Misses and exceptions give 0. Example: a folder whose
        /// children hold 2 and 3 notifications returns 5 on its first call and the cached 5 after
        /// that.
        /// </summary>
        public int GetBadgeCount(string packageName, bool isFolder = false)
        {
            try
            {
                if (NotificationDictionary.TryGetValue(packageName, out var packageNotificationData))
                {
                    return packageNotificationData.GetBadgeCount();
                }
                if (isFolder)
                {
                    if (!FolderBadgeCountDictionary.ContainsKey(packageName))
                    {
                        // Computed only when missing; a later change to a child's notifications
                        // needs another UpdateFolderBadgeCount call to refresh the cached total.
                        UpdateFolderBadgeCount(packageName);
                    }

                    if (FolderBadgeCountDictionary.TryGetValue(packageName, out var folderBadgeCount))
                    {
                        return folderBadgeCount;
                    }
                }
                else
                {
                    if (FolderBadgeCountDictionary.TryGetValue(packageName, out var appBadegCount))
                    {
                        return appBadegCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"GetBadgeCount. Exception: {ex}");
            }
            return 0;
        }

        /// <summary>
        /// Sums GetBadgeCount for each desktop app whose ParentId equals the folder's package name.
        /// Children are looked up as non-folders, so a nested folder adds its total only if that
        /// total is already cached.
        /// </summary>
        public void UpdateFolderBadgeCount(string folderId)
        {
            try
            {
                if (!string.IsNullOrEmpty(folderId) && mainActivity.AppService != null)
                {
                    var apps = mainActivity.AppService.GetDesktopApps();

                    var folder = apps.Find(t => t.PackageName == folderId);
                    if (folder == null)
                    {
                        // An id with no matching desktop app leaves the cache unchanged, so
                        // GetBadgeCount returns 0 for it.
                        return;
                    }

                    int badgeCount = 0;

                    apps.ForEach(t =>
                    {
                        if (t != null && t.ParentId == folder.PackageName)
                        {
                            badgeCount += GetBadgeCount(t.PackageName);
                        }
                    });

                    // Adds the total, or overwrites a stale one.
                    if (!FolderBadgeCountDictionary.TryAdd(key: folderId, value: badgeCount))
                    {
                        FolderBadgeCountDictionary[folderId] = badgeCount;
                    }

                    // Because GetBadgeCount calls this method on a cache miss, the first badge
                    // read for a folder also raises the change event.
                    InvokeNotificationDataListChangedEvent([folderId]);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"UpdateFolderBadgeCount. Exception: {ex}");
            }
        }


        private void ClearAllAndroidNotification()
        {
            try
            {
                LauncherNotificationListenerService.Instance?.CancelAllNotifications();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"ClearAllAndroidNotification. Exception: {ex}");
            }
        }

        /// <summary>
        /// Cancels the system notifications by their Key, and only while the listener service
        /// instance exists.
        /// </summary>
        private void ClearAndroidNotification(List<NotificationData> notifications)
        {
            try
            {
                if (LauncherNotificationListenerService.Instance != null)
                {
                    if (notifications != null && notifications.Count > 0)
                    {
                        var keys = notifications.Select(t => t.Key).ToArray();
                        LauncherNotificationListenerService.Instance.CancelNotifications(keys);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"ClearAndroidNotification. Exception: {ex}");
            }
        }

        /// <summary>
        /// Order matters: the panel is told first, and the keys are copied before Clear so
        /// listeners learn which packages lost their badges. The data is then saved and announced,
        /// and all system notifications are cancelled last.
        /// </summary>
        public void ClearNotificationDataList()
        {
            try
            {
                UpdateNotificationPanel?.Invoke(this, new EventArgs());
                var notificationKeys = NotificationDictionary.Keys.ToList();

                NotificationDictionary.Clear();

                localStorageService!.SaveNotificationDataList(this);

                InvokeNotificationDataListChangedEvent(notificationKeys);

                ClearAllAndroidNotification();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"ClearNotificationDataList. Exception: {ex}");
            }
        }

        public void RemoveNotificationData(string packageName)
        {
            try
            {

                if (string.IsNullOrEmpty(packageName))
                {
                    return;
                }
                // A package with no entry causes no save, no event and no cancellation.
                if (NotificationDictionary.TryGetValue(packageName, out var notifiactionDataValue))
                {
                    UpdateNotificationPanel?.Invoke(this, new EventArgs());

                    ClearAndroidNotification(notifiactionDataValue.Notifications);

                    NotificationDictionary.Remove(packageName);

                    localStorageService!.SaveNotificationDataList(this);

                    InvokeNotificationDataListChangedEvent([packageName]);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"RemoveNotificationData. Exception: {ex}");
            }
        }

        public void MarkNotificationsRead()
        {
            UnreadNotifications = false;
            InvokeNotificationsReadEvent();
        }

        /// <summary>
        /// Items without NotificationData are built from their status bar notification, marked as
        /// removed when the action is Removed. The whole batch is saved once. A null or empty batch
        /// is not saved and raises no change event, but it can still refresh the panel.
        /// </summary>
        internal void ProcessNotificationDataInBackground(List<NotificationDataAndAction> inputList, bool refreshNotificationPanelInstantly = false)
        {
            var changedPackageListSet = new HashSet<string>();

            if (inputList != null && inputList.Count > 0)
            {
                foreach (var item in inputList)
                {
                    var notificationData = item.NotificationData == null ? LauncherNotificationListenerService.ConvertToNotificationData(item.Sbn!, item.NotificationAction == NotificationAction.Removed) : item.NotificationData;

                    var packageName = AddNotificationDataPrivate(notificationData, item.NotificationAction);
                    if (!string.IsNullOrEmpty(packageName))
                    {
                        changedPackageListSet.Add(packageName);
                    }
                }

                localStorageService!.SaveNotificationDataList(this);
            }

            if (refreshNotificationPanelInstantly)
            {
                UpdateNotificationPanel?.Invoke(this, new EventArgs());
            }

             InvokeNotificationDataListChangedEvent(changedPackageListSet.ToList());

        }


        /// <summary>
        /// Posted: finds or creates the package's entry, drops any stored copy that
        /// RemoveDuplicateNotification matches, appends the new notification and marks data unread.
        /// Removed: a notification with no Key drops the whole package; with a Key only matching
        /// entries go, and the package is removed once empty. The package name is returned even
        /// when nothing matched, so it is still reported as changed. Null input or an exception
        /// returns null.
        /// </summary>
        private string? AddNotificationDataPrivate(NotificationData notificationData, NotificationAction action)
        {
            if (notificationData == null)
            {
                return null;
            }

            try
            {
                if (action == NotificationAction.Posted)
                {

                    NotificationData notificationDataValue;

                    if (NotificationDictionary.TryGetValue(notificationData.PackageName, out var value))
                    {
                        notificationDataValue = value;
                    }
                    else
                    {
                        notificationDataValue = new NotificationData();
                        NotificationDictionary.Add(notificationData.PackageName, notificationDataValue);
                    }

                    notificationDataValue.RemoveDuplicateNotification(notificationData, false);
                    notificationDataValue.AddNotificationData(notificationData);
                    UnreadNotifications = true;

                }
                else if (action == NotificationAction.Removed)
                {
                    if (NotificationDictionary.ContainsKey(notificationData.PackageName))
                    {
                        if (string.IsNullOrEmpty(notificationData.Key))
                        {
                            NotificationDictionary.Remove(notificationData.PackageName);
                        }
                        else
                        {
                            var notificationDataValue = NotificationDictionary[notificationData.PackageName];
                            notificationDataValue.RemoveDuplicateNotification(notificationData, true);

                            if (notificationDataValue.Notifications.Count == 0)
                            {
                                NotificationDictionary.Remove(notificationData.PackageName);
                            }
                        }
                    }
                }
                return notificationData.PackageName;
            }

            catch (Exception ex)
            {
                Log.Error(TAG, $"AddNotificationDataPrivate. Exception: {ex}");
                return null;
            }
        }

        public void InvokeNotificationDataListChangedEvent(List<string> changedPackageLists)
        {
            // Null or empty lists are dropped, so subscribers only hear of real changes.
            if (changedPackageLists == null || changedPackageLists.Count == 0)
            {
                return; 
            }
            NotificationDataChangedAsync?.Invoke(this, new AppPackageListEventArgs(changedPackageLists));
        }

        private void InvokeNotificationsReadEvent()
        {
            NotificationsRead?.Invoke(this, new EventArgs());
        }
    }
}
