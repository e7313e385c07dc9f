/*
 * Stores launcher state as JSON strings and string sets in the activity's private Android shared
 * preferences, and copies seven of those items to and from a backup folder on local storage or
 * OneDrive. A nested key table picks the preference key and backup file name for each item. When
 * the agnostic settings mark the front screen as independent, it adds a device-size suffix to some
 * keys and picks cover-screen file names for some backups, so reads and writes follow the screen
 * state at the moment of each call. Backup serializes the current in-memory state and writes one
 * file per item. Restore reads each file back, deserializes it, passes it through the same Save
 * methods the launcher uses at runtime, and restarts the launcher if any item was restored. The
 * loaders return null, defaults or repaired values when nothing is stored or the stored data is
 * malformed.
 */
using Android.Content;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    /// <summary>
    /// Concrete launchers derive from this class and supply only the default settings objects. The
    /// MainActivity reference must stay valid until Dispose, because nearly every member reads
    /// settings, resources or services through it.
    /// </summary>
    public abstract class LocalStorageServiceBase : IDisposable
    {
        /// <summary>
        /// Log tag used when saving the apps custom metadata fails.
        /// </summary>
        private static readonly string TAG = $"TalmeRexWinX_{nameof(LocalStorageServiceBase)}";

        /// <summary>
        /// Cleared in Dispose. Calls made after that fail when they dereference it.
        /// </summary>
        private MainActivityBase MainActivity { get; set; }

        /// <summary>
        /// The activity's private preferences file, obtained once in the constructor. Every read
        /// and write in this class goes through it.
        /// </summary>
        private readonly ISharedPreferences sharedPreferences;
        /// <summary>
        /// Resolves key and file names on every access, so a change to the fold or independence
        /// settings switches the storage slot without rebuilding this object.
        /// </summary>
        private readonly SettingKeys settingKeys;

        /// <summary>
        /// Set to true by LoadLauncherAgnosticSettings only when nothing deserializable was stored.
        /// Malformed data does not set it.
        /// </summary>
        protected bool newInstall;

        /// <summary>
        /// Activity.GetPreferences ties the preferences to this activity. SettingKeys is built last
        /// because its constructor reads a resource through the same activity.
        /// </summary>
        public LocalStorageServiceBase(MainActivityBase activity)
        {
            MainActivity = activity;
            sharedPreferences = MainActivity.GetPreferences(FileCreationMode.Private);
            settingKeys = new SettingKeys(MainActivity);
        }

        /// <summary>
        /// Booleans are stored as the string "True", so GetBool reads them back through
        /// Boolean.TryParse.
        /// </summary>
        private void SetBoolAsTrue(string key)
        {
            PutString(key, Boolean.TrueString);
        }

        /// <summary>
        /// Every scalar value in this class is written through here as a string. The final Commit
        /// writes synchronously, so a read made right after this call sees the new value.
        /// </summary>
        private void PutString(string key, string value)
        {
            var datastore_edit = sharedPreferences.Edit();
            datastore_edit.Remove(key);
            datastore_edit.Apply();
            datastore_edit.PutString(key, value);
            datastore_edit.Commit();
        }

        /// <summary>
        /// Removes nine keys, resolved for the current screen state, and applies the removal before
        /// restarting. With front-screen independence on, the suffixed keys of the other screen
        /// state are left in place. The device id, install time, crash message, recently used apps,
        /// recycle bin data, notification data and launcher-change flag are not removed.
        /// </summary>
        public void ResetSettings()
        {
            var datastore_edit = sharedPreferences.Edit();
            datastore_edit.Remove(settingKeys.DesktopAppsKey);
            datastore_edit.Remove(settingKeys.LauncherSettingsKey);
            datastore_edit.Remove(settingKeys.AgnosticSettingsKey);
            datastore_edit.Remove(settingKeys.PinnedAppsKey);
            datastore_edit.Remove(settingKeys.AppsCustomMetadataKey);
            datastore_edit.Remove(settingKeys.TiledAppsKey);
            datastore_edit.Remove(settingKeys.HiddenAppPackagesKey);
            datastore_edit.Remove(settingKeys.SavedToLocalStorageKey);
            datastore_edit.Remove(settingKeys.FeatureVersionKey);
            datastore_edit.Apply();

            MainActivity.RestartLauncher();
        }

        /// <summary>
        /// Validates the backup folder, then restores seven items in a fixed order while reporting
        /// progress from 11 to 88 percent. A final report of 100 comes from the finally block. The
        /// launcher restarts only if at least one item was restored.
        /// </summary>
        public async Task RestoreSettingsAsync(CancellationToken ct, string directoryPath, Action<int> restoreProgressHander)
        {
            if (!MainActivity.LauncherSettings.UseOneDriveForBackup)
            {
                // For local storage, nothing happens without write permission. The caller gets no
                // toast in that case, and no progress callback is invoked.
                if (!MainActivity.PermissionsManager.CheckWriteStoragePermission(PermissionsManager.StoragePermissionRequestId))
                    return;

                // A missing local folder produces a toast that names the folder in breadcrumb
                // form, and the method returns before any progress callback.
                var file = new Java.IO.File(directoryPath);
                if (!file.Exists())
                {
                    var friendlyDirName = MainActivity.FileExplorerService.GetBreadCrumbPathForSystemFolder(StorageMediaType.Files, directoryPath);
                    var message = string.Format(
                        MainActivity.GetString(Resource.String.personalize_launcherRestoreDirectoryNotFoundFormat),
                        friendlyDirName
                        );
                    BaseUtilities.ShowToast(MainActivity, message, ToastLength.Long);
                    return;
                }
            }
            else
            {
                // For OneDrive, a null result is treated as cancellation. The exception is thrown
                // before the try block, so it reaches the caller and no 100 percent callback is
                // sent.
                var existsResult = await MainActivity.OneDriveService.ExistsAsync(ct, directoryPath);
                if (existsResult == null) throw new OperationCanceledException();
                if (existsResult == false)
                {
                    var friendlyDirName = MainActivity.FileExplorerService.GetBreadCrumbPathForSystemFolder(StorageMediaType.OneDrive, directoryPath);
                    var message = string.Format(
                        MainActivity.GetString(Resource.String.personalize_launcherRestoreDirectoryNotFoundFormat),
                        friendlyDirName
                        );
                    BaseUtilities.ShowToast(MainActivity, message, ToastLength.Long);
                    return;
                }
            }

            // Kept outside the try block so that a restart still happens after later steps succeed
            // or fail quietly.
            bool toRestart = false;
            try
            {
                // Progress is computed as stepsDone * 100 / 9 in integer arithmetic, with
                // stepsDone incremented after each use. The eight reports are 11, 22, 33, 44, 55,
                // 66, 77 and 88, and the finally block adds 100.
                var stepsDone = 1;
                var totalSteps = 9;
                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                // Each call saves its item immediately on success, so a failure partway through
                // leaves the earlier items restored. File names come from settingKeys, so a
                // cover-screen restore reads the cover file variants of launcher settings, tiled,
                // pinned and desktop apps.
                bool success1 = await DeserializeObjectsAsync<LauncherSettings>(directoryPath, settingKeys.LauncherSettingsFileName, BackupType.LauncherSettings);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                bool success2 = await DeserializeObjectsAsync<List<App>>(directoryPath, settingKeys.TiledAppsFileName, BackupType.TiledApps);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                bool success3 = await DeserializeObjectsAsync<List<App>>(directoryPath, settingKeys.PinnedAppsFileName, BackupType.PinnedApps);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                bool success4 = await DeserializeObjectsAsync<List<DesktopApp>>(directoryPath, settingKeys.DesktopAppsFileName, BackupType.DesktopApps);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                bool success5 = await DeserializeObjectsAsync<HashSet<string>>(directoryPath, settingKeys.HiddenAppsFileName, BackupType.HiddenApps);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                bool success6 = await DeserializeObjectsAsync<AppsCustomMetadata>(directoryPath, settingKeys.AppsCustomMetadataFileName, BackupType.AppsMetadata);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                bool success7 = await DeserializeObjectsAsync<LauncherAgnosticSettings>(directoryPath, settingKeys.LauncherAgnosticSettingsFileName, BackupType.LauncherAgnosticSettings);

                restoreProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                // A restart is triggered if any single item was restored, not only when all of
                // them were.
                if (success1 || success2 || success3 || success4 || success5 || success6 || success7)
                {
                    toRestart = true;
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on success and on an exception caught inside the try block, so a progress
                // UI always reaches 100 once the folder check has passed.
                restoreProgressHander?.Invoke(100);
            }

            // The restart happens after progress reaches 100, so the handler sees completion
            // first.
            if (toRestart)
                MainActivity.RestartLauncher();
        }

        /// <summary>
        /// Reads one backup file, deserializes it as T and hands it to the Save method chosen by
        /// backupType. It returns true only when that save ran. T must match backupType, because
        /// the as-cast gives null for a mismatched pairing. Missing or empty content, a JSON error
        /// or an exception thrown by a save all return false.
        /// </summary>
        private async Task<bool> DeserializeObjectsAsync<T>(string dirPath, string fileName, WinX.Utility.BackupType backupType)
        {
            T deserializedObject = default(T);
            string filePath = Path.Combine(dirPath, fileName);

            string serializedData;
            // The backend is chosen by the current setting at call time, the same way the folder
            // check in RestoreSettingsAsync chooses it.
            if (!MainActivity.LauncherSettings.UseOneDriveForBackup)
                serializedData = FileUtilities.ReadFromFile(MainActivity, dirPath, fileName);
            else
                serializedData = await MainActivity.OneDriveService.ReadFileAsync(filePath);

            // An empty or null read means the file is absent or unreadable, and the method skips
            // straight to returning false.
            if (!String.IsNullOrEmpty(serializedData))
            {
                try
                {
                    deserializedObject = JsonConvert.DeserializeObject<T>(serializedData);
                    // The switch has a case for seven backup types. Any other value falls out of
                    // the switch and the method returns false.
                    switch (backupType)
                    {
                        case BackupType.LauncherSettings:
                            LauncherSettings launcherSettings = deserializedObject as LauncherSettings;
                            SaveSettings(launcherSettings);
                            return true;
                        case BackupType.LauncherAgnosticSettings:
                            LauncherAgnosticSettings launcherAgnosticSettings = deserializedObject as LauncherAgnosticSettings;
                            SaveSettings(launcherAgnosticSettings);
                            return true;
                        case BackupType.TiledApps:
                            List<App> tiledApps = deserializedObject as List<App>;
                            SaveTiledAppsToStorage(tiledApps);
                            return true;
                        case BackupType.PinnedApps:
                            List<App> pinnedApps = deserializedObject as List<App>;
                            SavePinnedAppsToStorage(pinnedApps);
                            return true;
                        case BackupType.DesktopApps:
                            List<DesktopApp> desktopApps = deserializedObject as List<DesktopApp>;
                            SaveDesktopAppsToStorage(desktopApps);
                            return true;
                        case BackupType.HiddenApps:
                            HashSet<string> hiddenApps = deserializedObject as HashSet<string>;
                            SaveHiddenAppsToStorage(hiddenApps);
                            return true;
                        case BackupType.AppsMetadata:
                            AppsCustomMetadata appsCustomMetadata = deserializedObject as AppsCustomMetadata;
                            SaveAppsCustomMetadataToStorage(appsCustomMetadata);
                            return true;
                    }
                }
                catch
                {
                }
            }
            // Reached when there is no data, when deserializing or saving threw, or when
            // backupType has no case.
            return false;
        }

        /// <summary>
        /// Writes one backup file to OneDrive or local storage, following the backup setting. For
        /// OneDrive, only a FileActionState.Succeeded result counts as success.
        /// </summary>
        private async Task<bool> WriteSettingsAsync(CancellationToken ct, string directory, string fileName, string content)
        {
            if (MainActivity.LauncherSettings.UseOneDriveForBackup)
            {
                // The string "replace" is passed to the upload call together with the content.
                var result = await MainActivity.OneDriveService.UploadToFileAsync(ct, directory, fileName, content, "replace");
                return result == FileActionState.Succeeded;
            }

            bool success = await FileUtilities.WriteToFileAsync(MainActivity, directory, fileName, content);
            return success;
        }
        /// <summary>
        /// Serializes seven in-memory or stored items and writes each to its own file in
        /// directoryPath, reporting 11 to 88 percent between steps and 100 at the end. It then
        /// refreshes the folder view and shows a full, partial or failure toast depending on how
        /// many writes succeeded. There is no catch block, so exceptions reach the caller after the
        /// final 100 percent report.
        /// </summary>
        public async Task BackupSettingsAsync(CancellationToken ct, string directoryPath, Action<int> backupProgressHander)
        {
            try
            {
                var stepsDone = 1;
                var totalSteps = 9;
                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                // Launcher settings, agnostic settings and the app lists come from live objects on
                // the activity. Hidden apps and custom metadata are read back from preferences
                // instead.
                var serializedSettings = JsonConvert.SerializeObject(MainActivity.LauncherSettings);
                var success1 = await WriteSettingsAsync(ct, directoryPath, settingKeys.LauncherSettingsFileName, serializedSettings);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                var serializedTiledApps = JsonConvert.SerializeObject(MainActivity.AppService.GetTiledApps());
                var success2 = await WriteSettingsAsync(ct, directoryPath, settingKeys.TiledAppsFileName, serializedTiledApps);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                var serializedPinnedApps = JsonConvert.SerializeObject(MainActivity.AppService.GetPinnedApps());
                var success3 = await WriteSettingsAsync(ct, directoryPath, settingKeys.PinnedAppsFileName, serializedPinnedApps);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                var serializedDesktopApps = JsonConvert.SerializeObject(MainActivity.AppService.GetDesktopApps());
                var success4 = await WriteSettingsAsync(ct, directoryPath, settingKeys.DesktopAppsFileName, serializedDesktopApps);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                var serializedHiddenApps = JsonConvert.SerializeObject(GetHiddenAppsFromStorage());
                var success5 = await WriteSettingsAsync(ct, directoryPath, settingKeys.HiddenAppsFileName, serializedHiddenApps);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                var serializedAppsCustomMetadata = JsonConvert.SerializeObject(GetAppsCustomMetadataFromStorage());
                var success6 = await WriteSettingsAsync(ct, directoryPath, settingKeys.AppsCustomMetadataFileName, serializedAppsCustomMetadata);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                var serializedAgnosticSettings = JsonConvert.SerializeObject(MainActivity.LauncherAgnosticSettings);
                var success7 = await WriteSettingsAsync(ct, directoryPath, settingKeys.LauncherAgnosticSettingsFileName, serializedAgnosticSettings);

                backupProgressHander?.Invoke((stepsDone++ * 100) / totalSteps);

                // The media type follows the same setting WriteSettingsAsync used. This keeps the
                // breadcrumb and the folder refresh on the backend that was written to.
                var mediaType = MainActivity.LauncherSettings.UseOneDriveForBackup ? StorageMediaType.OneDrive : StorageMediaType.Files;
                var friendlyDirName = MainActivity.FileExplorerService.GetBreadCrumbPathForSystemFolder(mediaType, directoryPath);
                // The folder view is refreshed even when every write failed.
                MainActivity.FileExplorerService.InvokeConventionalFolderUpdated(mediaType, raiseEvent: true);

                // If all seven writes succeeded, the backup-path message is shown. If at least one
                // succeeded, the partial message is shown. If none succeeded, a generic
                // action-failed toast is shown.
                if (success1 && success2 && success3 && success4 && success5 && success6 && success7)
                {
                    var message = string.Format(
                        MainActivity.GetString(Resource.String.personalize_launcherBackUpPathMessageFormat),
                        friendlyDirName
                        );
                    BaseUtilities.ShowToast(MainActivity, message, ToastLength.Long);
                }
                else if (success1 || success2 || success3 || success4 || success5 || success6 || success7)
                {
                    var message = string.Format(
                        MainActivity.GetString(Resource.String.personalize_launcherBackUpPartiallyMessageFormat),
                        friendlyDirName
                        );
                    BaseUtilities.ShowToast(MainActivity, message, ToastLength.Long);
                }
                else
                {
                    BaseUtilities.ShowToast(MainActivity, Resource.String.errorMessage_actionFailed, ToastLength.Long);
                }
            }
            finally
            {
                // Also runs when an exception escapes, so a progress UI is always completed.
                backupProgressHander?.Invoke(100);
            }
        }

        /// <summary>
        /// Set counterpart of PutString, ending with the same synchronous Commit.
        /// </summary>
        private void PutStringSet(string key, ICollection<string> value)
        {
            var datastore_edit = sharedPreferences.Edit();

            datastore_edit.Remove(key);
            datastore_edit.Apply();
            datastore_edit.PutStringSet(key, value);
            datastore_edit.Commit();
        }

        /// <summary>
        /// A missing key reads as an empty string, which fails TryParse, so missing or unparseable
        /// values give false. "True" and "true" both parse as true.
        /// </summary>
        private bool GetBool(string key)
        {
            if (Boolean.TryParse(GetString(key), out var result))
            {
                return result;
            }
            return false;
        }

        /// <summary>
        /// A missing or non-numeric value gives 0, which is also the value FeatureVersion reports
        /// when nothing was ever stored.
        /// </summary>
        private int GetInt(string key)
        {
            if (Int32.TryParse(GetString(key), out var result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Invariant culture keeps the stored digits parseable by Int32.TryParse whatever the
        /// device locale is.
        /// </summary>
        private void PutInt(string key, int value)
        {
            PutString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An empty string is the default, so callers cannot tell a missing key from an empty
        /// stored value.
        /// </summary>
        private string GetString(string key)
        {
            return sharedPreferences.GetString(key, String.Empty);
        }

        /// <summary>
        /// Returns null when the key is absent. The app loaders treat that as "no list saved".
        /// </summary>
        private ICollection<string> GetStringSet(string key)
        {
            return sharedPreferences.GetStringSet(key, null);
        }

        /// <summary>
        /// Maps each stored item to its preference key and backup file name. The constant values
        /// are the identifiers already written on devices, so changing one makes the existing data
        /// under it unreachable. Property names and stored strings differ: TiledAppsKey stores
        /// under "pinnedApps" and PinnedAppsKey under "pinnedToTaskBarApps".
        /// </summary>
        private class SettingKeys
        {
            MainActivityBase activity;
            const string appCrashMessageKey = "AppCrashMessage";
            /// <summary>
            /// Read once from an integer resource in the constructor and used as the suffix for
            /// per-screen keys.
            /// </summary>
            readonly int deviceSize;
            const string launcherChangeQuestionAskedKey = "LauncherChangeQuestionAsked";
            const string appsCustomMetadataKey = "appsCustomMetadata";
            const string savedToLocalStorageKey = "SavedToLocalStorage";
            const string desktopAppsKey = "desktopApps";
            const string tiledAppsKey = "pinnedApps";
            const string pinnedAppsKey = "pinnedToTaskBarApps";
            const string recentlyUsedAppsKey = "recentlyUsedApps";
            const string settingsKey = "settings";
            const string agnosticSettingsKey = "agnosticSettings";
            const string recycleBinDataKey = "recyclebinData";
            const string notificationDataKey = "notificationData";
            const string deviceIdentiferKey = "deviceId";
            const string timeOfInstallInUtcKey = "timeOfInstall";
            const string featureVersionKey = "featureVersionKey";
            const string hiddenAppPackagesKey = "hiddenAppPackages";

            /// <summary>
            /// Backup file names used when the cover screen is not active, or for items that have
            /// no cover variant.
            /// </summary>
            const string launcherAgnosticSettingsFileName = "A3EC4F2E.bk";
            const string launcherSettingsFileName = "D6ABF106.bk";
            const string tiledAppsFileName = "01288047.bk";
            const string pinnedAppsFileName = "40E91F64.bk";
            const string desktopAppsFileName = "7F8AD13D.bk";
            const string hiddenAppsFileName = "84DAEB41.bk";
            const string appsCustomMetadataFileName = "CB56C9B7.bk";

            /// <summary>
            /// Cover-screen variants exist only for launcher settings and tiled, pinned and desktop
            /// apps. Hidden apps, metadata and agnostic settings share one backup file in every
            /// screen state.
            /// </summary>
            const string launcherSettingsFileName_cover = "D6ABF106_cover.bk";
            const string tiledAppsFileName_cover = "01288047_cover.bk";
            const string pinnedAppsFileName_cover = "40E91F64_cover.bk";
            const string desktopAppsFileName_cover = "7F8AD13D_cover.bk";

            /// <summary>
            /// The activity reference lets IsIndependent and IsCoverScreen read the current
            /// agnostic settings on every property access.
            /// </summary>
            public SettingKeys(MainActivityBase mainActivity)
            {
                activity = mainActivity;
                deviceSize = activity.Resources.GetInteger(Resource.Integer.deviceSize);
            }

            /// <summary>
            /// These five keys become per-screen when independence is on. For example, with
            /// deviceSize 2, DesktopAppsKey becomes "desktopApps_2"; without independence it stays
            /// "desktopApps".
            /// </summary>
            public string SavedToLocalStorageKey { get => IsIndependent() ? $"{savedToLocalStorageKey}_{deviceSize}" : savedToLocalStorageKey; }
            public string DesktopAppsKey { get => IsIndependent() ? $"{desktopAppsKey}_{deviceSize}" : desktopAppsKey; }
            public string TiledAppsKey { get => IsIndependent() ? $"{tiledAppsKey}_{deviceSize}" : tiledAppsKey; }
            public string PinnedAppsKey { get => IsIndependent() ? $"{pinnedAppsKey}_{deviceSize}" : pinnedAppsKey; }
            public string LauncherSettingsKey { get => IsIndependent() ? $"{settingsKey}_{deviceSize}" : settingsKey; }
            /// <summary>
            /// The remaining keys are identical in every screen state, so that data is shared
            /// across screens.
            /// </summary>
            public string AppCrashMessageKey { get => appCrashMessageKey; }
            public string LauncherChangeQuestionAskedKey { get => launcherChangeQuestionAskedKey; }
            public string AppsCustomMetadataKey { get => appsCustomMetadataKey; }
            public string RecentlyUsedAppsKey { get => recentlyUsedAppsKey; }
            public string AgnosticSettingsKey { get => agnosticSettingsKey; }
            public string RecycleBinDataKey { get => recycleBinDataKey; }
            public string NotificationDataKey { get => notificationDataKey; }
            public string DeviceIdentiferKey { get => deviceIdentiferKey; }
            public string TimeOfInstallInUtcKey { get => timeOfInstallInUtcKey; }
            public string FeatureVersionKey { get => featureVersionKey; }
            public string HiddenAppPackagesKey { get => hiddenAppPackagesKey; }


            /// <summary>
            /// Cover file names are used only when IsCoverScreen holds, meaning independence is on
            /// and the fold status is Closed. An open folding device with independence on still
            /// uses the regular file names.
            /// </summary>
            public string LauncherSettingsFileName { get => IsCoverScreen() ? launcherSettingsFileName_cover : launcherSettingsFileName; }
            public string TiledAppsFileName { get => IsCoverScreen() ? tiledAppsFileName_cover : tiledAppsFileName; }
            public string PinnedAppsFileName { get => IsCoverScreen() ? pinnedAppsFileName_cover : pinnedAppsFileName; }
            public string DesktopAppsFileName { get => IsCoverScreen() ? desktopAppsFileName_cover : desktopAppsFileName; }
            public string LauncherAgnosticSettingsFileName { get => launcherAgnosticSettingsFileName; }
            public string HiddenAppsFileName { get => hiddenAppsFileName; }
            public string AppsCustomMetadataFileName { get => appsCustomMetadataFileName; }

            /// <summary>
            /// True only on a folding device that has front-screen independence enabled. Both
            /// values come from the agnostic settings, which are themselves stored under a
            /// non-suffixed key.
            /// </summary>
            bool IsIndependent()
            {
                var agnosticSettings = activity.LauncherAgnosticSettings;
                var result = agnosticSettings.IsFoldingDevice && agnosticSettings.EnableFrontScreenIndependence;
                return result;
            }

            /// <summary>
            /// Builds on IsIndependent, so the cover state can never apply to a device without
            /// independence.
            /// </summary>
            bool IsCoverScreen()
            {
                var agnosticSettings = activity.LauncherAgnosticSettings;
                var result = IsIndependent() && agnosticSettings.DeviceFoldStatusSetting == DeviceFoldStatus.Closed;
                return result;
            }
        }

        /// <summary>
        /// Each of these loaders returns null when no app list has ever been saved, or when the set
        /// is missing under its key.
        /// </summary>
        public IEnumerable<App> LoadTiledAppsFromStorage()
        {
            return LoadAppsFromStorage(settingKeys.TiledAppsKey);
        }

        public IEnumerable<App> LoadPinnedAppsFromStorage()
        {
            return LoadAppsFromStorage(settingKeys.PinnedAppsKey);
        }

        /// <summary>
        /// Recently used apps have no backup file and are not removed by ResetSettings.
        /// </summary>
        public IEnumerable<App> LoadRecentlyUsedAppsFromStorage()
        {
            return LoadAppsFromStorage(settingKeys.RecentlyUsedAppsKey);
        }

        /// <summary>
        /// Reads false until set. Assigning false has no effect, so once stored as true the flag
        /// stays true, and ResetSettings does not clear it.
        /// </summary>
        public bool AskedQuestionAboutLauncherChange
        {
            get
            {
                return GetBool(settingKeys.LauncherChangeQuestionAskedKey);
            }
            set
            {
                if (value) SetBoolAsTrue(settingKeys.LauncherChangeQuestionAskedKey);
            }
        }

        /// <summary>
        /// Generates the identifier lazily on first call and persists it, so later calls return the
        /// same value unless the stored string becomes empty.
        /// </summary>
        public string GetDeviceIdentifer()
        {
            string result = GetString(settingKeys.DeviceIdentiferKey);
            if (String.IsNullOrEmpty(result))
            {
                // Keeps only the first group of a hyphenated GUID string, which is 8 hexadecimal
                // characters.
                result = Guid.NewGuid().ToString().Split("-")[0];
                PutString(settingKeys.DeviceIdentiferKey, result);
            }
            return result;
        }

        /// <summary>
        /// Records the current UTC time on the first call, or whenever the stored value cannot be
        /// parsed, and returns that time. Later calls return the parsed stored value.
        /// </summary>
        public DateTime GetDateOfInstallInUtc()
        {
            try
            {
                string value = GetString(settingKeys.TimeOfInstallInUtcKey);
                // The value is written and parsed with invariant culture, and AssumeUniversal
                // treats a string without zone information as UTC.
                if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var result))
                {
                    var utcNow = DateTime.UtcNow;
                    PutString(settingKeys.TimeOfInstallInUtcKey, utcNow.ToString(CultureInfo.InvariantCulture));
                    return utcNow;
                }
                return result;
            }
            catch { }
            // Reached only if reading or writing threw. In that case the current time is returned
            // without being stored.
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Reads 0 when never written, because GetInt falls back to 0. ResetSettings removes the
        /// key, so the value returns to 0 after a reset.
        /// </summary>
        public int FeatureVersion { get => GetInt(settingKeys.FeatureVersionKey); set => PutInt(settingKeys.FeatureVersionKey, value); }

        /// <summary>
        /// Reads an empty string when nothing was stored. A null assignment is ignored, while an
        /// empty string is stored and effectively clears the message.
        /// </summary>
        public string AppCrashMessageFromLastRun
        {
            get
            {
                return GetString(settingKeys.AppCrashMessageKey);
            }
            set
            {
                if (value is not null)
                {
                    PutString(settingKeys.AppCrashMessageKey, value);
                }
            }
        }

        /// <summary>
        /// The SavedToLocalStorage flag gates all reads. It is set by SaveAppsToStorage and
        /// SaveDesktopAppsToStorage, and until one of them has run this returns null even if a set
        /// exists.
        /// </summary>
        IEnumerable<App> LoadAppsFromStorage(string appKey)
        {
            var savedToLocalStorage = GetBool(settingKeys.SavedToLocalStorageKey);

            if (!savedToLocalStorage) return null;

            // The set comes back unordered, so callers rely on the SortRank written during save to
            // restore the original order.
            var results = GetStringSet(appKey);

            List<App> deserializedApps = null;
            if (results != null)
            {
                deserializedApps = new List<App>();
                // A JSON entry that fails to deserialize is reported and skipped, so the returned
                // list can be shorter than the stored set.
                foreach (var result in results)
                {
                    try
                    {
                        var app = JsonConvert.DeserializeObject<App>(result);
                        deserializedApps.Add(app);
                    }
                    catch (Exception e)
                    {
                        BaseUtilities.SendEmailForBenignException(MainActivity, e, $"Loading Apps={appKey}");
                    }
                }
            }

            return deserializedApps;
        }

        /// <summary>
        /// Restore calls this and SavePinnedAppsToStorage with deserialized backup lists, which go
        /// through the same ranking as runtime saves.
        /// </summary>
        internal void SaveTiledAppsToStorage(List<App> apps)
        {
            SaveAppsToStorage(apps, settingKeys.TiledAppsKey);
        }

        internal void SavePinnedAppsToStorage(List<App> apps)
        {
            SaveAppsToStorage(apps, settingKeys.PinnedAppsKey);
        }

        internal void SaveRecentlyUsedAppsToStorage(List<App> apps)
        {
            SaveAppsToStorage(apps, settingKeys.RecentlyUsedAppsKey);
        }

        /// <summary>
        /// Stores each non-null app as its own JSON string in a string set. Each entry's SortRank
        /// records its list position, because sets do not keep order. Exceptions are swallowed, so
        /// a failure leaves no sign to the caller. A null list throws inside the try block and is
        /// swallowed the same way.
        /// </summary>
        private void SaveAppsToStorage(List<App> apps, string appKey)
        {
            try
            {
                // The flag is set before the list is written, so a failure later in this method
                // still leaves the loaders reading this key.
                SetBoolAsTrue(settingKeys.SavedToLocalStorageKey);

                var serializedContact = new List<string>();
                // Null entries are skipped without taking a rank. For example, [A, null, B] gives
                // A rank 0 and B rank 1.
                var j = 0;
                foreach (var app in apps)
                {
                    if (app != null)
                    {
                        // Mutates the caller's App objects. The rank also makes two otherwise
                        // identical apps serialize differently, so the set keeps both.
                        app.SortRank = j++;
                        serializedContact.Add(JsonConvert.SerializeObject(app));
                    }
                }

                // Replaces the whole set under the key. An empty list stores an empty set, which
                // loads as an empty list, not null.
                PutStringSet(appKey, serializedContact);
            }
            catch { }
        }

        /// <summary>
        /// Shared key, not per-screen. Serialization or write failures are logged with TAG and not
        /// rethrown.
        /// </summary>
        internal void SaveAppsCustomMetadataToStorage(AppsCustomMetadata appsCustomMetadata)
        {
            try
            {
                var serializedAppsCustomMetaData = JsonConvert.SerializeObject(appsCustomMetadata);
                PutString(settingKeys.AppsCustomMetadataKey, serializedAppsCustomMetaData);
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, $"{nameof(SaveAppsCustomMetadataToStorage)}. Exception: {e}");
            }
        }

        /// <summary>
        /// An empty stored string fails deserialization or yields null, and both lead to
        /// AppsCustomMetadata.Default. Only JsonReaderException is caught, so other JSON errors
        /// propagate to the caller.
        /// </summary>
        internal AppsCustomMetadata GetAppsCustomMetadataFromStorage()
        {
            AppsCustomMetadata appsCustomMetadata;
            var serializedAppsCustomMetaData = GetString(settingKeys.AppsCustomMetadataKey);
            try
            {
                appsCustomMetadata = JsonConvert.DeserializeObject<AppsCustomMetadata>(serializedAppsCustomMetaData);
                if (appsCustomMetadata == null)
                    appsCustomMetadata = AppsCustomMetadata.Default;
            }
            catch (JsonReaderException)
            {
                appsCustomMetadata = AppsCustomMetadata.Default;
            }
            return appsCustomMetadata;
        }
        /// <summary>
        /// Stores the package names directly as a string set, without a JSON wrapper.
        /// </summary>
        public void SaveHiddenAppsToStorage(HashSet<string> hiddenAppPackages)
        {
            PutStringSet(settingKeys.HiddenAppPackagesKey, hiddenAppPackages);
        }

        /// <summary>
        /// Always returns a new set the caller may modify. A missing key gives an empty set, never
        /// null.
        /// </summary>
        public HashSet<string> GetHiddenAppsFromStorage()
        {
            var serializedHiddenAppPackages = GetStringSet(settingKeys.HiddenAppPackagesKey);
            return serializedHiddenAppPackages == null
                ? new HashSet<string>() : new HashSet<string>(serializedHiddenAppPackages);
        }

        /// <summary>
        /// Unlike SaveAppsToStorage, this keeps null entries, assigns no SortRank and has no try
        /// block, so serialization or write exceptions reach the caller.
        /// </summary>
        public void SaveDesktopAppsToStorage(List<DesktopApp> desktopApps)
        {
            SetBoolAsTrue(settingKeys.SavedToLocalStorageKey);

            var serializedContact = new List<string>();
            foreach (var app in desktopApps)
            {
                serializedContact.Add(JsonConvert.SerializeObject(app));
            }

            PutStringSet(settingKeys.DesktopAppsKey, serializedContact);
        }

        /// <summary>
        /// Returns null when nothing was ever saved. Entries that fail to deserialize are reported
        /// and skipped.
        /// </summary>
        public List<DesktopApp> LoadDesktopAppsFromStorage()
        {
            var savedToLocalStorage = GetBool(settingKeys.SavedToLocalStorageKey);

            if (!savedToLocalStorage) return null;

            var results = GetStringSet(settingKeys.DesktopAppsKey);

            List<DesktopApp> deserializedApps = null;
            if (results != null)
            {
                deserializedApps = new List<DesktopApp>();
                foreach (var result in results)
                {
                    try
                    {
                        var app = JsonConvert.DeserializeObject<DesktopApp>(result);
                        // A span of 0 is repaired to 1 so every desktop item occupies at least one
                        // cell in each direction.
                        if (app.SpanX == 0)
                        {
                            app.SpanX = 1;
                        }
                        if (app.SpanY == 0)
                        {
                            app.SpanY = 1;
                        }
                        deserializedApps.Add(app);
                    }
                    catch (Exception e)
                    {
                        BaseUtilities.SendEmailForBenignException(MainActivity, e, $"Loading App={result}");
                    }
                }
            }

            return deserializedApps;
        }

        /// <summary>
        /// Stored under the per-screen launcher settings key, so with independence on each screen
        /// state keeps its own settings.
        /// </summary>
        public void SaveSettings(LauncherSettings settings)
        {
            var serializedContact = JsonConvert.SerializeObject(settings);
            PutString(settingKeys.LauncherSettingsKey, serializedContact);
        }

        /// <summary>
        /// The agnostic settings always use one shared key, because the key table itself reads them
        /// to decide which per-screen keys apply.
        /// </summary>
        public void SaveSettings(LauncherAgnosticSettings settings)
        {
            var serializedContact = JsonConvert.SerializeObject(settings);
            PutString(settingKeys.AgnosticSettingsKey, serializedContact);
        }

        /// <summary>
        /// Serialization or write failures are swallowed.
        /// </summary>
        public void SaveNotificationDataList(NotificationSerializableData notificationDataList)
        {
            try
            {
                var serializedContact = JsonConvert.SerializeObject(notificationDataList);
                PutString(settingKeys.NotificationDataKey, serializedContact);
            }
            catch { }
        }

        /// <summary>
        /// Missing or null data falls back to NotificationSerializableData.Default. Only
        /// JsonReaderException is caught; other deserialization errors propagate.
        /// </summary>
        public NotificationSerializableData LoadNotificationDataList()
        {
            var serializedNotification = GetString(settingKeys.NotificationDataKey);

            NotificationSerializableData notificationDataList;
            try
            {
                notificationDataList = JsonConvert.DeserializeObject<NotificationSerializableData>(serializedNotification);
                if (notificationDataList == null)
                    notificationDataList = NotificationSerializableData.Default;
            }
            catch (JsonReaderException)
            {
                notificationDataList = NotificationSerializableData.Default;
            }
            return notificationDataList;
        }

        /// <summary>
        /// No try block, so failures reach the caller. The loader below follows the same fallback
        /// rule as the notification loader.
        /// </summary>
        public void SaveRecycleBinMappingData(RecycleBinSerializableData mappingData)
        {
            var serializedData = JsonConvert.SerializeObject(mappingData);
            PutString(settingKeys.RecycleBinDataKey, serializedData);
        }

        public RecycleBinSerializableData LoadRecycleBinMappingData()
        {
            var serialized = GetString(settingKeys.RecycleBinDataKey);

            RecycleBinSerializableData recycleBinData;
            try
            {
                recycleBinData = JsonConvert.DeserializeObject<RecycleBinSerializableData>(serialized);
                if (recycleBinData == null)
                    recycleBinData = RecycleBinSerializableData.DefaultData;
            }
            catch (JsonReaderException)
            {
                recycleBinData = RecycleBinSerializableData.DefaultData;
            }
            return recycleBinData;
        }

        /// <summary>
        /// Falls back to DefaultLauncherAgnosticSettings when nothing usable is stored, then fills
        /// in an empty profile name from resources.
        /// </summary>
        public LauncherAgnosticSettings LoadLauncherAgnosticSettings()
        {
            var serialisedAgnosticSettings = GetString(settingKeys.AgnosticSettingsKey);

            LauncherAgnosticSettings launcherSettings;
            try
            {
                launcherSettings = JsonConvert.DeserializeObject<LauncherAgnosticSettings>(serialisedAgnosticSettings);
                // A null result means nothing was stored, and this is the only path that marks the
                // run as a new install.
                if (launcherSettings == null)
                {
                    launcherSettings = DefaultLauncherAgnosticSettings;
                    newInstall = true;
                }
            }
            catch (JsonReaderException)
            {
                launcherSettings = DefaultLauncherAgnosticSettings;
            }

            // Also applies to the default object, so a fresh install gets the localized default
            // user name.
            if (String.IsNullOrEmpty(launcherSettings.UserProfileName))
            {
                launcherSettings.UserProfileName = MainActivity.GetString(Resource.String.personalize_userNameDefault);
            }

            return launcherSettings;
        }

        /// <summary>
        /// Loads the per-screen launcher settings, falling back to the subclass default, then
        /// repairs each field that is zero, out of range or null. The repaired object is returned
        /// but not saved back, so the same repairs run on every load.
        /// </summary>
        public LauncherSettings LoadLauncherSettings()
        {
            var serialized = GetString(settingKeys.LauncherSettingsKey);

            LauncherSettings launcherSettings;
            try
            {
                launcherSettings = JsonConvert.DeserializeObject<LauncherSettings>(serialized);
                if (launcherSettings == null)
                    launcherSettings = DefaultLauncherSettings;
            }
            catch (JsonReaderException)
            {
                launcherSettings = DefaultLauncherSettings;
            }

            // The grid bounds come from integer resources, so they can differ per device
            // configuration.
            var gridMinCells = MainActivity.Resources.GetInteger(Resource.Integer.personalize_gridMinCells);
            var gridMaxCells = MainActivity.Resources.GetInteger(Resource.Integer.personalize_gridMaxCells);

            // Out-of-range column counts reset to gridMinCells + 1 and row counts to gridMinCells
            // + 2. For example, if gridMinCells were 3 and gridMaxCells 8, a stored CellsCountX of
            // 12 would become 4 and a CellsCountY of 0 would become 5.
            if (launcherSettings.CellsCountX < gridMinCells || launcherSettings.CellsCountX > gridMaxCells)
            {
                launcherSettings.CellsCountX = gridMinCells + 1;
            }

            if (launcherSettings.CellsCountY < gridMinCells || launcherSettings.CellsCountY > gridMaxCells)
            {
                launcherSettings.CellsCountY = gridMinCells + 2;
            }

            // This and the view sizes that follow use <= 0, so negative values are replaced as
            // well as zero.
            if (launcherSettings.FileExplorerGridViewColumnCount <= 0)
            {
                launcherSettings.FileExplorerGridViewColumnCount = 2;
            }

            if (launcherSettings.CalendarWidth <= 0)
            {
                launcherSettings.CalendarWidth = MainActivity.DeviceConstants.DefaultCalendarWidth;
            }

            if (launcherSettings.CalendarHeight <= 0)
            {
                launcherSettings.CalendarHeight = MainActivity.DeviceConstants.DefaultCalendarHeight;
            }

            if (launcherSettings.SearchViewHeight <= 0)
            {
                launcherSettings.SearchViewHeight = MainActivity.DeviceConstants.DefaultSearchViewHeight;
            }

            if (launcherSettings.SearchViewWidth <= 0)
            {
                launcherSettings.SearchViewWidth = MainActivity.DeviceConstants.DefaultSearchViewWidth;
            }

            if (launcherSettings.WidgetViewHeight <= 0)
            {
                launcherSettings.WidgetViewHeight = MainActivity.DeviceConstants.DefaultWidgetViewHeight;
            }

            if (launcherSettings.WidgetViewWidth <= 0)
            {
                launcherSettings.WidgetViewWidth = MainActivity.DeviceConstants.DefaultWidgetViewWidth;
            }

            if (launcherSettings.ContactsViewHeight <= 0)
            {
                launcherSettings.ContactsViewHeight = MainActivity.DeviceConstants.DefaultContactsViewHeight;
            }

            if (launcherSettings.ContactsViewWidth <= 0)
            {
                launcherSettings.ContactsViewWidth = MainActivity.DeviceConstants.DefaultContactsViewWidth;
            }

            if (launcherSettings.NotificationHeight <= 0)
            {
                launcherSettings.NotificationHeight = MainActivity.DeviceConstants.DefaultNotificationHeight;
            }

            // From here on, dimensions are replaced only when exactly 0, so a negative stored
            // value is kept.
            if (launcherSettings.TaskbarThickness == 0)
            {
                launcherSettings.TaskbarThickness = MainActivity.DeviceConstants.ButtonSize;
            }

            if (launcherSettings.StartViewHeight == 0)
            {
                launcherSettings.StartViewHeight = MainActivity.DeviceConstants.StartViewDefaultHeight;
            }

            if (launcherSettings.StartViewWidth == 0)
            {
                launcherSettings.StartViewWidth = MainActivity.DeviceConstants.StartViewDefaultWidth;
            }

            if (launcherSettings.StartViewWin11Height == 0)
            {
                launcherSettings.StartViewWin11Height = MainActivity.DeviceConstants.StartViewWin11DefaultHeight;
            }

            if (launcherSettings.StartViewWin11Width == 0)
            {
                launcherSettings.StartViewWin11Width = MainActivity.DeviceConstants.StartViewWin11DefaultWidth;
            }

            if (launcherSettings.ScreenInitialMargin == 0)
            {
                launcherSettings.ScreenInitialMargin = MainActivity.DeviceConstants.DefaultDesktopPadding;
            }

            if (launcherSettings.TileWidth == 0)
            {
                launcherSettings.TileWidth = MainActivity.DeviceConstants.TileControlTileWidth;
            }

            if (launcherSettings.TileWin11Width == 0)
            {
                launcherSettings.TileWin11Width = MainActivity.DeviceConstants.TileControlTileWidth;
            }

            if (launcherSettings.ProfilePicSize == 0)
            {
                launcherSettings.ProfilePicSize = MainActivity.DeviceConstants.DefaultProfilePicSize;
            }

            // Only an upper cap is applied here. A value below zero is left as stored.
            if (launcherSettings.TransparencyPercentage > MainActivity.DeviceConstants.MaxTransparencyPercentage)
            {
                launcherSettings.TransparencyPercentage = MainActivity.DeviceConstants.MaxTransparencyPercentage;
            }

            if (launcherSettings.CalendarAgendaViewSize == 0)
            {
                launcherSettings.CalendarAgendaViewSize = MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize;
            }

            // App Size
            if (launcherSettings.DesktopAppSize == 0)
            {
                launcherSettings.DesktopAppSize = MainActivity.DeviceConstants.AppDefaultSize;
            }
            else if (launcherSettings.DesktopAppSize < MainActivity.DeviceConstants.AppMinSize)
            {
                launcherSettings.DesktopAppSize = MainActivity.DeviceConstants.AppMinSize;
            }
            else if (launcherSettings.DesktopAppSize > MainActivity.DeviceConstants.AppMaxSize)
            {
                launcherSettings.DesktopAppSize = MainActivity.DeviceConstants.AppMaxSize;
            }

            // Same rule as the desktop app size just above. A value of 0 takes the default;
            // otherwise the value is clamped into the minimum and maximum, so a value just below
            // AppMinSize becomes AppMinSize rather than the default.
            if (launcherSettings.StartPanelAppSize == 0)
            {
                launcherSettings.StartPanelAppSize = MainActivity.DeviceConstants.AppDefaultSize;
            }
            else if (launcherSettings.StartPanelAppSize < MainActivity.DeviceConstants.AppMinSize)
            {
                launcherSettings.StartPanelAppSize = MainActivity.DeviceConstants.AppMinSize;
            }
            else if (launcherSettings.StartPanelAppSize > MainActivity.DeviceConstants.AppMaxSize)
            {
                launcherSettings.StartPanelAppSize = MainActivity.DeviceConstants.AppMaxSize;
            }

            // App Label Size
            if (launcherSettings.DesktopAppLabelSize == 0)
            {
                launcherSettings.DesktopAppLabelSize = MainActivity.DeviceConstants.AppLabelDefaultSize;
            }
            else if (launcherSettings.DesktopAppLabelSize < MainActivity.DeviceConstants.AppLabelMinSize)
            {
                launcherSettings.DesktopAppLabelSize = MainActivity.DeviceConstants.AppLabelMinSize;
            }
            else if (launcherSettings.DesktopAppLabelSize > MainActivity.DeviceConstants.AppLabelMaxSize)
            {
                launcherSettings.DesktopAppLabelSize = MainActivity.DeviceConstants.AppLabelMaxSize;
            }

            // Label sizes follow the same zero-default-then-clamp rule, with the label bounds.
            if (launcherSettings.StartPanelAppLabelSize == 0)
            {
                launcherSettings.StartPanelAppLabelSize = MainActivity.DeviceConstants.AppLabelDefaultSize;
            }
            else if (launcherSettings.StartPanelAppLabelSize < MainActivity.DeviceConstants.AppLabelMinSize)
            {
                launcherSettings.StartPanelAppLabelSize = MainActivity.DeviceConstants.AppLabelMinSize;
            }
            else if (launcherSettings.StartPanelAppLabelSize > MainActivity.DeviceConstants.AppLabelMaxSize)
            {
                launcherSettings.StartPanelAppLabelSize = MainActivity.DeviceConstants.AppLabelMaxSize;
            }

            // An out-of-range tile column count resets to the default, not to the nearest bound.
            if (launcherSettings.TiledAppsColumnsCount < MainActivity.DeviceConstants.PinnedAppsColumnsCountMin || launcherSettings.TiledAppsColumnsCount > MainActivity.DeviceConstants.PinnedAppsColumnsCountMax)
            {
                launcherSettings.TiledAppsColumnsCount = MainActivity.DeviceConstants.PinnedAppsColumnsCountDefault;
            }

            // Keeps the index valid for WallPaperDrawables. For example, with 10 drawables, an
            // index of 10 or -1 becomes 0.
            if (launcherSettings.WinXWallpaperIndex >= PersonalizeSettingsData.WallPaperDrawables.Count || launcherSettings.WinXWallpaperIndex < 0)
            {
                launcherSettings.WinXWallpaperIndex = 0;
            }

            // Hours outside 1 to 23 reset to 1. Both 24 and 0 become 1, while 23 is kept.
            if (launcherSettings.SlideshowTimerHours >= 24 || launcherSettings.SlideshowTimerHours < 1)
            {
                launcherSettings.SlideshowTimerHours = 1;
            }

            // A null list means the value was never stored, and it receives the default set of
            // quick action ids. An empty list is kept as it is.
            if (launcherSettings.SelectedQuickActions is null)
            {
                launcherSettings.SelectedQuickActions = new()
                {
                    1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 16
                };
            }

            // A null list receives five default gestures.
            if (launcherSettings.SelectedGestures is null)
            {
                launcherSettings.SelectedGestures = new()
                {
                    GestureAction.ShowStartPanel,
                    GestureAction.ShowQuickAction,
                    GestureAction.ToggleLeftAndRightTaskBars,
                    GestureAction.ToggleTopAndBottomTaskBars,
                    GestureAction.LockDevice,
                };
            }

            // Adds one LockDevice entry only. A list of 3 gestures ends with 4, and a list of 5 or
            // more is left alone.
            if (launcherSettings.SelectedGestures.Count < 5)
            {
                launcherSettings.SelectedGestures.Add(GestureAction.LockDevice);
            }

            // Guarantees non-null nested objects so callers can dereference them without null
            // checks.
            if (launcherSettings.LiveWallperSettings is null)
            {
                launcherSettings.LiveWallperSettings = new LiveWallperSettings();
            }

            if (launcherSettings.SelectedCalendars is null)
            {
                launcherSettings.SelectedCalendars = new();
            }
            
            // Theme Color
            try
            {
                // ParseColor succeeds for a color string, and the value is then kept. If parsing
                // throws, the value is treated as an index into the palette; a non-numeric value
                // parses as 0 and picks the first entry. For example, "3" becomes ThemeColors[3].
                var res = Android.Graphics.Color.ParseColor(launcherSettings.ThemeColor);
            }
            catch
            {
                Int32.TryParse(launcherSettings.ThemeColor, out var index);
                launcherSettings.ThemeColor = PersonalizeSettingsData.ThemeColors[index];
            }

            // Tiles Color
            try
            {
                // Tiles, badge and desktop colors follow the same rule as the theme color, each
                // using its own palette.
                var res = Android.Graphics.Color.ParseColor(launcherSettings.TilesColor);
            }
            catch
            {
                Int32.TryParse(launcherSettings.TilesColor, out var index);
                launcherSettings.TilesColor = PersonalizeSettingsData.TileColors[index];
            }

            // Badge Color
            try
            {
                var res = Android.Graphics.Color.ParseColor(launcherSettings.BadgeColor);
            }
            catch
            {
                Int32.TryParse(launcherSettings.BadgeColor, out var index);
                launcherSettings.BadgeColor = PersonalizeSettingsData.BadgeColors[index];
            }

            // Desktop Color
            try
            {
                var res = Android.Graphics.Color.ParseColor(launcherSettings.DesktopColor);
            }
            catch
            {
                Int32.TryParse(launcherSettings.DesktopColor, out var index);
                launcherSettings.DesktopColor = PersonalizeSettingsData.DesktopColors[index];
            }

            return launcherSettings;
        }

        /// <summary>
        /// Standard dispose pattern. Managed cleanup only drops the activity reference, and
        /// disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    MainActivity = null;
                }

                disposedValue = true;
            }
        }
        /// <summary>
        /// Subclasses supply these defaults. The loaders use them when nothing is stored or the
        /// stored JSON is malformed, and the loaders then modify the returned object in place.
        /// </summary>
        public abstract LauncherAgnosticSettings DefaultLauncherAgnosticSettings { get; }
        public abstract LauncherSettings DefaultLauncherSettings { get; }

        /// <summary>
        /// Guards Dispose(bool) so that its body runs only once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization, following the standard IDisposable
        /// pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
