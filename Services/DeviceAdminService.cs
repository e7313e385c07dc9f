/*
 * Wraps the device-admin API for the launcher. It looks up the system DevicePolicyManager and
 * names the DeviceAdmin receiver below as its admin component. It then uses that pair to check,
 * request or drop admin rights and to lock the screen. The receiver is declared to Android through
 * its attributes, which point to the policy list the admin requests.
 */
using Android.App;
using Android.App.Admin;
using Android.Content;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Services;

public class DeviceAdminService : IDisposable
{
    private MainActivityBase mainActivity;
    private DevicePolicyManager? devicePolicyManager;
    private readonly ComponentName compName;
    private bool disposedValue;

    public DeviceAdminService(MainActivityBase mainActivity)
    {
        this.mainActivity = mainActivity;
        devicePolicyManager = (DevicePolicyManager)this.mainActivity.GetSystemService(Context.DevicePolicyService);
        // Identifies the DeviceAdmin receiver. Every admin call passes it so the system knows
        // which admin is meant.
        compName = new ComponentName((Context)mainActivity, Java.Lang.Class.FromType(typeof(DeviceAdmin)));
    }

    public bool IsAdminActive() => devicePolicyManager.IsAdminActive(compName);

    /// <summary>
    /// Returns true at once when admin is already active. Otherwise it returns the outcome of
    /// launching the system's add-admin screen, not whether the user granted the rights.
    /// </summary>
    public bool EnableActiveAdmin()
    {
        if (!IsAdminActive())
        {
            Intent intent = new Intent(DevicePolicyManager.ActionAddDeviceAdmin);
            intent.PutExtra(DevicePolicyManager.ExtraDeviceAdmin,
                compName);
            intent.PutExtra(DevicePolicyManager.ExtraAddExplanation,
                "You should enable the app!");
            var result = mainActivity.TryStartActivityForResult(intent, ActivityRequestCodes.ADD_DEVICE_ADMIN, Resource.String.quick_action_errorMessage,
                "EnableDevice", false);

            return result;
        }

        return true;
    }

    public void DisableActiveAdmin()
    {
        try
        {
            // Any failure is swallowed, so the caller gets no sign of whether removal happened.
            if (IsAdminActive())
            {
                devicePolicyManager.RemoveActiveAdmin(compName);
            }
        }
        catch
        {

        }
    }

    public void LockDevice()
    {
        try
        {
            if (IsAdminActive())
            {
                devicePolicyManager.LockNow();
            }
            else
            {
                // Without admin rights the screen cannot be locked, so the Personalize window
                // opens and a warning toast is shown instead.
                mainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", DesktopAffiliation.None,
                    RibbonButtonIds.Launcher);

                BaseUtilities.ShowToast(mainActivity, Resource.String.deviceAdminService_deviceLockNoAdminWarning);
            }
        }
        catch
        {
            BaseUtilities.ShowToast(mainActivity, Resource.String.deviceAdminService_deviceLockUnknownError);
        }

    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // The disposedValue guard makes repeated Dispose calls no-ops.
                devicePolicyManager?.Dispose();
                devicePolicyManager = null;
                mainActivity = null;
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// BIND_DEVICE_ADMIN limits who may deliver broadcasts to this receiver. The metadata points
/// Android at the policies XML resource listing the powers requested.
/// </summary>
[BroadcastReceiver(Permission = "android.permission.BIND_DEVICE_ADMIN", Exported = true)]
[MetaData("android.app.device_admin", Resource = "@xml/policies")]
[IntentFilter(["android.app.action.DEVICE_ADMIN_ENABLED", "android.intent.action.MAIN"])]
public class DeviceAdmin : DeviceAdminReceiver
{
    public override void OnEnabled(Context? context, Intent? intent)
    {
    }

    public override void OnDisabled(Context? context, Intent? intent)
    {

    }
}
