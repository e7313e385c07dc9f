// Stand-in of Google Play Billing (Android.BillingClient.Api): Purchase and PurchaseState.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public enum PurchaseState
    {
        UnspecifiedState = 0,
        Purchased = 1,
        Pending = 2,
    }

    public partial class Purchase : Java.Lang.Object
    {
        internal Purchase(string productId, PurchaseState state, long purchaseTime, string token)
        {
            // Always one product here; a Play purchase can hold several products.
            Products = new List<string> { productId };
            PurchaseState = state;
            PurchaseTime = purchaseTime;
            PurchaseToken = token;
        }

        public IList<string> Products { get; }

        public PurchaseState PurchaseState { get; }

        /// <summary>Milliseconds since the epoch.</summary>
        public long PurchaseTime { get; }

        public string PurchaseToken { get; }

        public bool IsAcknowledged { get; internal set; }
    }
}
