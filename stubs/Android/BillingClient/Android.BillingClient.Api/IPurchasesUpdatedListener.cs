// Stand-in of Google Play Billing (Android.BillingClient.Api): IPurchasesUpdatedListener, told the outcome of a purchase flow.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases);
    }
}
