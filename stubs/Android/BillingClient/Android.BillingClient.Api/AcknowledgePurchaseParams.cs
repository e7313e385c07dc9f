// Stand-in of Google Play Billing (Android.BillingClient.Api): AcknowledgePurchaseParams, the purchase to acknowledge.
namespace Android.BillingClient.Api
{
    public partial class AcknowledgePurchaseParams : Java.Lang.Object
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
            /// Play Billing's Build throws when no purchase token is set; this one accepts a null
            /// token.
            /// </summary>
            public AcknowledgePurchaseParams Build()
            {
                return new AcknowledgePurchaseParams { PurchaseToken = token };
            }
        }
    }
}
