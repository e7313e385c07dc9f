/*
 * Carries billing results in an event: product details, purchases, and a flag saying whether
 * product details are included.
 */
using Android.BillingClient.Api;

namespace Com.TalmeRex.Launcher.WinX.Data
{
    public class BillingDataEventArgs : EventArgs
    {
        public bool ContainsSkuDetails { get; set; }
        public IList<ProductDetails>? SkuDetails { get; set; }
        public IList<Purchase>? PurchaseDetails { get; set; }
    }
}
