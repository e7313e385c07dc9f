// Stand-in of Google Play Billing (Android.BillingClient.Api): PendingPurchasesParams, which pending purchases the app supports.
namespace Android.BillingClient.Api
{
    public partial class PendingPurchasesParams : Java.Lang.Object
    {
        internal bool OneTimeProductsEnabled { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            bool oneTimeProducts;

            public Builder EnableOneTimeProducts()
            {
                oneTimeProducts = true;
                return this;
            }

            public PendingPurchasesParams Build()
            {
                return new PendingPurchasesParams { OneTimeProductsEnabled = oneTimeProducts };
            }
        }
    }
}
