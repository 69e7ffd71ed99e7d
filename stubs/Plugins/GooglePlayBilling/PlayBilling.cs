// Stand-in for Google Play Billing: the account's side of the store (what is on sale, what was paid and is
// owned). It answers that nothing was paid: its hook Paid is null, that is unpaid, and only a test's own code
// sets it (internal: the tests reach it through InternalsVisibleTo, the Player's call does not).
// A paid purchase is owned until it is consumed, has its own order id (unique across devices, as Google
// Play's are), a purchase token made from that order with the signing key (as the store's server checks it),
// and carries a signature that AndroidStore.Verify accepts. The game reaches it through its Java plugin,
// com.melrilor.AndroidStore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GooglePlayBilling
{
    /// <summary>A purchase that Google Play holds for the account.</summary>
    public sealed class PlayPurchase
    {
        public string ProductId;
        public string OrderId;
        public string PurchaseToken;
        public bool Subscription;
        public string Json;
        public string Signature;
    }

    /// <summary>The account's billing state, and the calls a test makes to set it.</summary>
    public static class PlayBilling
    {
        private const string SigningKey = "google-play-billing-stand-in";

        private static readonly Dictionary<string, KeyValuePair<string, long>> s_prices = new Dictionary<string, KeyValuePair<string, long>>();
        private static readonly List<PlayPurchase> s_owned = new List<PlayPurchase>();

        /// <summary>Whether the device's Play Store supports in-app products and subscriptions.</summary>
        public static bool BillingSupported = true;
        public static bool SubscriptionsSupported = true;

        /// <summary>The currency of the account's prices.</summary>
        public static string CurrencyCode = "USD";

        /// <summary>
        /// Whether a purchase of the product is paid. Null, that is unpaid, unless a test sets it: without it,
        /// every purchase answers that nothing was paid.
        /// </summary>
        internal static Func<string, bool> Paid;

        /// <summary>Sets the price that the product details show (price in micros, e.g. 990000 for 0.99).</summary>
        public static void SetPrice(string productId, string formattedPrice, long priceAmountMicros)
        {
            s_prices[productId] = new KeyValuePair<string, long>(formattedPrice, priceAmountMicros);
        }

        /// <summary>The purchases that are paid and not consumed.</summary>
        public static IList<PlayPurchase> Owned
        {
            get { return s_owned.AsReadOnly(); }
        }

        /// <summary>Forgets the test's hook, every price and purchase.</summary>
        public static void Reset()
        {
            Paid = null;
            s_prices.Clear();
            s_owned.Clear();
            BillingSupported = true;
            SubscriptionsSupported = true;
            CurrencyCode = "USD";
        }

        #region The plugin's side

        internal static string ProductDetails(string productId, bool subscription)
        {
            KeyValuePair<string, long> price;
            if (!s_prices.TryGetValue(productId, out price))
            {
                price = new KeyValuePair<string, long>("$0.99", 990000L);
            }

            var details = new Dictionary<string, object>
            {
                { "productId", productId },
                { "type", subscription ? "subs" : "inapp" },
                { "price", price.Key },
                { "price_amount_micros", price.Value },
                { "price_currency_code", CurrencyCode },
                { "title", productId },
                { "description", string.Empty }
            };
            return JsonSerializer.Serialize(details);
        }

        /// <summary>Takes payment for a purchase: only a test's hook lets it through.</summary>
        internal static PlayPurchase TryPay(string productId, bool subscription, string packageName)
        {
            if (Paid == null || !Paid(productId))
            {
                return null;
            }

            var purchase = new PlayPurchase
            {
                ProductId = productId,
                Subscription = subscription,
                OrderId = Random.Shared.NextInt64(100000000000000000L).ToString("'GPA.'0000-0000-0000-00000", CultureInfo.InvariantCulture)
            };
            purchase.PurchaseToken = Sign(purchase.OrderId);

            var data = new Dictionary<string, object>
            {
                { "orderId", purchase.OrderId },
                { "packageName", packageName },
                { "productId", productId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "developerPayload", string.Empty },
                { "purchaseToken", purchase.PurchaseToken }
            };
            purchase.Json = JsonSerializer.Serialize(data);
            purchase.Signature = Sign(purchase.Json);
            s_owned.Add(purchase);
            return purchase;
        }

        internal static bool IsOwned(string productId)
        {
            return s_owned.Exists(p => p.ProductId == productId);
        }

        internal static PlayPurchase Consume(string purchaseToken)
        {
            PlayPurchase purchase = s_owned.Find(p => p.PurchaseToken == purchaseToken);
            if (purchase != null)
            {
                s_owned.Remove(purchase);
            }
            return purchase;
        }

        internal static string Sign(string text)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SigningKey)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        #endregion
    }
}
