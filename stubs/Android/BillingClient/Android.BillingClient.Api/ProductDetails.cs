// Stand-in of Google Play Billing (Android.BillingClient.Api): ProductDetails with its offers. The
// stand-in store describes any product id it is asked about: title = id, a plain price.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial class ProductDetails : Java.Lang.Object
    {
        const string PlainPrice = "$1.99";
        const long PlainPriceMicros = 1990000;

        readonly IList<SubscriptionOfferDetails> subscriptionOffers;
        readonly OneTimePurchaseOfferDetails oneTimeOffer;

        internal ProductDetails(string productId, string productType)
        {
            ProductId = productId;
            ProductType = productType;
            Title = productId;
            Name = productId;
            Description = productId;
            if (productType == BillingClient.ProductType.Subs)
            {
                var phase = new PricingPhase(PlainPrice, PlainPriceMicros, "USD", "P1M");
                subscriptionOffers = new List<SubscriptionOfferDetails>
                {
                    new SubscriptionOfferDetails("offer-" + productId, new PricingPhases(new List<PricingPhase> { phase })),
                };
            }
            else
            {
                oneTimeOffer = new OneTimePurchaseOfferDetails(PlainPrice, PlainPriceMicros, "USD");
            }
        }

        public string ProductId { get; }

        public string ProductType { get; }

        public string Title { get; }

        public string Name { get; }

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
            internal PricingPhase(string formattedPrice, long priceAmountMicros, string currency, string billingPeriod)
            {
                FormattedPrice = formattedPrice;
                PriceAmountMicros = priceAmountMicros;
                PriceCurrencyCode = currency;
                BillingPeriod = billingPeriod;
            }

            public string FormattedPrice { get; }

            public long PriceAmountMicros { get; }

            public string PriceCurrencyCode { get; }

            public string BillingPeriod { get; }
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
            internal OneTimePurchaseOfferDetails(string formattedPrice, long priceAmountMicros, string currency)
            {
                FormattedPrice = formattedPrice;
                PriceAmountMicros = priceAmountMicros;
                PriceCurrencyCode = currency;
            }

            public string FormattedPrice { get; }

            public long PriceAmountMicros { get; }

            public string PriceCurrencyCode { get; }
        }
    }
}
