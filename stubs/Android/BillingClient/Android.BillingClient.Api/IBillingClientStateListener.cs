// Stand-in of Google Play Billing (Android.BillingClient.Api): IBillingClientStateListener, told when the connection is set up or lost.
namespace Android.BillingClient.Api
{
    public partial interface IBillingClientStateListener
    {
        void OnBillingServiceDisconnected();

        void OnBillingSetupFinished(BillingResult billingResult);
    }
}
