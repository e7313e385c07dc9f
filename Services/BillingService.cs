/*
 * Wraps the Google Play Billing client to load product details, read owned purchases, launch
 * purchase flows and keep the stored "user has paid" setting current. The constructor builds the
 * client with this object as its listener and starts connecting. When setup succeeds,
 * OnBillingSetupFinished runs a purchase-only FetchPurchaseDetailsAsync. A fetch gathers
 * subscription and in-app purchases into one list, acknowledging purchased items along the way,
 * then raises BillingDataFetched on the UI thread. Purchases made through the payment dialog
 * return through OnPurchasesUpdated, and a successful acknowledgement marks the user as paid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using Android.Content;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    /// <summary>
    /// Derives from Java.Lang.Object so one instance can be handed to the Java billing client as
    /// its purchase, connection-state and acknowledgement listener.
    /// </summary>
    public class BillingService : Java.Lang.Object, IBillingService, IPurchasesUpdatedListener, IBillingClientStateListener, IAcknowledgePurchaseResponseListener
    {


        private static readonly string TAG = $"TalmeRexWinX_{typeof(BillingService).Name}";


        /// <summary>
        /// One-time product IDs, queried with ProductType.Inapp through inAppList.
        /// </summary>
        public const string PREMIUM_MEMBERSHIP_SKU = "com.talmerex.launcher.winx.inapp.professional";
        public const string DONATION_SKU = "com.talmerex.launcher.winx.inapp.donation";




        /// <summary>
        /// Subscription product IDs, queried with ProductType.Subs through subscriptionList.
        /// </summary>
        public const string PREMIUM_ANNUAL_SKU = "com.talmerex.launcher.winx.subscription.annual.professional";
        public const string PREMIUM_MONTHLY_SKU = "com.talmerex.winx.sub.monthly";



        const bool CONSUME_ALL_INAPP_PURCHASES = false;

        /// <summary>
        /// Built in BillingServicePrivate. It stays null when the instance comes from the JNI
        /// handle constructor, and StartConnection, AcknowledePurchase and QueryPurchasesAsync
        /// check for that.
        /// </summary>
        private BillingClient billingClient;
        /// <summary>
        /// Read from the static instance on every access, so dialogs, toasts and the billing flow
        /// use whichever activity is current at that moment.
        /// </summary>
        private MainActivity MainActivity => MainActivity.MainActivityInstance;



        /// <summary>
        /// When true, DoesUserHaveActiveSubscription returns true and
        /// InvokeBillingDataFetchedOnUIThread records the user as paid whatever the purchases are.
        /// </summary>
        private bool bypassPaymentConditionForDebugging = false;
        /// <summary>
        /// Set in Dispose. The async entry points and callbacks check it, so work arriving after
        /// disposal returns early.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Builds a new list on each read holding only the premium one-time product, so callers can
        /// change it without touching inAppList.
        /// </summary>
        public List<String> InAppListOtherThanDonation
        {
            get
            {
                List<String> list = new List<String>() { PREMIUM_MEMBERSHIP_SKU};

                return list;
            }
        }

        /// <summary>
        /// Product details from the latest fetch. Each fetch resets it to null, and it stays null
        /// when details were not requested. InvokeBillingDataFetchedOnUIThread reads it together
        /// with shouldFetchSkuDetails.
        /// </summary>
        IList<ProductDetails> skuDetailsList;
        bool shouldFetchSkuDetails;


        /// <summary>
        /// Product IDs grouped by type, because each details query takes a single product type.
        /// </summary>
        readonly List<String> subscriptionList = new List<String>() { PREMIUM_MONTHLY_SKU, PREMIUM_ANNUAL_SKU };
        readonly List<String> inAppList = new List<String>() { PREMIUM_MEMBERSHIP_SKU, DONATION_SKU };



        /// <summary>
        /// Used by the Android runtime to wrap an existing Java peer. It does not build the billing
        /// client or connect.
        /// </summary>
        protected BillingService(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Builds the client and starts connecting at once, so MainActivity.MainActivityInstance
        /// must already be set.
        /// </summary>
        public BillingService() : base()
        {
            BillingServicePrivate();
        }

        // Event that gets triggered when SKU Data has been fetched from the Server
        public event BillingDataEventHandler BillingDataFetched;

        /// <summary>
        /// The client reports purchases to this object through SetListener. Enabling pending
        /// one-time purchases lets them arrive in Pending state. The outcome of StartConnection
        /// comes back in OnBillingSetupFinished.
        /// </summary>
        void BillingServicePrivate()
        {
            Android.Util.Log.Info(TAG, "Inside BillingServicePrivate");
            billingClient = BillingClient.NewBuilder(this.MainActivity).SetListener(this).EnablePendingPurchases(PendingPurchasesParams.NewBuilder().EnableOneTimeProducts().Build()).Build();

            StartConnection();
        }


        public delegate void BillingDataEventHandler(object sender, BillingDataEventArgs e);




        #region Query Purchase Details Methods

        /// <summary>
        /// Runs the subscription query, then the in-app query, into one list. It returns an empty
        /// list when the client is not ready, and whatever was gathered so far if something throws.
        /// </summary>
        private async Task<IList<ProductDetails>> LoadPurchaseDetailsAsync()
        {
            List<ProductDetails> productDetailsList = new List<ProductDetails>();
            try
            {

                if (billingClient.IsReady)
                {
                    // Query Subscription Skus
                    await QueryProductDetailsAsync(BillingClient.ProductType.Subs, subscriptionList, productDetailsList);

                    // Query In-App Skus
                    await QueryProductDetailsAsync(BillingClient.ProductType.Inapp, inAppList, productDetailsList);



                    // OrderBy on a bool key puts false before true and is stable, so only the
                    // donation moves. For example, [donation, premium] becomes [premium,
                    // donation], with the subscriptions first keeping their order.
                    productDetailsList = productDetailsList.OrderBy(t => t.ProductId == DONATION_SKU).ToList();

                }
            }
            catch
            {
            }

            return productDetailsList;
        }







        /// <summary>
        /// Builds one product entry per ID, all of the given type. Results are appended to the
        /// caller's list only on a response code of Ok. Other codes leave the list unchanged, and
        /// exceptions are logged with the list left as it was.
        /// </summary>
        public async Task QueryProductDetailsAsync(string productType, List<String> productIdList, List<ProductDetails> productDetailsList)
        {
            if (isDisposed)
            {
                return;
            }

            try
            {
                List<QueryProductDetailsParams.Product> productList = new List<QueryProductDetailsParams.Product>();
                foreach (var productIds in productIdList)
                {
                    QueryProductDetailsParams.Product product = QueryProductDetailsParams.Product.NewBuilder().SetProductId(productIds).SetProductType(productType).Build();
                    productList.Add(product);
                }

                var queryProductDetailsParams = QueryProductDetailsParams.NewBuilder().SetProductList(productList).Build();

                var queryProductDetailsResult = await billingClient.QueryProductDetailsAsync(queryProductDetailsParams);


                if (queryProductDetailsResult.Result.ResponseCode == BillingResponseCode.Ok)
                {
                    productDetailsList.AddRange(queryProductDetailsResult.ProductDetails);

                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, $"QueryProductDetailsAsync. Exception: {e}");
            }
        }

        #endregion






        #region Launch Billing Flow Methods
        private static void InitiateUpgradePurchaseFlow(ProductDetails skuDetails, string oldSkuPurchaseToken)
        {
        }



        private void InitiatePurchaseFlow(ProductDetails skuDetails)
        {
            // Subscriptions need an offer token, and the first offer's token is used. One-time
            // products pass an empty string.
            string offerToken = skuDetails.ProductType == BillingClient.ProductType.Subs ? skuDetails.GetSubscriptionOfferDetails()[0].OfferToken : string.Empty;

            var productDetailsParamsList = new List<BillingFlowParams.ProductDetailsParams>()
            {
                BillingFlowParams.ProductDetailsParams.NewBuilder()
                                  .SetProductDetails(skuDetails)
                                  .SetOfferToken(offerToken)
                                  .Build()
            };

            var billingFlowParams = BillingFlowParams.NewBuilder()
                                  .SetProductDetailsParamsList(productDetailsParamsList)
                                  .Build();


            // The purchase result arrives later in OnPurchasesUpdated. The result returned here
            // only reports how launching went.
            var billingResult = billingClient.LaunchBillingFlow(this.MainActivity, billingFlowParams);
        }

        /// <summary>
        /// Called back by PaymentDialog with the chosen product. A null product does nothing, and a
        /// non-empty old purchase token sends it to InitiateUpgradePurchaseFlow instead of a new
        /// purchase.
        /// </summary>
        private void PaymentCallback(ProductDetails skuDetails, string oldSkuPurchaseToken)
        {
            if (skuDetails != null)
            {
                if (string.IsNullOrEmpty(oldSkuPurchaseToken))
                {
                    InitiatePurchaseFlow(skuDetails);
                }
                else
                {
                    InitiateUpgradePurchaseFlow(skuDetails, oldSkuPurchaseToken);
                }
            }

        }

        #endregion



        #region Implemented Interface Methods

        /// <summary>
        /// On Ok, each returned purchase is passed to AcknowledePurchase, and the paid setting only
        /// changes once acknowledgement succeeds. Every other response code shows a toast chosen by
        /// that code.
        /// </summary>
        void IPurchasesUpdatedListener.OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchaseList)
        {
            if (billingResult.ResponseCode == BillingResponseCode.Ok)
            {
                if (purchaseList != null)
                {
                    foreach (Purchase purchase in purchaseList)
                    { 
                        AcknowledePurchase(purchase);
                    }
                }
            }
            else if (billingResult.ResponseCode == BillingResponseCode.UserCancelled)
            {
                // Handle an error caused by a user cancelling the purchase flow.
                BaseUtilities.ShowToast(this.MainActivity, Resource.String.TryRestoringPaymentText);
            }
            else if (billingResult.ResponseCode == BillingResponseCode.ItemAlreadyOwned)
            {
                BaseUtilities.ShowToast(this.MainActivity, Resource.String.PaymentServiceDown);
            }
            else
            {
                BaseUtilities.ShowToast(this.MainActivity, Resource.String.PaymentTransactionError);
                // Handle any other error codes.
            }
        }

        /// <summary>
        /// Does nothing for null input. Exceptions are swallowed, so a failure here leaves the
        /// purchase unacknowledged until a later QueryPurchasesAsync pass tries again.
        /// </summary>
        private void AcknowledePurchase(Purchase purchase)
        {
            if (purchase == null)
            {
                return;
            }

            try
            {
                // Purchase Token callbacks are not idempotent, we need to check to see if the purchase has already been acknowledged
                if (purchase.PurchaseState == PurchaseState.Purchased)
                {
                    // Pending purchases are skipped here. They are picked up by a later fetch once
                    // their state becomes Purchased.
                    if (!purchase.IsAcknowledged)
                    {
                        AcknowledgePurchaseParams acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder().SetPurchaseToken(purchase.PurchaseToken).Build();

                        // Completion is reported to OnAcknowledgePurchaseResponse on this object.
                        billingClient?.AcknowledgePurchase(acknowledgePurchaseParams, this);

                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The response does not name a product, so any successful acknowledgement sets the paid
        /// setting and shows the completion toast. Other codes are ignored.
        /// </summary>
        void IAcknowledgePurchaseResponseListener.OnAcknowledgePurchaseResponse(BillingResult billingResult)
        {
            if (billingResult.ResponseCode == BillingResponseCode.Ok)
            {
                MainActivity.LauncherSettings.UpdateHasUserPaidSetting(true);
                BaseUtilities.ShowToast(this.MainActivity, Resource.String.PaymentCompleteText);
            }
        }




        /// <summary>
        /// Takes the first purchased donation. It is consumed when IsTimeWithinThreshold reports
        /// false for a span of daysToConsume days, and consuming lets the product be bought again.
        /// Null input or a disposed service returns at once.
        /// </summary>
        async Task ConsumeDonationAsync(IList<Purchase> activePurchases, int daysToConsume)
        {
            if (isDisposed || activePurchases == null)
            {
                return;
            }

            var donationPurchaseSku = activePurchases.FirstOrDefault(t => t.Products.Contains(DONATION_SKU) && t.PurchaseState == PurchaseState.Purchased);
            if (donationPurchaseSku != null)
            {
                DateTime purchaseTime = donationPurchaseSku.PurchaseTime.ConvertLongToDateTime(false);
                TimeSpan threshholdTimeSpan = new TimeSpan(daysToConsume, 0,0,0);

                if (!purchaseTime.IsTimeWithinThreshold(threshholdTimeSpan))
                {
                    await ConsumePurchaseAsync(donationPurchaseSku);
                }
            }

        }

        private async Task ConsumePurchaseAsync(Purchase purchaseToConsume)
        {
            var consumeParams = ConsumeParams.NewBuilder().SetPurchaseToken(purchaseToConsume.PurchaseToken).Build();
            await billingClient.ConsumeAsync(consumeParams);
        }






        /// <summary>
        /// Shows a confirmation dialog whose positive action opens ShowPaymentDialog. The other
        /// callback is null.
        /// </summary>
        void ShowPurchaseSubscriptionDialogForConfirmation()
        {
            BaseUtilities.ShowDialogForConfirmation(this.MainActivity, ShowPaymentDialog, null, Resource.String.SubscriptionHeaderText, Resource.String.PurchaseSubscriptionQuestionText);
        }

        /// <summary>
        /// The dialog receives PaymentCallback, so a product chosen there starts the billing flow.
        /// Exceptions while showing the dialog are swallowed.
        /// </summary>
        public void ShowPaymentDialog()
        {
            try
            {
                const string FRAGTAG = "payment_fragment";

                var pd = new PaymentDialog(PaymentCallback);
                pd.Show(MainActivity.FragmentManager, FRAGTAG);

            }
            catch { }

        }

        #endregion




        #region Google Callback methods
        /// <summary>
        /// Only logs the disconnect. StartConnection is the only place a connection is started.
        /// </summary>
        void IBillingClientStateListener.OnBillingServiceDisconnected()
        {
            Android.Util.Log.Debug(TAG, $"OnBillingServiceDisconnected: Disconnected");
        }

        /// <summary>
        /// The null-conditional call covers an unbuilt client. Exceptions are swallowed, and the
        /// result is reported through OnBillingSetupFinished.
        /// </summary>
        private void StartConnection()
        {
            try
            {
                billingClient?.StartConnection(this);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// The first fetch passes false, so it reads only purchases and cannot rewrite the paid
        /// setting. The task is not awaited, and FetchPurchaseDetailsAsync logs its own exceptions.
        /// </summary>
        void IBillingClientStateListener.OnBillingSetupFinished(BillingResult billingResult)
        {
            try
            {
                if (!isDisposed)
                {
                    if (billingResult.ResponseCode == BillingResponseCode.Ok)
                    {
                        Android.Util.Log.Debug(TAG, $"Thread - '{Environment.CurrentManagedThreadId}' Billing setup finished successfully");

                        FetchPurchaseDetailsAsync(false);

                    }
                    else
                    {
                        Android.Util.Log.Debug(TAG, $"Thread - '{Environment.CurrentManagedThreadId}' Billing setup failed. {billingResult.ResponseCode}");
                    }
                }
            }
            catch
            {
                
            }
          
        }


        /// <summary>
        /// Public refresh. Passing true also loads product details, which are needed before
        /// InvokeBillingDataFetchedOnUIThread may rewrite the paid setting.
        /// </summary>
        public async Task FetchPurchaseDetailsAsync(bool shouldFetchSkuDetails)
        {
            if (isDisposed)
            {
                return;
            }

            try
            {
                // Kept in fields for InvokeBillingDataFetchedOnUIThread. Clearing first keeps an
                // earlier fetch's details out of one that asked for none.
                skuDetailsList = null;
                this.shouldFetchSkuDetails = shouldFetchSkuDetails;

                if (shouldFetchSkuDetails)
                    skuDetailsList = await LoadPurchaseDetailsAsync();


                var combinedPurchaseList = new List<Purchase>();

               
                // Subscriptions are queried before in-app products, and each query acknowledges
                // what it finds before appending it.
                await QueryPurchasesAsync(BillingClient.ProductType.Subs, combinedPurchaseList);
                await QueryPurchasesAsync(BillingClient.ProductType.Inapp, combinedPurchaseList);

                // Not awaited, so consumption can still be running when the event below fires, and
                // the list handed on may still contain the donation.
                ConsumeDonationAsync(combinedPurchaseList, 7);

                InvokeBillingDataFetchedOnUIThread(combinedPurchaseList);

            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, $"FetchPurchaseDetailsAsync. Exception: {e}");
            }
        }

        /// <summary>
        /// Leaves the list unchanged when there is no client, the result is null or the response
        /// code is not Ok.
        /// </summary>
        private async Task QueryPurchasesAsync(string productType, List<Purchase> combinedPurchaseList)
        {
            if (billingClient == null)
                return;

            var queryPurchaseParams = QueryPurchasesParams.NewBuilder().SetProductType(productType).Build();

            var purchaseResult = await billingClient.QueryPurchasesAsync(queryPurchaseParams);

            if (purchaseResult == null || purchaseResult.Result.ResponseCode != BillingResponseCode.Ok)
            {
                return;
            }
            
            if (purchaseResult.Purchases != null)
            {
                // Acknowledge any incomplete purchases
                foreach (var purchase in purchaseResult.Purchases)
                {
                    AcknowledePurchase(purchase);
                }
                // Store subscription list after acknowledging purchases. We might use it later
                combinedPurchaseList.AddRange(purchaseResult.Purchases);
            }

        }

        void InvokeBillingDataFetchedOnUIThread(List<Purchase> totalPurchaseList)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                var billingData = new BillingDataEventArgs()
                {
                    ContainsSkuDetails = shouldFetchSkuDetails,
                    SkuDetails = skuDetailsList,
                    PurchaseDetails = totalPurchaseList,


                };

                // Any purchase in Purchased state counts, whether it is a subscription, the
                // premium product or the donation. Pending purchases do not count.
                bool userHasSubscription = billingData.PurchaseDetails != null && billingData.PurchaseDetails.Any(t => t.PurchaseState == PurchaseState.Purchased);
                userHasSubscription = bypassPaymentConditionForDebugging ? true : userHasSubscription;


                // Runs the settings update and the event handlers on the UI thread.
                MainActivity.RunOnUiThread(() =>
                {
                    // The paid setting is rewritten only when non-empty product details were
                    // loaded. For example, a fetch with true that returns two products and no
                    // purchases writes false, while the purchase-only fetch after setup leaves an
                    // earlier value alone.
                    if (bypassPaymentConditionForDebugging ||
                         (billingData.SkuDetails != null && billingData.SkuDetails.Count > 0))
                    {
                        MainActivity.LauncherSettings.UpdateHasUserPaidSetting(userHasSubscription);
                    }

                    BillingDataFetched?.Invoke(this, billingData);
                });
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, $"InvokeBillingDataFetched. Exception: {e}");
            }
        }

        #endregion


        /// <summary>
        /// Reads the stored setting rather than querying the client, so it reflects the last
        /// acknowledgement or detail-bearing fetch. If the result is false and showBuyDialogIfNot
        /// is set, it shows the dialog but still returns false at once.
        /// </summary>
        public bool DoesUserHaveActiveSubscription(bool showBuyDialogIfNot)
        {


            bool userHasSubscription = false;

            if (bypassPaymentConditionForDebugging)
            {
                userHasSubscription = true;
            }
            else
            {
                userHasSubscription = MainActivity.LauncherSettings.HasUserPaid;

                if (!userHasSubscription && showBuyDialogIfNot)
                {
                    ShowPurchaseSubscriptionDialogForConfirmation();
                }

            }

            return userHasSubscription;
        }







        /// <summary>
        /// Releases the client's wrapper and drops all event handlers. isDisposed is set on both
        /// paths, so a second call does nothing and later callbacks return early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;

            if (disposing)
            {
                Android.Util.Log.Debug(TAG, $"Disposing");

                (billingClient as IDisposable)?.Dispose();


                BillingDataFetched = null;

                Android.Util.Log.Debug(TAG, $"Disposed");
            }

            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
