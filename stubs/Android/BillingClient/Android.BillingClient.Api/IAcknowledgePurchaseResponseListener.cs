// Stand-in of Google Play Billing (Android.BillingClient.Api): IAcknowledgePurchaseResponseListener, told when a purchase is acknowledged.
namespace Android.BillingClient.Api
{
    public partial interface IAcknowledgePurchaseResponseListener
    {
        void OnAcknowledgePurchaseResponse(BillingResult billingResult);
    }
}
