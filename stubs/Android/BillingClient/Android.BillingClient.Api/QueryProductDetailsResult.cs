// Stand-in of Google Play Billing (Android.BillingClient.Api): QueryProductDetailsResult, the answer of QueryProductDetailsAsync.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial class QueryProductDetailsResult
    {
        public QueryProductDetailsResult(BillingResult result, IList<ProductDetails> productDetails)
        {
            Result = result;
            ProductDetails = productDetails;
        }

        public BillingResult Result { get; }

        public IList<ProductDetails> ProductDetails { get; }
    }
}
