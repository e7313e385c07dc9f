/*
 * A dialog that hosts a PaymentControl with Cancel and OK buttons. OK starts disabled until the
 * control calls EnableOKButton. Pressing OK passes the selected product and the old purchase token
 * to the callback supplied at construction, then dismisses. OnDestroyView dismisses and disposes
 * the control, unwires and disposes both buttons, and drops the callback and root view.
 */
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using Android.Views;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class PaymentDialog : LauncherDialogBase
    {
        #region Private Fields
        private ScrollView PaymentDialogView;
        private PaymentControl paymentControl;
        private Action<ProductDetails, string> paymentCallback;
        private IconizedButton cancelButton;
        private IconizedButton okButton;
        #endregion

        #region Constructors

        /// <summary>
        /// With no callback, pressing OK only dismisses the dialog.
        /// </summary>
        public PaymentDialog()
        {

        }

        protected PaymentDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PaymentDialog(Action<ProductDetails, string> paymentCallback)
        {
            this.paymentCallback = paymentCallback;
        }
        #endregion


        #region Methods

        /// <summary>
        /// The control receives this dialog so it can enable OK. The background is drawn with zero
        /// radius in legacy Windows 10 mode. Any failure returns null and no view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                PaymentDialogView = (ScrollView)inflater.Inflate(Resource.Layout.res_PaymentDialog, container, false);
                paymentControl = PaymentDialogView.FindViewById<PaymentControl>(Resource.Id.res_PaymentControl);
                paymentControl.Initialize(this.MainActivity, this);

                cancelButton = this.PaymentDialogView.FindViewById<IconizedButton>(Resource.Id.CancelButton);
                BaseUtilities.ConfigureAsyncButtonHandlers(this.cancelButton, CancelButton_Click);

                okButton = this.PaymentDialogView.FindViewById<IconizedButton>(Resource.Id.OkButton);
                okButton.Enabled = false;
                BaseUtilities.ConfigureAsyncButtonHandlers(this.okButton, OkButton_Click);

                RelativeLayout mediaRelativeLayout = PaymentDialogView.FindViewById<RelativeLayout>(Resource.Id.PaymentRelativeLayout);
                int wideRadius = this.MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : this.MainActivity.DeviceConstants.WideRadius;
                BaseUtilities.SetRoundedViewColorAndRadius(mediaRelativeLayout, ThemeUtilities.WindowColor, wideRadius, ThemeUtilities.OutlineColor1);

                return PaymentDialogView;
            }
            catch
            {
                return null;
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Dismiss();
        }

        /// <summary>
        /// Both values are read from the control before Dismiss tears it down. The callback runs
        /// first and may receive null if nothing is selected.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            var skuDetails = this.paymentControl.SelectedSkuDetails;
            var skuOldPurchaseToken = this.paymentControl.OldSkuPurchaseToken;

            this.paymentCallback?.Invoke(skuDetails, skuOldPurchaseToken);
            this.Dismiss();
        }


        /// <summary>
        /// Looks the OK button up again in the root view instead of using the field. It is the same
        /// view, found by the same id.
        /// </summary>
        public void EnableOKButton()
        {
            IconizedButton okButton = this.PaymentDialogView.FindViewById<IconizedButton>(Resource.Id.OkButton);
            okButton.Enabled = true;
        }

        public override void OnDestroyView()
        {
            this.paymentControl.OnDismiss();
            this.paymentControl?.Dispose();

            if (this.cancelButton != null)
            {
                BaseUtilities.RemoveButtonHandlers(this.cancelButton, CancelButton_Click);
                this.cancelButton?.Dispose();
                this.cancelButton = null;
            }

            if (this.okButton != null)
            {
                BaseUtilities.RemoveButtonHandlers(this.okButton, OkButton_Click);
                this.okButton?.Dispose();
                this.okButton = null;
            }

            paymentCallback = null;
            this.PaymentDialogView?.Dispose();
            this.PaymentDialogView = null;

            base.OnDestroyView();
        }
        #endregion
    }
}
