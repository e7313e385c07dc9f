/*
 * Base for the launcher's dialogs: a frameless, transparent DialogFragment that is retained across
 * configuration changes. It dismisses itself on pause and restores full-screen immersive mode on
 * resume and when its view is torn down.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Com.TalmeRex.Launcher.WinX;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public abstract class LauncherDialogBase : DialogFragment
    {
        /// <summary>
        /// Reads the static main activity instance on each access.
        /// </summary>
        protected MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        public LauncherDialogBase()
        {

        }

        protected LauncherDialogBase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //hide the window frame.
            SetStyle(DialogFragmentStyle.NoFrame, Resource.Style.Theme_Transparent);

            //A hack to get the OnDestroyView work!! When the device is configuration changed(rotated), there becomes a bug where a dialog 
            //gets OnDestroyView but not OnCreateView? https://stackoverflow.com/questions/29609629/getting-fragment-ondestroyview-ondetach-ondestroy-but-not-oncreateview-on-confi
            this.RetainInstance = true;
        }

        public override void OnDestroyView()
        {
            // With a retained instance, clearing the dismiss message keeps the dialog's teardown
            // from dismissing the fragment.
            if (Dialog != null && RetainInstance)
            {
                Dialog.SetDismissMessage(null);
            }

            MainActivity.FullScreenImmersive();

            base.OnDestroyView();
            // Disposed after base so base handling runs on a live wrapper.
            this.Dispose();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Dismissing here means the dialog never stays open across a pause.
            this.Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();
            if (Dialog != null)
            {
                BaseUtilities.FullScreenImmersive(this.MainActivity, Dialog.Window);
            }
        }

    }
}
