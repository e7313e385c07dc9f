/*
 * Offers once to make the app the home launcher. On devices above API level 23 that have a
 * launcher-change screen, a confirmation dialog lets the user open that screen. A stored flag then
 * stops the question from returning.
 */
using Android.OS;
using Android.Runtime;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;
using static Android.Provider.Settings;

namespace Com.TalmeRex.Launcher.WinX.Services;

public class DefaultLauncherManager : Java.Lang.Object
{
    public MainActivityBase mainActivity;
    private static readonly string TAG = "TalmeRexWinX_" + typeof(DefaultLauncherManager).Name;

    public DefaultLauncherManager(MainActivityBase mainActivity)
    {
        this.mainActivity = mainActivity;
    }

    /// <summary>
    /// The binding runtime uses this constructor to wrap an existing Java instance; it leaves
    /// mainActivity unset.
    /// </summary>
    protected DefaultLauncherManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public void MakeThisLauncherDefault()
    {
        try
        {
            if (mainActivity.LocalStorageService.AskedQuestionAboutLauncherChange)
                return;

            // SdkInt above 23 means API 24 or later. Older devices skip the dialog but still get
            // the flag set below.
            if ((int)Build.VERSION.SdkInt > 23)
            {
                if (mainActivity.PermissionsManager.DoesChangeLauncherIntentExistOnDevice())
                {
                    BaseUtilities.ShowDialogForConfirmation(mainActivity,
                        () =>
                        {
                            try
                            {
                                // Passes request code 0. The cancel action is null, so declining
                                // simply closes the dialog.
                                mainActivity.TryStartActivityForResult(
                                    mainActivity.PermissionsManager.ChangeLauncherIntent, 0,
                                    Resource.String.quick_action_errorMessage,
                                    "Method:DefaultLauncherManager.OnClick");
                            }
                            catch (Exception exception)
                            {
                                Log.Error(TAG, $"MakeThisLauncherDefault. Exception: {exception}");
                                BaseUtilities.ShowToast(mainActivity, Resource.String.unknownError_message);
                            }
                        }
                        , null, titleResource: Resource.String.StartView_changeLauncher,
                        messageResource: Resource.String.MakeDefaultLauncher);
                }
            }

            // Set once the dialog is shown, before the user answers, so either choice ends further
            // prompts. An exception above skips this line and lets the next call ask again.
            mainActivity.LocalStorageService.AskedQuestionAboutLauncherChange = true;
        }
        catch (Exception exception)
        {
            Log.Error(TAG, $"MakeThisLauncherDefault2. Exception: {exception}");
        }
    }

    private void DisplayMessageAboutMemoryLow()
    {
        var memoryDetails = mainActivity.MemoryService.GetRamInfo();
        // 1 GB = 1024 MB
        if (memoryDetails.TotalInMB < 1024)
        {
            // Shown when total RAM is under 1024 MB: 1000 MB prompts, 1024 MB does not. Both
            // actions are null, so the dialog only informs.
            BaseUtilities.ShowDialogForConfirmation(mainActivity, okAction: null,
                cancelAction: null,
                titleResource: Resource.String.device_memory_low_title,
                messageResource: Resource.String.device_memory_low_message);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Drops the activity reference so this Java-peered object no longer holds it.
            mainActivity = null;
        }

        base.Dispose(disposing);
    }
}
