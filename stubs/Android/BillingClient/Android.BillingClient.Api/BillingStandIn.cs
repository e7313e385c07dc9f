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

        /// <summary>Adds a purchased, not yet acknowledged purchase of the product (tests only).</summary>
        public static Purchase AddPurchaseForTest(string productId)
        {
            var purchase = new Purchase(productId, ProductTypeOf(productId), PurchaseState.Purchased,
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

        static string ProductTypeOf(string productId)
        {
            return productId != null && (productId.Contains(".sub.") || productId.Contains("subscription"))
                ? BillingClient.ProductType.Subs
                : BillingClient.ProductType.Inapp;
        }

        internal static List<Purchase> Purchases(string productType)
        {
            lock (purchases)
                return purchases.Where(p => p.ProductType == productType).ToList();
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
