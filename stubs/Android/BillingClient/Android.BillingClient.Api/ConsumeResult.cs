// Stand-in of Google Play Billing (Android.BillingClient.Api): ConsumeResult, the answer of ConsumeAsync.
namespace Android.BillingClient.Api
{
    public partial class ConsumeResult
    {
        public ConsumeResult(BillingResult result, string purchaseToken)
        {
            BillingResult = result;
            PurchaseToken = purchaseToken;
        }

        public BillingResult BillingResult { get; }

        public string PurchaseToken { get; }
    }
}
