// Stand-in for the in-app purchase store (Unity IAP): it knows the products it is given and answers every
// purchase and restore as unpaid (failed). Only a test's own call to PayNextPurchase makes one purchase pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StoreController
    {
        private static bool payNext;

        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public StoreController(IEnumerable<string> productIds)
        {
            foreach (string id in productIds)
            {
                products[id] = new Product(id);
            }
        }

        /// <summary>
        /// For tests only: the next purchase of a known product is paid, then the store answers
        /// unpaid again. Nothing in the game or the host calls this.
        /// </summary>
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        internal static void Reset()
        {
            payNext = false;
        }

        /// <summary>
        /// The product with this id, or null if the store was not given it.
        /// </summary>
        public Product WithID(string productId)
        {
            Product product;
            return products.TryGetValue(productId, out product) ? product : null;
        }

        public void InitiatePurchase(string productId, Action<Product> onPurchased, Action<Product> onFailed)
        {
            Product product = WithID(productId);
            bool paid = product != null && payNext;
            Engine.Out.WriteLine("purchase " + productId + (paid ? " paid" : " failed"));

            if (paid)
            {
                payNext = false;
                product.receipt = "stand-in receipt for " + productId;
                onPurchased(product);
            }
            else
            {
                onFailed(product);
            }
        }

        /// <summary>
        /// The store holds no earlier purchases, so a restore never finds any.
        /// </summary>
        public void RestoreTransactions(Action<bool> onRestored)
        {
            Engine.Out.WriteLine("restore failed");
            onRestored(false);
        }
    }
}
