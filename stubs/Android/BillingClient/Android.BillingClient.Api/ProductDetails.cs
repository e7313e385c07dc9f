// Stand-in of Google Play Billing (Android.BillingClient.Api): ProductDetails with its offers. The
// stand-in store describes any product id it is asked about: title and description = id, a plain price.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial class ProductDetails : Java.Lang.Object
    {
        /// <summary>
        /// Every product gets this one price; Play Billing gives the price set for the product,
        /// formatted in the user's currency.
        /// </summary>
        const string PlainPrice = "$1.99";

        readonly IList<SubscriptionOfferDetails> subscriptionOffers;
        readonly OneTimePurchaseOfferDetails oneTimeOffer;

        internal ProductDetails(string productId, string productType)
        {
            ProductId = productId;
            ProductType = productType;
            Title = productId;
            Description = productId;
            if (productType == BillingClient.ProductType.Subs)
            {
                // One offer with a single phase; on Play an offer can have several phases, such as
                // a free trial before the recurring price.
                var phase = new PricingPhase(PlainPrice);
                subscriptionOffers = new List<SubscriptionOfferDetails>
                {
                    new SubscriptionOfferDetails("offer-" + productId, new PricingPhases(new List<PricingPhase> { phase })),
                };
            }
            else
            {
                oneTimeOffer = new OneTimePurchaseOfferDetails(PlainPrice);
            }
        }

        public string ProductId { get; }

        public string ProductType { get; }

        public string Title { get; }

        public string Description { get; }

        /// <summary>The offers of a subscription; null for a one-time product.</summary>
        public IList<SubscriptionOfferDetails> GetSubscriptionOfferDetails()
        {
            return subscriptionOffers;
        }

        /// <summary>The offer of a one-time product; null for a subscription.</summary>
        public OneTimePurchaseOfferDetails GetOneTimePurchaseOfferDetails()
        {
            return oneTimeOffer;
        }

        public partial class PricingPhase : Java.Lang.Object
        {
            internal PricingPhase(string formattedPrice)
            {
                FormattedPrice = formattedPrice;
            }

            public string FormattedPrice { get; }
        }

        public partial class PricingPhases : Java.Lang.Object
        {
            internal PricingPhases(IList<PricingPhase> list)
            {
                PricingPhaseList = list;
            }

            public IList<PricingPhase> PricingPhaseList { get; }
        }

        public partial class SubscriptionOfferDetails : Java.Lang.Object
        {
            internal SubscriptionOfferDetails(string offerToken, PricingPhases phases)
            {
                OfferToken = offerToken;
                PricingPhases = phases;
            }

            public string OfferToken { get; }

            public PricingPhases PricingPhases { get; }
        }

        public partial class OneTimePurchaseOfferDetails : Java.Lang.Object
        {
            internal OneTimePurchaseOfferDetails(string formattedPrice)
            {
                FormattedPrice = formattedPrice;
            }

            public string FormattedPrice { get; }
        }
    }
}
