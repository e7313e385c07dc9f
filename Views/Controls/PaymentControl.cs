/*
 * A purchase panel inside PaymentDialog that lists store products as radio buttons. Initialize
 * must run after construction: it finds the child views, wires the features and manage buttons,
 * then runs base initialization. When the billing service raises BillingDataFetched, the product
 * and purchase lists are stored and the radio buttons and description are rebuilt. Subscriptions
 * are offered only while no lifetime or annual membership is active. OnDismiss removes the
 * handlers and disposes the buttons.
 */
using Android.BillingClient.Api;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Linq;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class PaymentControl : PaymentControlBase
    {
        #region Private Fields

        PaymentDialog paymentDialog;
        TextView skuDescription;
        RibbonHorizontalButtonControl featuresButton;
        RibbonHorizontalButtonControl manageButton;
        RadioGroup skuRadioGroup;
        ProgressBar skuListLoadingProgress;
        #endregion

        #region Constructors
        /// <summary>
        /// Each public constructor inflates the product layout into this control. The JNI
        /// constructor does not, because it wraps an existing Java object.
        /// </summary>
        public PaymentControl(Context context) : base(context)
        {
            DrawViews();
        }

        public PaymentControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews();
        }

        public PaymentControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews();
        }

        protected PaymentControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void DrawViews()
        {
            LayoutInflater inflater = (LayoutInflater)MainActivity.MainActivityInstance.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.res_PaymentProductItems, this);
        }

        #endregion

        #region Methods
        public void Initialize(MainActivityBase mainActivity, PaymentDialog paymentDialog)
        {
            this.paymentDialog = paymentDialog;
            this.skuRadioGroup = FindViewById<RadioGroup>(Resource.Id.SkuRadioGroup);
            this.skuListLoadingProgress = FindViewById<ProgressBar>(Resource.Id.SkuListLoadingProgress);
            this.skuDescription = FindViewById<TextView>(Resource.Id.SkuDescription);
            this.featuresButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.PaymentsFeatureButton);
            this.manageButton = FindViewById<RibbonHorizontalButtonControl>(Resource.Id.PaymentsManageButton);

            BaseUtilities.ConfigureAsyncButtonHandlers(this.featuresButton, FeaturesButton_Click);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.manageButton, ManageButton_Click);

            base.Initialize(mainActivity);
        }

        /// <summary>
        /// Subscription products are disabled when a lifetime in-app product or the annual
        /// subscription is already purchased. Every other case defers to the base rule. For
        /// example, with the annual subscription purchased, a Subs product returns false, while an
        /// in-app product still goes to the base check.
        /// </summary>
        protected override bool ShouldThisSkuBeEnabledForPurchase(ProductDetails skuDetails)
        {
            if ((this.DoesActiveMembershipIncludesALifeTimeMembership()
                || this.DoesActiveMembershipIncludesAnnualSubscription())
                && skuDetails.ProductType == BillingClient.ProductType.Subs)
            {
                return false;
            }
            else
                return base.ShouldThisSkuBeEnabledForPurchase(skuDetails);
        }

        protected override string GetDonationSkuName()
        {
            return "com.talmerex.launcher.winx.inapp.donation";
        }

        protected override void EnablePaymentDialogOKButton()
        {
            this.paymentDialog.EnableOKButton();
        }

        /// <summary>
        /// Called with true and false by the base class. Unsubscribing matters because the billing
        /// service's event would otherwise keep this control reachable and keep calling it after
        /// dismissal.
        /// </summary>
        protected override void RegisterOrUnRegisterEvents(bool register)
        {
            MainActivity mainActivity = (MainActivity)this.mainActivity;
            if (register)
            {
                mainActivity.BillingService.BillingDataFetched += BillingService_BillingDataFetched;
            }
            else
            {
                mainActivity.BillingService.BillingDataFetched -= BillingService_BillingDataFetched;
            }
        }

        /// <summary>
        /// Replaces both lists in full on each fetch, then hides the loading spinner and redraws
        /// the choices and description from them.
        /// </summary>
        private void BillingService_BillingDataFetched(object sender, Data.BillingDataEventArgs e)
        {
            this.productDetailsList = e.SkuDetails;
            this.purchasedProductList = e.PurchaseDetails;

            this.skuListLoadingProgress.Visibility = ViewStates.Gone;
            RefreshPaymentsRadioButtonsView(this.skuRadioGroup);
            RefreshSkuDescriptionTextView(this.skuDescription);
        }

        /// <summary>
        /// Opens the store's subscriptions page. The product and package are added as query
        /// parameters only when the first purchase exists and its product list contains the entry
        /// "subscription". Otherwise the plain page is opened.
        /// </summary>
        private void ManageButton_Click(object sender, EventArgs e)
        {
            string url = !(this.purchasedProductList == null || this.purchasedProductList.Count == 0
                                 || !this.purchasedProductList[0].Products.Contains("subscription"))
                        ? $"https://play.google.com/store/account/subscriptions" + $"?sku={this.purchasedProductList[0].Products[0]}&package={this.mainActivity.ApplicationContext.PackageName}"
                        : "https://play.google.com/store/account/subscriptions";

            BaseUtilities.OpenBrowserAsync(this.mainActivity, url, false);
        }

        private void FeaturesButton_Click(object sender, EventArgs e)
        {
            // The dialog is dismissed before the Personalize window opens on the left desktop with
            // the Premium ribbon button id.
            this.paymentDialog.Dismiss();
            this.mainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", DesktopAffiliation.Left, RibbonButtonIds.Premium);
        }

        /// <summary>
        /// Expects purchasedProductList to be non-null, which holds once billing data has been
        /// fetched. Only purchases in the Purchased state count.
        /// </summary>
        private bool DoesActiveMembershipIncludesAnnualSubscription()
        {
            return this.purchasedProductList.Any(t => t.Products.Contains("com.talmerex.launcher.winx.subscription.annual.professional") && t.PurchaseState == PurchaseState.Purchased);
        }

        /// <summary>
        /// Checks each in-app product other than the donation and returns on the first one that is
        /// purchased. An empty product list gives false.
        /// </summary>
        private bool DoesActiveMembershipIncludesALifeTimeMembership()
        {
            foreach (string inAppProduct in mainActivity.BillingService.InAppListOtherThanDonation)
            {
                bool exists = this.purchasedProductList.Any(t => t.Products.Contains(inAppProduct) && t.PurchaseState == PurchaseState.Purchased);

                if (exists)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The base is dismissed first, then the dialog reference is dropped so the control no
        /// longer points at the closed dialog.
        /// </summary>
        public override void OnDismiss()
        {
            base.OnDismiss();
            this.paymentDialog = null;
            BaseUtilities.RemoveButtonHandlers(this.featuresButton, FeaturesButton_Click);
            BaseUtilities.RemoveButtonHandlers(this.manageButton, ManageButton_Click);

            DisposeSkuRadioButtons(this.skuRadioGroup);
            this.featuresButton?.Dispose();
            this.manageButton?.Dispose();
        }
        #endregion
    }
}
