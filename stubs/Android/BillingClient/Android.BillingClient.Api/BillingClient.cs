// Stand-in of Google Play Billing (Android.BillingClient.Api): BillingClient. A plain stand-in: it
// connects at once, lists the products asked for, answers that nothing was bought, and records a
// launched billing flow as an intent that the user cancels. Only a test may add a purchase
// (BillingStandIn.AddPurchaseForTest).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Stub;

namespace Android.BillingClient.Api
{
    public abstract partial class BillingClient : Java.Lang.Object
    {
        protected BillingClient()
        {
        }

        protected BillingClient(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static Builder NewBuilder(Android.Content.Context context)
        {
            return new Builder(context);
        }

        public abstract bool IsReady { get; }

        public abstract void StartConnection(IBillingClientStateListener listener);

        public abstract Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams @params);

        public abstract Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams @params);

        public abstract BillingResult LaunchBillingFlow(Android.App.Activity activity, BillingFlowParams @params);

        public abstract void AcknowledgePurchase(AcknowledgePurchaseParams @params, IAcknowledgePurchaseResponseListener listener);

        public abstract Task<ConsumeResult> ConsumeAsync(ConsumeParams @params);

        /// <summary>The product types of Play Billing.</summary>
        public static partial class ProductType
        {
            public const string Inapp = "inapp";
            public const string Subs = "subs";
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Android.Content.Context context;
            IPurchasesUpdatedListener listener;
            PendingPurchasesParams pendingPurchasesParams;

            internal Builder(Android.Content.Context context)
            {
                this.context = context;
            }

            public Builder SetListener(IPurchasesUpdatedListener listener)
            {
                this.listener = listener;
                return this;
            }

            public Builder EnablePendingPurchases(PendingPurchasesParams pendingPurchasesParams)
            {
                this.pendingPurchasesParams = pendingPurchasesParams;
                return this;
            }

            public BillingClient Build()
            {
                if (context == null)
                    throw new ArgumentException("Please provide a valid Context.");
                if (listener == null)
                    throw new ArgumentException("Please provide a valid listener for purchases updates.");
                if (pendingPurchasesParams == null)
                    throw new ArgumentException("Pending purchases for one-time products must be supported.");
                return new StandInBillingClient(context, listener);
            }
        }
    }

    /// <summary>The working part of the stand-in BillingClient.</summary>
    sealed class StandInBillingClient : BillingClient
    {
        readonly Android.Content.Context context;
        IPurchasesUpdatedListener purchasesListener;
        bool ready;

        internal StandInBillingClient(Android.Content.Context context, IPurchasesUpdatedListener listener)
        {
            this.context = context;
            purchasesListener = listener;
        }

        public override bool IsReady => ready;

        public override void StartConnection(IBillingClientStateListener listener)
        {
            AndroidX.StandIn.MainLooper.Post(() =>
            {
                ready = true;
                listener?.OnBillingSetupFinished(BillingResult.Of(BillingResponseCode.Ok));
            });
        }

        /// <summary>
        /// Every product asked for gets details, whatever its id, while Play Billing returns only
        /// the products it knows for the app.
        /// </summary>
        public override Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams @params)
        {
            if (!ready)
                return Task.FromResult(new QueryProductDetailsResult(BillingResult.Of(BillingResponseCode.ServiceDisconnected), new List<ProductDetails>()));
            foreach (var product in @params.ProductList)
                BillingStandIn.LearnProductType(product.ProductId, product.ProductType);
            var details = @params.ProductList.Select(p => new ProductDetails(p.ProductId, p.ProductType)).ToList();
            return Task.FromResult(new QueryProductDetailsResult(BillingResult.Of(BillingResponseCode.Ok), details));
        }

        public override Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams @params)
        {
            if (!ready)
                return Task.FromResult(new QueryPurchasesResult(BillingResult.Of(BillingResponseCode.ServiceDisconnected), new List<Purchase>()));
            var purchases = BillingStandIn.Purchases(@params.ProductType);
            return Task.FromResult(new QueryPurchasesResult(BillingResult.Of(BillingResponseCode.Ok), purchases));
        }

        /// <summary>
        /// No purchase screen appears, where Play Billing shows its purchase UI: the flow is sent
        /// to the device as an intent, and the listener then always gets UserCancelled with no
        /// purchases.
        /// </summary>
        public override BillingResult LaunchBillingFlow(Android.App.Activity activity, BillingFlowParams @params)
        {
            if (!ready)
                return BillingResult.Of(BillingResponseCode.ServiceDisconnected);
            string products = string.Join(" ", @params.ProductDetailsParamsList.Select(p => p.ProductDetails?.ProductId));
            Device.Send("intent", "billing flow " + products);
            var listener = purchasesListener;
            AndroidX.StandIn.MainLooper.Post(() =>
                listener?.OnPurchasesUpdated(BillingResult.Of(BillingResponseCode.UserCancelled), null));
            return BillingResult.Of(BillingResponseCode.Ok);
        }

        /// <summary>
        /// Answers Ok even before the connection is ready or for a token no purchase has, where
        /// Play Billing reports an error in either case.
        /// </summary>
        public override void AcknowledgePurchase(AcknowledgePurchaseParams @params, IAcknowledgePurchaseResponseListener listener)
        {
            BillingStandIn.Acknowledge(@params.PurchaseToken);
            AndroidX.StandIn.MainLooper.Post(() =>
                listener?.OnAcknowledgePurchaseResponse(BillingResult.Of(BillingResponseCode.Ok)));
        }

        public override Task<ConsumeResult> ConsumeAsync(ConsumeParams @params)
        {
            BillingStandIn.Consume(@params.PurchaseToken);
            return Task.FromResult(new ConsumeResult(BillingResult.Of(BillingResponseCode.Ok), @params.PurchaseToken));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ready = false;
                purchasesListener = null;
            }
            base.Dispose(disposing);
        }
    }
}
