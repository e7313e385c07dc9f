// Stand-in of Google Play Billing (Android.BillingClient.Api): QueryPurchasesResult, the answer of QueryPurchasesAsync.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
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
}
