/*
 * A dialog fragment that hosts IconChangeControl and reports the user's choice to a callback.
 * OnCreateView inflates the layout, hands the control this dialog so it can toggle OK, and wires
 * the buttons. OK passes the control's picked pack name and bitmap to the callback, then
 * dismisses. OnDestroyView disposes the control first, then detaches and disposes its own buttons
 * and drops the callback.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class IconChangeDialog : LauncherDialogBase
    {
        private ScrollView IconChangeDialogView;
        private IconChangeControl iconChangeControl;
        private IconizedButton cancelButton;
        private IconizedButton okButton;
        readonly IAppUniqueInfo appUniqueInfo;
        readonly AppType appType;
        System.Action<IAppUniqueInfo, string, Bitmap> iconChangeResultCallback;
        LauncherActivityInfo launcherActivityInfo;

        public IconChangeDialog()
        {
        }

        protected IconChangeDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IconChangeDialog(IAppUniqueInfo appUniqueInfo, AppType appType, LauncherActivityInfo launcherActivityInfo, System.Action<IAppUniqueInfo, string, Bitmap> iconChangeResultCallback)
        {
            this.appUniqueInfo = appUniqueInfo;
            this.appType = appType;
            this.iconChangeResultCallback = iconChangeResultCallback;
            this.launcherActivityInfo = launcherActivityInfo;
        }

        /// <summary>
        /// Any failure during setup is caught and null is returned, so the dialog shows no view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                IconChangeDialogView = (ScrollView)inflater.Inflate(Resource.Layout.IconChangeDialog, container, false);
                iconChangeControl = IconChangeDialogView.FindViewById<IconChangeControl>(Resource.Id.iconChangeControl);
                // Initialize runs before okButton is assigned, yet it can already disable OK,
                // because DisableOKButton finds the button through IconChangeDialogView, which is
                // set above.
                this.iconChangeControl.Initialize(appUniqueInfo, appType, launcherActivityInfo, this);
                cancelButton = IconChangeDialogView.FindViewById<IconizedButton>(Resource.Id.cancel_button);
                okButton = IconChangeDialogView.FindViewById<IconizedButton>(Resource.Id.ok_button);
                cancelButton.ConfigureAsyncButtonHandlers(CancelButton_Click);
                okButton.ConfigureAsyncButtonHandlers(OkButton_Click);

                var mainDialogLayout = IconChangeDialogView.FindViewById<RelativeLayout>(Resource.Id.mainDialogLayout);
                var radius = MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.WideRadius;
                mainDialogLayout.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColor, radius, ThemeUtilities.OutlineColor1);
                return IconChangeDialogView;
            }
            catch { return null; }
        }

        /// <summary>
        /// The bitmap can be null, for example while previews are off or after a new pack was
        /// picked and no fetch has finished.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            this.iconChangeResultCallback?.Invoke(appUniqueInfo, this.iconChangeControl.PickedIconPackPackageName, this.iconChangeControl.IconBitmapForAppUsingNewIconPack);

            Dismiss();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        /// <summary>
        /// Looks the button up each time instead of using the okButton field, because the control
        /// can call this during Initialize, before that field is set.
        /// </summary>
        public void DisableOKButton()
        {
            var okButton = IconChangeDialogView.FindViewById<IconizedButton>(Resource.Id.ok_button);
            okButton.Enabled = false;
        }

        public void EnableOKButton()
        {
            var okButton = IconChangeDialogView.FindViewById<IconizedButton>(Resource.Id.ok_button);
            okButton.Enabled = true;
        }

        /// <summary>
        /// The control is disposed before the dialog's own buttons and root view are released.
        /// </summary>
        public override void OnDestroyView()
        {
            iconChangeControl.OnDismiss();
            cancelButton.RemoveButtonHandlers(CancelButton_Click);
            cancelButton?.Dispose();
            okButton.RemoveButtonHandlers(OkButton_Click);
            okButton?.Dispose();
            iconChangeResultCallback = null;
            launcherActivityInfo = null;
            IconChangeDialogView?.Dispose();
            IconChangeDialogView = null;
            base.OnDestroyView();
        }
    }
}
