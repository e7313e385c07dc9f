// Stand-in of Google Play Billing (Android.BillingClient.Api): BillingFlowParams, the products of a purchase flow.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial class BillingFlowParams : Java.Lang.Object
    {
        internal IList<ProductDetailsParams> ProductDetailsParamsList { get; private set; } = new List<ProductDetailsParams>();

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            IList<ProductDetailsParams> list = new List<ProductDetailsParams>();

            public Builder SetProductDetailsParamsList(IList<ProductDetailsParams> productDetailsParamsList)
            {
                list = new List<ProductDetailsParams>(productDetailsParamsList);
                return this;
            }

            /// <summary>
            /// Play Billing's Build throws when the product list is empty; this one accepts it.
            /// </summary>
            public BillingFlowParams Build()
            {
                return new BillingFlowParams { ProductDetailsParamsList = list };
            }
        }

        public partial class ProductDetailsParams : Java.Lang.Object
        {
            internal ProductDetails ProductDetails { get; private set; }

            internal string OfferToken { get; private set; }

            public static Builder NewBuilder()
            {
                return new Builder();
            }

            public partial class Builder : Java.Lang.Object
            {
                ProductDetails productDetails;
                string offerToken;

                public Builder SetProductDetails(ProductDetails productDetails)
                {
                    this.productDetails = productDetails;
                    return this;
                }

                public Builder SetOfferToken(string offerToken)
                {
                    this.offerToken = offerToken;
                    return this;
                }

                /// <summary>
                /// Play Billing's Build throws without ProductDetails; this one accepts null.
                /// </summary>
                public ProductDetailsParams Build()
                {
                    return new ProductDetailsParams { ProductDetails = productDetails, OfferToken = offerToken };
                }
            }
        }
    }
}
