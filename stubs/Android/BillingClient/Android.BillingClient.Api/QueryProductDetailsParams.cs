// Stand-in of Google Play Billing (Android.BillingClient.Api): QueryProductDetailsParams, the products to describe.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial class QueryProductDetailsParams : Java.Lang.Object
    {
        internal IList<Product> ProductList { get; private set; } = new List<Product>();

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            IList<Product> productList = new List<Product>();

            /// <summary>
            /// An empty list is accepted here; Play Billing rejects an empty list or one mixing
            /// product types.
            /// </summary>
            public Builder SetProductList(IList<Product> productList)
            {
                this.productList = new List<Product>(productList);
                return this;
            }

            public QueryProductDetailsParams Build()
            {
                return new QueryProductDetailsParams { ProductList = productList };
            }
        }

        public partial class Product : Java.Lang.Object
        {
            internal string ProductId { get; private set; }

            internal string ProductType { get; private set; }

            public static Builder NewBuilder()
            {
                return new Builder();
            }

            public partial class Builder : Java.Lang.Object
            {
                string productId;
                string productType;

                public Builder SetProductId(string productId)
                {
                    this.productId = productId;
                    return this;
                }

                public Builder SetProductType(string productType)
                {
                    this.productType = productType;
                    return this;
                }

                /// <summary>
                /// A missing id or type is accepted; Play Billing's builder throws
                /// IllegalArgumentException for either.
                /// </summary>
                public Product Build()
                {
                    return new Product { ProductId = productId, ProductType = productType };
                }
            }
        }
    }
}
