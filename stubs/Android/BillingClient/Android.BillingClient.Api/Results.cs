// Stand-in of Google Play Billing (Android.BillingClient.Api): the results of the async queries.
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

    public partial class QueryPurchasesResult
    {
        public QueryPurchasesResult(BillingResult result, IList<Purchase> purchases)
        {
            Result = result;
            Purchases = purchases;
        }

        public BillingResult Result { get; }

        public IList<Purchase> Purchases { get; }
    }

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
