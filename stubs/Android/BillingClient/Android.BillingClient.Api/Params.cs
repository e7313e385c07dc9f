// Stand-in of Google Play Billing (Android.BillingClient.Api): the request parameter objects and their builders.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    public partial class PendingPurchasesParams : Java.Lang.Object
    {
        internal bool OneTimeProductsEnabled { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            bool oneTimeProducts;

            public Builder EnableOneTimeProducts()
            {
                oneTimeProducts = true;
                return this;
            }

            public PendingPurchasesParams Build()
            {
                return new PendingPurchasesParams { OneTimeProductsEnabled = oneTimeProducts };
            }
        }
    }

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

                public Product Build()
                {
                    return new Product { ProductId = productId, ProductType = productType };
                }
            }
        }
    }

    public partial class QueryPurchasesParams : Java.Lang.Object
    {
        internal string ProductType { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            string productType;

            public Builder SetProductType(string productType)
            {
                this.productType = productType;
                return this;
            }

            public QueryPurchasesParams Build()
            {
                return new QueryPurchasesParams { ProductType = productType };
            }
        }
    }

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

                public ProductDetailsParams Build()
                {
                    return new ProductDetailsParams { ProductDetails = productDetails, OfferToken = offerToken };
                }
            }
        }
    }

    public partial class AcknowledgePurchaseParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            string token;

            public Builder SetPurchaseToken(string purchaseToken)
            {
                token = purchaseToken;
                return this;
            }

            public AcknowledgePurchaseParams Build()
            {
                return new AcknowledgePurchaseParams { PurchaseToken = token };
            }
        }
    }

    public partial class ConsumeParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public partial class Builder : Java.Lang.Object
        {
            string token;

            public Builder SetPurchaseToken(string purchaseToken)
            {
                token = purchaseToken;
                return this;
            }

            public ConsumeParams Build()
            {
                return new ConsumeParams { PurchaseToken = token };
            }
        }
    }
}
