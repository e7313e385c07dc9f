/*
 * Hosts a settings row where the user picks, rotates or resets a custom icon image described by an
 * IconChangeSettingData. Initialize binds the inflated child views, shows the current image and
 * wires the three buttons. Picking an image goes through the activity: the click records this
 * control's DataId in a static, and the later activity-result event is accepted only by the
 * control whose DataId matches. Every change (picked, rotated or reset) ends in
 * MakeCallToCallbackFunction, which stores the bitmap, refreshes the view and reports it to the
 * owner's callback. Dispose undoes the event and button subscriptions made in Initialize.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class IconChangeSettingControl : LinearLayout
    {
        private static readonly string TAG = $"TalmeRexWinX_{typeof(IconChangeSettingControl).Name}";

        /// <summary>
        /// Shared by all instances because every control subscribes to the same activity-result
        /// event; it holds the DataId of the control that last opened the image picker, so only
        /// that control handles the result.
        /// </summary>
        private static int SelectedFolderId;
        protected MainActivityBase mainActivity;
        private IconChangeSettingData iconChangeSettingData;
        private TextView iconHeaderTextView;
        private IconizedButton changeIconButton;
        private IconizedButton rotateIconButton;
        private IconizedButton changeIconResetButton;
        private ImageView selectedIconView;

        /// <summary>
        /// Reads through the setting data, so it is usable only between Initialize and Dispose,
        /// which sets that data to null.
        /// </summary>
        public int DataId { get { return this.iconChangeSettingData.Id; } }

        #region Constructor creation functions

        public IconChangeSettingControl(Context context) : base(context)
        {
            this.DrawViews(context);
        }

        public IconChangeSettingControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.DrawViews(context);
        }

        public IconChangeSettingControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.DrawViews(context);
        }

        /// <summary>
        /// Wraps an existing Java peer and does not inflate the layout.
        /// </summary>
        protected IconChangeSettingControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        #endregion

        /// <summary>
        /// The context must be a MainActivityBase or the cast throws; the layout is inflated with
        /// this control as its root, so FindViewById in Initialize can find the children.
        /// </summary>
        private void DrawViews(Context context)
        {
            this.mainActivity = (MainActivityBase)context;
            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflater.Inflate(Resource.Layout.IconChangeSettingControl, this);

            this.Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Must run after construction and before any button is used, because all handlers read
        /// iconChangeSettingData and the child view fields.
        /// </summary>
        public void Initialize(IconChangeSettingData settingData)
        {
            Log.Info(TAG, "Inside Initialize");

            this.iconChangeSettingData = settingData;

            this.iconHeaderTextView = FindViewById<TextView>(Resource.Id.iconHeaderTextView);
            this.changeIconButton = FindViewById<IconizedButton>(Resource.Id.changeIconButton);
            this.rotateIconButton = FindViewById<IconizedButton>(Resource.Id.rotateIconButton);
            this.selectedIconView = FindViewById<ImageView>(Resource.Id.selectedIconView);
            this.changeIconResetButton = FindViewById<IconizedButton>(Resource.Id.changeIconResetButton);

            // Needs the view fields found above; it also sets the reset and rotate buttons'
            // enabled state.
            this.SetSelectedIconInView();

            // A resource id of 0 means no header, so the header is hidden instead of looked up.
            if (settingData.HeaderTextResource == 0)
            {
                this.iconHeaderTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                this.iconHeaderTextView.Text = this.mainActivity.GetString(settingData.HeaderTextResource);
            }

            BaseUtilities.ConfigureAsyncButtonHandlers(this.changeIconButton, this.ChangeIconButton_Click);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.rotateIconButton, this.RotateIconButton_Click);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.changeIconResetButton, this.ChangeIconResetButton_Click);
            // Dispose removes this subscription and the three button handlers.
            this.mainActivity.ActivityResultCalled += this.MainActivity_ActivityResultCalled;
        }

        private void RotateIconButton_Click(object sender, EventArgs e)
        {
            // The rotated bitmap becomes CurrentImage, so turns accumulate: four clicks give a
            // full 360 degrees. The button is disabled while CurrentImage is null.
            Bitmap bitmap = this.iconChangeSettingData.CurrentImage.RotateBitmap(90f, true);
            MakeCallToCallbackFunction(bitmap);
        }

        private void ChangeIconResetButton_Click(object sender, EventArgs e)
        {
            if (this.iconChangeSettingData.CurrentImage != null)
            {
                // Null clears the custom image: the view falls back to DefaultIconResource and the
                // callback receives null.
                MakeCallToCallbackFunction(null);
            }
        }

        private void ChangeIconButton_Click(object sender, EventArgs e)
        {
            // Set before launching the picker, because the result comes back later through an
            // event every instance receives.
            IconChangeSettingControl.SelectedFolderId = this.DataId;
            this.mainActivity.WinXWallpaperService.SelectImage(ActivityRequestCodes.PICK_IMAGE_FOR_CHANGE_ICON_SETTING);
        }

        private void MainActivity_ActivityResultCalled(object sender, ActivityResultEventArgs e)
        {
            // Example: with controls of DataId 3 and 7, tapping change on 7 sets SelectedFolderId
            // to 7, so only that control decodes the picked image; a null Data result is ignored.
            if (e.RequestCode == ActivityRequestCodes.PICK_IMAGE_FOR_CHANGE_ICON_SETTING && this.DataId == SelectedFolderId && e.Data != null)
            {
                // A failure while opening, decoding, scaling or in the callback shows a toast and
                // is reported instead of propagating into the activity.
                try
                {
                    Android.Net.Uri currImageURI = e.Data.Data;
                    using (var stream = this.mainActivity.ContentResolver.OpenInputStream(currImageURI))
                    {
                        var bitmap = BitmapFactory.DecodeStream(stream);
                        var newBitmap =
                            BaseUtilities.CreateScaledBitmapForAppIcon(this.mainActivity, bitmap, true);

                        MakeCallToCallbackFunction(newBitmap);
                    }
                }
                catch (Exception exception)
                {
                    this.mainActivity.ShowToast(Resource.String.quick_action_errorMessage, ToastLength.Long);
                    this.mainActivity.SendEmailForBenignException(exception, "Method:IconChangeSettingControl.MainActivity_ActivityResultCalled");
                }
            }
        }

        /// <summary>
        /// Order matters: the data is updated before SetSelectedIconInView reads it, and the owner
        /// is notified with the id and bitmap (null meaning reset) before any restart prompt.
        /// </summary>
        private void MakeCallToCallbackFunction(Bitmap newBitmap)
        {
            this.iconChangeSettingData.CurrentImage = newBitmap;
            this.SetSelectedIconInView();
            this.iconChangeSettingData.CallbackFunction.Invoke(this.DataId, newBitmap);

            if (this.iconChangeSettingData.StartLauncher)
            {
                this.mainActivity.ShowConfirmationDialogForRestartingLauncher(Resource.String.personalize_restartLauncherToUpdateIconPackMessage);
            }
        }

        private void SetSelectedIconInView()
        {
            // Without a custom image there is nothing to reset or rotate, so both buttons are
            // disabled.
            if (this.iconChangeSettingData.CurrentImage == null)
            {
                this.selectedIconView.SetImageResource(this.iconChangeSettingData.DefaultIconResource);
                this.changeIconResetButton.Enabled = false;
                this.rotateIconButton.Enabled = false;
            }
            else
            {
                this.selectedIconView.SetImageBitmap(this.iconChangeSettingData.CurrentImage);
                this.changeIconResetButton.Enabled = true;
                this.rotateIconButton.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // The activity outlives this control, so the handler is removed to stop results
                // reaching a disposed control.
                this.mainActivity.ActivityResultCalled -= this.MainActivity_ActivityResultCalled;

                this.changeIconButton.RemoveButtonHandlers(this.ChangeIconButton_Click);
                this.changeIconButton?.Dispose();

                this.changeIconResetButton.RemoveButtonHandlers(this.ChangeIconResetButton_Click);
                this.changeIconResetButton?.Dispose();

                this.rotateIconButton.RemoveButtonHandlers(this.RotateIconButton_Click);
                this.rotateIconButton?.Dispose();

                this.selectedIconView?.Dispose();
                this.selectedIconView = null;

                this.iconChangeSettingData = null;
                this.mainActivity = null;

                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
    }
}
