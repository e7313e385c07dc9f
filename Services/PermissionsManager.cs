/*
 * Decides, for the launcher's main activity, whether a runtime permission or special system access
 * is in place, and starts the request or settings screen when it is not. Most public Check methods
 * pass into CheckPermission. It compares the device API level with a qualifying range and checks
 * the first permission. If that is not enough, it calls RequestPermissions, either directly or
 * after a justification dialog chosen by the request id. A false result means a request, dialog or
 * settings screen was started, and the real answer arrives later through the activity's permission
 * callback or when the user returns, so callers must check again. The Does...Exist methods only
 * ask the package manager whether an action resolves, and Dispose drops the activity reference.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Provider;
using Android.Telephony;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;

namespace Com.TalmeRex.Launcher.WinX.Services;

/// <summary>
/// Checks runtime permissions and the system settings screens the launcher depends on. Request ids
/// are passed to RequestPermissions, so results come back with the same ids.
/// </summary>
public class PermissionsManager : IDisposable
{
    /// <summary>
    /// Ids run from 101 to 119 and each is distinct. The activity gets the id back with the
    /// permission result, and GetJustificationMessageResourceId turns most ids into a dialog
    /// message, so a new id needs its own switch arm or it maps to -1.
    /// </summary>
    public const int LocationPermissionRequestIdFromLocationView = 101;
    public const int LocationPermissionRequestIdFromWifiView = 102;
    public const int LocationPermissionRequestIdFromCellInfoView = 103;
    public const int LocationPermissionRequestIdFromQuickActionView = 104;
    public const int LocationPermissionRequestIdFromVolumeView = 105;
    public const int DoNotDisturbPermissionRequestIdFromVolumeView = 106;
    public const int DoNotDisturbPermissionRequestId = 107;
    public const int CallPermissionRequestId = 108;
    public const int CameraPermissionRequestIdFromFlashlightQuickAction = 109;
    public const int StoragePermissionRequestIdFromFileExplorer = 110;
    public const int AccessMediaLocationPermissionRequestIdFromFileExplorer = 111;
    public const int StoragePermissionRequestIdFromMemoryView = 112;
    public const int StoragePermissionRequestId = 113;
    public const int ReadPhoneStatePermissionRequestIdFromCellView = 114;
    public const int StoragePermissionRequestIdToReadWallpaperThemeColor = 115;
    public const int WriteCalendarPermissionRequestIdFromTimeSettings = 116;
    public const int ContactReadPermissionRequestId = 117;
    public const int ContactWritePermissionRequestId = 118;
    /// <summary>
    /// This id is also mapped to a justification message, so the switch below must stay in step
    /// with it.
    /// </summary>
    private const int PostNotificationsPermissionRequestId = 119;


    /// <summary>
    /// Set in the constructor and cleared by Dispose. Every permission check, dialog, intent
    /// resolution and activity launch in this class goes through it.
    /// </summary>
    private MainActivityBase mainActivity;

    /// <summary>
    /// These arrays are passed to CheckPermission, so the first entry of each decides the result:
    /// fine location in LocationPermissions, write contacts in ContactsWritePermissions and write
    /// calendar in WriteCalendarPermissions.
    /// </summary>
    private readonly string[] LocationPermissions;
    private readonly string[] WriteStoragePermissions;
    private readonly string[] ManageExternalStoragePermissions;
    private readonly string[] PostNotificationsPermissions;
    private readonly string[] CallPermissions;
    private readonly string[] AccessMediaLocationPermissions;
    private readonly string[] ReadPhoneStatePermissions;
    private readonly string[] CameraPermissions;
    private readonly string[] ContactsWritePermissions;
    private readonly string[] WriteCalendarPermissions;
    private readonly string[] AccessNotificatonPermissions;
    /// <summary>
    /// Guards Dispose so the activity reference is released only on the first call.
    /// </summary>
    private bool disposedValue;

    public PermissionsManager(MainActivityBase mainActivity)
    {
        this.mainActivity = mainActivity;
        // Built once so the same Intent object is resolved by
        // DoesChangeLauncherIntentExistOnDevice and handed out through ChangeLauncherIntent for
        // callers to start.
        ChangeLauncherIntent = new Intent("android.settings.HOME_SETTINGS");
        LocationPermissions = new[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };
        WriteStoragePermissions = new[] { Manifest.Permission.WriteExternalStorage };
        ManageExternalStoragePermissions = new[] { "android.permission.MANAGE_EXTERNAL_STORAGE" };
        PostNotificationsPermissions = new[] { "android.permission.POST_NOTIFICATIONS" };
        CallPermissions = new[] { Manifest.Permission.CallPhone };
        // AccessMediaLocationPermissions holds the read external storage permission, and that is
        // exactly what CheckAccessMediaLocationPermission asks for.
        AccessMediaLocationPermissions = new[] { Manifest.Permission.ReadExternalStorage };
        ReadPhoneStatePermissions = new[] { Manifest.Permission.ReadPhoneState };
        CameraPermissions = new[] { Manifest.Permission.Camera };
        ContactsWritePermissions = new[] { Manifest.Permission.WriteContacts, Manifest.Permission.ReadContacts };
        WriteCalendarPermissions = new[] { Manifest.Permission.WriteCalendar, Manifest.Permission.ReadCalendar };
        AccessNotificatonPermissions = new[] { Manifest.Permission.AccessNotificationPolicy };
    }

    public Intent ChangeLauncherIntent { get; }


    /// <summary>
    /// API 33 and later only; earlier versions report it as granted.
    /// </summary>
    public bool CheckPostNotificationsPermissions()
    {
        // The id is private, so unlike most checks the caller cannot choose it; the result comes
        // back to the activity as 119.
        return CheckPermission(PostNotificationsPermissions, 
            qualifiedMinVersion: 33,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: PostNotificationsPermissionRequestId);
    }


    public bool CheckContactsWritePermission()
    {
        // Uses the fixed id 118, whose rationale dialog shows the read-contacts justification
        // shared with id 117; read contacts is requested together with write, but only write
        // contacts decides the result.
        return CheckPermission(ContactsWritePermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: ContactWritePermissionRequestId);
    }
    /// <summary>
    /// The caller's id decides both the justification text and the id the activity result carries;
    /// CallPermissionRequestId shows the call justification, while an unmapped id passes -1 as the
    /// message.
    /// </summary>
    public bool CheckPhoneCallPermission(int permisisonRequestId)
    {
        return CheckPermission(CallPermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: permisisonRequestId);
    }

    /// <summary>
    /// With CameraPermissionRequestIdFromFlashlightQuickAction the camera justification is shown
    /// when a rationale is due.
    /// </summary>
    public bool CheckCameraPermission(int permisisonRequestId)
    {
        return CheckPermission(CameraPermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: permisisonRequestId);
    }

    /// <summary>
    /// Defaults to id 116, which shows the read-calendar justification even though write calendar
    /// is the permission that decides the result.
    /// </summary>
    public bool CheckWriteCalendarPermission(int permisisonRequestId = WriteCalendarPermissionRequestIdFromTimeSettings)
    {
        return CheckPermission(
            WriteCalendarPermissions,
            qualifiedMinVersion : 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId : permisisonRequestId);
    }

    /// <summary>
    /// For example, on API 31 without the permission this requests it and returns false, while on
    /// API 33 it returns true without looking at the grant.
    /// </summary>
    public bool CheckAccessMediaLocationPermission(int permisisonRequestId)
    {
        // Only asked for on API levels 30 to 32; outside that range this returns true.
        return CheckPermission(
            AccessMediaLocationPermissions,
            qualifiedMinVersion: 30,
            qualifiedMaxVersionInclusive: 32,
            permisisonRequestId: permisisonRequestId);
    }

    public bool CheckReadPhoneStatePermission(int permisisonRequestId)
    {
        return CheckPermission(
            ReadPhoneStatePermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: permisisonRequestId);
    }

    /// <summary>
    /// Fine and coarse location are requested together, and each of the five location ids selects
    /// its own justification message.
    /// </summary>
    public bool CheckLocationPermission(int permisisonRequestId)
    {
        return CheckPermission(LocationPermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: permisisonRequestId);
    }

    /// <summary>
    /// Because &amp;&amp; short-circuits, the policy-access dialog appears only after the runtime
    /// permission is already granted; while that request is pending the caller gets false from the
    /// first check alone.
    /// </summary>
    public bool CheckDontDisurbPermission(int permisisonRequestId)
    {
        // This needs both the runtime permission and policy access from the notification manager.
        // The second check may show a dialog.
        return CheckPermission(AccessNotificatonPermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: -1,
            permisisonRequestId: permisisonRequestId)
            && mainActivity.PermissionsManager.DoNotDisturbPermissionsEnabled();
    }

    /// <summary>
    /// Opens the system write settings screen for this package when the permission is missing. Any
    /// exception counts as granted.
    /// </summary>
    public bool CheckSystemWritePermission()
    {
        try
        {
            // Write-settings access is granted from a settings screen, not through
            // RequestPermissions, so no request id or permission callback is involved here.
            if (!Settings.System.CanWrite(mainActivity))
            {
                // The resource string is used as a format with one argument, the quoted setting
                // name.
                var warning = string.Format(mainActivity.GetString(Resource.String.permissionErrorFormat), "'Write Settings'");
                BaseUtilities.ShowToast(mainActivity, warning, ToastLength.Long);
                // The package URI narrows the write-settings screen to this app's own entry.
                var writeIntent = new Intent("android.settings.action.MANAGE_WRITE_SETTINGS").SetData(IntentDataPackageFilter(mainActivity));
                mainActivity.TryStartActivity(writeIntent);
                return false;
            }

            return true;
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// Builds a package-scheme URI from the activity's package name, for example package: followed
    /// by the package name, which settings screens use to select one app.
    /// </summary>
    private static Android.Net.Uri IntentDataPackageFilter(MainActivityBase mainActivity)
    {
        return Android.Net.Uri.Parse("package:" + mainActivity.PackageName);
    }

    /// <summary>
    /// The legacy write permission applies only on API 23 to 29. The all-files check passes below
    /// API 30, so both must be true.
    /// </summary>
    public bool CheckWriteStoragePermission(int permisisonRequestId = StoragePermissionRequestId)
    {
        // On API 23 to 29 this legacy check decides, because the all-files check below returns
        // true there. On API 30 and later this returns true without a lookup.
        var exclusiveStorageWritePermission = CheckPermission(
            WriteStoragePermissions,
            qualifiedMinVersion: 23,
            qualifiedMaxVersionInclusive: 29,
            permisisonRequestId: permisisonRequestId);

        // Both checks always run, since neither is short-circuited, but on any one API level at
        // most one of them can start a request or screen: the first acts only on 23 to 29, the
        // second only from 30.
        var defaultStorageManagerPermission = CheckExternalStorageManagePemission();

        return exclusiveStorageWritePermission && defaultStorageManagerPermission;
    }

    /// <summary>
    /// On API 30 and later without all-files access, this opens the per-app settings screen. If
    /// that fails it falls back to the general list. It still returns false, so the caller has to
    /// check again after the user comes back.
    /// </summary>
    private bool CheckExternalStorageManagePemission()
    {
        // Below API 30 there is no all-files access to grant, so the check passes.
        if ((int)global::Android.OS.Build.VERSION.SdkInt < 30 || Android.OS.Environment.IsExternalStorageManager)
            return true;

        try
        {
            Android.Net.Uri myAppUri = Android.Net.Uri.Parse("package:" + mainActivity.PackageName);
            var intent = new Intent("android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION", myAppUri);
            // StartActivity is used here instead of TryStartActivity, so a failure to open the
            // per-app screen throws into the catch, which tries the general screen.
            mainActivity.StartActivity(intent);
        }
        catch
        {
            var intent = new Intent("android.settings.MANAGE_ALL_FILES_ACCESS_PERMISSION");
            mainActivity.TryStartActivity(intent);
        }

        return false;
    }

    public bool DoesWritePermissionIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.action.MANAGE_WRITE_SETTINGS");
    }

    public bool DoesMemoryCardSettingsIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.MEMORY_CARD_SETTINGS");
    }

    public bool DoesChangeLauncherIntentExistOnDevice()
    {
        return IsIntentCallableForDevice(ChangeLauncherIntent);
    }

    public bool DoesShowAlarmsIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.intent.action.SHOW_ALARMS");
    }

    public bool DoesDisplaySettingsIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.DISPLAY_SETTINGS");
    }

    public bool DoesNotificationListenerSettingsIntentExistOnDevice()
    {
        // Resolves the same action string as DoesNotificationListenerIntentExistOnDevice, so the
        // two methods always return the same value.
        return IsIntentCallableForDevice("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
    }

    public bool DoesLanguageSettingsIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.LOCALE_SETTINGS");
    }

    public bool DoesWirelessIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.WIRELESS_SETTINGS");
    }

    public bool DoesNotificationListenerIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
    }

    public bool DoesPickShortcutIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.intent.action.PICK_ACTIVITY");
    }

    public bool DoesPickWidgetIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.appwidget.action.APPWIDGET_PICK");
    }

    public bool DoesDoNotDisturbIntentExistOnDevice()
    {
        return IsIntentCallableForDevice("android.settings.NOTIFICATION_POLICY_ACCESS_SETTINGS");
    }

    /// <summary>
    /// Always false below API 28, whatever the device can resolve.
    /// </summary>
    public bool DoesDataUsageSettingsIntentExistOnDevice()
    {
        if ((int)global::Android.OS.Build.VERSION.SdkInt < 28)
            return false;

        return IsIntentCallableForDevice("android.settings.DATA_USAGE_SETTINGS");
    }

    public bool IsBluetoothFeatureAvailable()
    {
        // Reports only whether the device declares the feature, not whether it is switched on.
        return mainActivity.PackageManager.HasSystemFeature(PackageManager.FeatureBluetooth);
    }

    public bool IsTelephonyFeatureAvailable()
    {
        // Telephony also needs the wireless settings screen to resolve.
        return mainActivity.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony)
            && DoesWirelessIntentExistOnDevice();

    }

    public bool IsDeviceFoldable()
    {
        // Tests a vendor-defined feature name instead of a PackageManager constant, and returns
        // false on any device that does not declare it.
        return mainActivity.PackageManager.HasSystemFeature("com.microsoft.device.display.displaymask");
    }

    /// <summary>
    /// Any exception while resolving counts as not callable.
    /// </summary>
    public bool IsIntentCallableForDevice(Intent intent)
    {
        try
        {
            // ResolveActivity gives null when no activity on the device handles the intent, which
            // yields false.
            var component = intent.ResolveActivity(mainActivity.PackageManager);
            return component != null;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Wraps the action string in a new Intent with no data, so resolution depends on the action
    /// alone.
    /// </summary>
    private bool IsIntentCallableForDevice(string intentString)
    {
        var intent = new Intent(intentString);
        return IsIntentCallableForDevice(intent);
    }

    /// <summary>
    /// A max version of -1 or 0 means no upper bound. Only the first permission in the array is
    /// checked for grant and rationale, but the whole array is requested. A version outside the
    /// range counts as granted.
    /// </summary>
    private bool CheckPermission(string[] permissions, int qualifiedMinVersion, int qualifiedMaxVersionInclusive,
        int permisisonRequestId)
    {
        // Example: storage with min 23 and max 29 on API 31 fails the upper bound, so true is
        // returned without asking. With max -1 on API 34, only a granted first permission can give
        // true.
        if ((int)global::Android.OS.Build.VERSION.SdkInt < qualifiedMinVersion ||
            (qualifiedMaxVersionInclusive > 0
             && (int)global::Android.OS.Build.VERSION.SdkInt > qualifiedMaxVersionInclusive) ||
            mainActivity.CheckSelfPermission(permissions[0]) == Permission.Granted)
        {
            return true;
        }

        // When a rationale is due, the request is only made after the user confirms the
        // justification dialog. Either way this returns false at once, and the final result
        // arrives through the activity's permission callback.
        if (mainActivity.ShouldShowRequestPermissionRationale(permissions[0]))
        {
            // The confirm callback captures this call's array and id, so the later request uses
            // the same values, and the id also picks the message.
            BaseUtilities.ShowDialogForConfirmation(
                mainActivity,
                () =>
                {
                    RequestPermissionFromMainActivityBase(permissions, permisisonRequestId);
                },
                null,
                Resource.String.permission_manager_permission_required,
                GetJustificationMessageResourceId(permisisonRequestId),
                0,
                0,
                "");
            return false;
        }

        RequestPermissionFromMainActivityBase(permissions, permisisonRequestId);
        return false;
    }

    /// <summary>
    /// Several ids share a message: 110, 112 and 113 all show the same storage text, and 117 and
    /// 118 share the read-contacts text.
    /// </summary>
    private int GetJustificationMessageResourceId(int permissionRequestId)
    {
        // Ids not listed here map to -1.
        return permissionRequestId switch
        {
            LocationPermissionRequestIdFromLocationView => Resource.String.Permission_justification_location_from_locationView,
            LocationPermissionRequestIdFromWifiView => Resource.String.Permission_justification_location_from_wifiView,
            LocationPermissionRequestIdFromQuickActionView => Resource.String.Permission_justification_location_from_quickActionView,
            LocationPermissionRequestIdFromCellInfoView => Resource.String.Permission_justification_location_from_cellInfoView,
            LocationPermissionRequestIdFromVolumeView => Resource.String.Permission_justification_location_from_volumeView,
            DoNotDisturbPermissionRequestIdFromVolumeView => Resource.String.Permission_justification_doNotDisturb_from_volumeView,
            DoNotDisturbPermissionRequestId => Resource.String.Permission_justification_doNotDisturb,
            ReadPhoneStatePermissionRequestIdFromCellView => Resource.String.Permission_justification_readPhoneState_from_cellView,
            CallPermissionRequestId => Resource.String.permission_manager_callPermission_justification,
            CameraPermissionRequestIdFromFlashlightQuickAction => Resource.String.permission_manager_cameraPermission_justification,
            StoragePermissionRequestIdFromFileExplorer => Resource.String.permission_manager_storagePermission_justification,
            AccessMediaLocationPermissionRequestIdFromFileExplorer => Resource.String.permission_manager_accessMediaLocationPermission_justification,
            StoragePermissionRequestIdFromMemoryView => Resource.String.permission_manager_storagePermission_justification,
            StoragePermissionRequestId => Resource.String.permission_manager_storagePermission_justification,
            StoragePermissionRequestIdToReadWallpaperThemeColor => Resource.String.permission_manager_storagePermission_wallpaperThemeColorRead_justification,
            WriteCalendarPermissionRequestIdFromTimeSettings => Resource.String.permission_manager_readCalendarPermission_justification,
            ContactReadPermissionRequestId or
            ContactWritePermissionRequestId =>
            Resource.String.permission_manager_readContactsPermission_justification,
            PostNotificationsPermissionRequestId => Resource.String.permission_manager_postNotificationsPermission_justification,
            _ => -1,
        };
    }

    /// <summary>
    /// Called directly from CheckPermission or later from the confirmation dialog's action; in both
    /// cases the check that led here has already returned false.
    /// </summary>
    private void RequestPermissionFromMainActivityBase(string[] permissions, int requestCode)
    {
        try
        {
            // Asks for every permission in the array under one request code, which the activity
            // receives back with the results.
            mainActivity.RequestPermissions(permissions, requestCode);

        }
        catch (Exception e)
        {
            // A failed request is reported and not rethrown, so the caller only sees the false
            // already returned.
            BaseUtilities.SendEmailForBenignException(mainActivity, e, "Requesting permission=" + permissions[0]);
        }
    }
    public bool IsNotificationServiceTurnedOn()
    {
        // Matches by the class name alone inside the enabled listener list, not by the full
        // component name.
        var serviceName = nameof(LauncherNotificationListenerService);
        // A null setting counts as off, so the method returns false when no listener has been
        // enabled.
        var permissionList = Settings.Secure.GetString(mainActivity.ContentResolver, "enabled_notification_listeners");
        var value = permissionList != null && permissionList.Contains(serviceName);

        return value;
    }

    /// <summary>
    /// Returns true when the policy access screen cannot be resolved, or when any exception occurs.
    /// Returns false only after showing the dialog that leads to that screen.
    /// </summary>
    private bool DoNotDisturbPermissionsEnabled()
    {
        try
        {
            // When the policy access screen does not resolve, the check passes, so devices without
            // that screen are not held back by it.
            if (DoesDoNotDisturbIntentExistOnDevice())
            {
                var notificationManager = (NotificationManager)mainActivity.GetSystemService(Context.NotificationService);
                // Below API 23 the policy check is skipped and the method returns true.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 23 && !notificationManager.IsNotificationPolicyAccessGranted)
                {
                    BaseUtilities.ShowDialogForConfirmation(
                        mainActivity,
                        () =>
                        {
                            // Opens the general policy access list, not a screen for this package
                            // alone.
                            var intent = new Intent(Settings.ActionNotificationPolicyAccessSettings);
                            mainActivity.TryStartActivity(intent);
                        },
                        null,
                        Resource.String.permission_manager_permission_required,
                        GetJustificationMessageResourceId(DoNotDisturbPermissionRequestIdFromVolumeView),
                        0,
                        0,
                        "");
                    return false;
                }
            }


            return true;
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// Only the managed activity reference is released, and later calls find disposedValue set and
    /// do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Once this is cleared, any method that uses the activity throws, so the manager
                // cannot be used after Dispose.
                mainActivity = null;
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        // No finalizer is declared in this class, so suppressing finalization only matters for a
        // derived class that adds one.
        GC.SuppressFinalize(this);
    }
}
