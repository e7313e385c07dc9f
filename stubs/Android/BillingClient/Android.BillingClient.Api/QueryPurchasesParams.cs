// Stand-in of Google Play Billing (Android.BillingClient.Api): QueryPurchasesParams, the product type whose purchases to list.
namespace Android.BillingClient.Api
{
    public partial class QueryPurchasesParams : Java.Lang.Object
    {
        internal string ProductType { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            string productType;

            public Builder SetProductType(string productType)
            {
                this.productType = productType;
                return this;
            }

            /// <summary>
            /// A missing type is accepted; Play Billing throws when none is set.
            /// </summary>
            public QueryPurchasesParams Build()
            {
                return new QueryPurchasesParams { ProductType = productType };
            }
        }
    }
}
