// Stand-in for the Google Play store behind Unity IAP: products, purchases, receipts and their acknowledgement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// One store account per device (persistentDataPath). A purchase is unpaid unless a test marked
    /// the product paid; a paid one gets a Google-Play-shaped receipt that later inits deliver again.
    /// </summary>
    public static class StandInStore
    {
        private class Account
        {
            public readonly Dictionary<string, string> paidTokens = new Dictionary<string, string>();
            public readonly Dictionary<string, string> receipts = new Dictionary<string, string>();
        }

        private static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

        private static Account Current
        {
            get
            {
                var key = Application.persistentDataPath ?? string.Empty;
                if (!accounts.TryGetValue(key, out var account)) accounts[key] = account = new Account();
                return account;
            }
        }

        /// <summary>Tests only: the next purchase of this product on this device is paid. Returns its purchase token.</summary>
        public static string MarkPaid(string productId)
        {
            var token = "token-" + productId + "-" + Guid.NewGuid().ToString("N");
            Current.paidTokens[productId] = token;
            return token;
        }

        /// <summary>
        /// As Google Play's store: with no network it stays uninitialised, with no callback, and
        /// initialises at the first frame that the network is reachable.
        /// </summary>
        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                StandIn.Print("[store] init waits for the network");
                Engine.WaitUntil(() =>
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable) return false;
                    Initialize(listener, builder);
                    return true;
                });
                return;
            }
            var account = Current;
            var products = builder.products.Select(d => new Product(d, Metadata(d.id))).ToArray();
            foreach (var p in products)
                if (account.receipts.TryGetValue(p.definition.id, out var r)) p.receipt = r;
            StandIn.Print("[store] init " + products.Length + " products, " + products.Count(p => p.receipt != null) + " with a receipt");
            listener.OnInitialized(new Controller(listener, new ProductCollection(products)), new Extensions());
        }

        private static ProductMetadata Metadata(string id)
        {
            var fields = id.Split('.');
            decimal price = 9.99m;
            // The price comes from the id's last two dot-separated fields when both are all
            // digits: "coins.4.99" gives 4.99 and "$4.99", "gems" gives the default 9.99,
            // "x.05.50" gives 5.50 because int.Parse drops the leading zero, and a first field too
            // long for an int makes int.Parse throw.
            if (fields.Length >= 2 && fields[^2].All(char.IsDigit) && fields[^1].All(char.IsDigit) && fields[^1].Length > 0 && fields[^2].Length > 0)
                price = decimal.Parse(int.Parse(fields[^2]) + "." + fields[^1], CultureInfo.InvariantCulture);
            return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), id, id, "USD", price);
        }

        private static string Receipt(string productId, string token)
        {
            var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            var json = JsonSerializer.Serialize(new Dictionary<string, string> { { "packageName", Application.identifier }, { "productId", productId }, { "purchaseToken", token } }, options);
            // The signature is a fixed text, so no check against a Google Play key would accept
            // it.
            var payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "standin-signature" } }, options);
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", token }, { "Payload", payload } }, options);
        }

        private class Controller : IStoreController
        {
            private readonly IStoreListener listener;
            public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                var id = product.definition.id;
                StandIn.Print("[store] purchase " + id + " " + product.metadata.localizedPriceString);
                var account = Current;
                if (!account.paidTokens.TryGetValue(id, out var token))
                {
                    StandIn.Print("[store] result " + id + ": unpaid (" + PurchaseFailureReason.PaymentDeclined + ")");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                account.paidTokens.Remove(id);
                product.receipt = account.receipts[id] = Receipt(id, token);
                product.transactionID = token;
                var result = listener.ProcessPurchase(new PurchaseEventArgs(product));
                StandIn.Print("[store] result " + id + ": paid, " + result);
            }
        }

        private class Extensions : IExtensionProvider
        {
            /// <summary>
            /// Every extension comes back as null in this stub, so a call on it throws; Unity IAP
            /// returns an extension object.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => default;
        }
    }
}
