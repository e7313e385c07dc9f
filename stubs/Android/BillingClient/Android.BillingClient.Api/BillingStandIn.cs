// Part of the Google Play Billing stand-in, not of the library: the purchases the stand-in store knows.
// It starts empty (the user has not paid); only a test's own call adds a purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.BillingClient.Api
{
    public static partial class BillingStandIn
    {
        static readonly List<Purchase> purchases = new List<Purchase>();
        static readonly Dictionary<string, string> knownProductTypes = new Dictionary<string, string>();

        /// <summary>Adds a purchased, not yet acknowledged purchase of the product (tests only).</summary>
        public static Purchase AddPurchaseForTest(string productId)
        {
            var purchase = new Purchase(productId, PurchaseState.Purchased,
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), "token-" + productId + "-" + Guid.NewGuid().ToString("N"));
            lock (purchases)
                purchases.Add(purchase);
            return purchase;
        }

        /// <summary>Forgets every purchase (tests only).</summary>
        public static void ClearPurchasesForTest()
        {
            lock (purchases)
                purchases.Clear();
        }

        /// <summary>Remembers the type under which the app asked about a product.</summary>
        internal static void LearnProductType(string productId, string productType)
        {
            if (productId == null || productType == null)
                return;
            lock (knownProductTypes)
                knownProductTypes[productId] = productType;
        }

        /// <summary>The type the app asked about the product with; otherwise guessed from its id.</summary>
        static string ProductTypeOf(string productId)
        {
            lock (knownProductTypes)
            {
                if (productId != null && knownProductTypes.TryGetValue(productId, out var type))
                    return type;
            }
            return productId != null && (productId.Contains(".sub.") || productId.Contains("subscription"))
                ? BillingClient.ProductType.Subs
                : BillingClient.ProductType.Inapp;
        }

        internal static List<Purchase> Purchases(string productType)
        {
            lock (purchases)
                return purchases.Where(p => ProductTypeOf(p.Products[0]) == productType).ToList();
        }

        internal static void Acknowledge(string token)
        {
            lock (purchases)
            {
                foreach (var p in purchases.Where(p => p.PurchaseToken == token))
                    p.IsAcknowledged = true;
            }
        }

        internal static void Consume(string token)
        {
            lock (purchases)
                purchases.RemoveAll(p => p.PurchaseToken == token);
        }
    }
}
