// Stand-in of Google Play Billing (Android.BillingClient.Api): ConsumeParams, the purchase to consume.
namespace Android.BillingClient.Api
{
    public partial class ConsumeParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            string token;

            public Builder SetPurchaseToken(string purchaseToken)
            {
                token = purchaseToken;
                return this;
            }

            /// <summary>
            /// Accepts a null token; Play Billing throws when none is set.
            /// </summary>
            public ConsumeParams Build()
            {
                return new ConsumeParams { PurchaseToken = token };
            }
        }
    }
}
