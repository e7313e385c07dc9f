// Stand-in of Google Play Billing (Android.BillingClient.Api): the listener interfaces.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases);
    }

    public partial interface IBillingClientStateListener
    {
        void OnBillingServiceDisconnected();

        void OnBillingSetupFinished(BillingResult billingResult);
    }

    public partial interface IAcknowledgePurchaseResponseListener
    {
        void OnAcknowledgePurchaseResponse(BillingResult billingResult);
    }
}
