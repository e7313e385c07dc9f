// Stand-in of Google Play Billing (Android.BillingClient.Api): BillingResult and BillingResponseCode.
namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        NetworkError = 12,
        FeatureNotSupported = -2,
        ServiceDisconnected = -1,
        Ok = 0,
        UserCancelled = 1,
        ServiceUnavailable = 2,
        BillingUnavailable = 3,
        ItemUnavailable = 4,
        DeveloperError = 5,
        Error = 6,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8,
    }

    public partial class BillingResult : Java.Lang.Object
    {
        /// <summary>
        /// Play Billing's BillingResult also carries a DebugMessage, which this one lacks.
        /// </summary>
        public BillingResponseCode ResponseCode { get; private set; }

        internal static BillingResult Of(BillingResponseCode code)
        {
            return new BillingResult { ResponseCode = code };
        }
    }
}
