// Stand-in for the store's billing (Unity IAP): the store answers at once and declines unless a test approves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public ProductMetadata(string priceString, string title, string description)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// The stub always reports true, while Unity IAP reflects whether the store offers the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt { get; internal set; }
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all => list.ToArray();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore.Store(listener);
            var catalogue = StandInStore.ReadCatalogue();
            var owned = StandInStore.Owned();
            foreach (ProductDefinition d in builder.products)
            {
                string[] f = catalogue.TryGetValue(d.id, out string[] line) ? line : new[] { d.id, "", "", "" };
                store.products.list.Add(new Product(d, new ProductMetadata(f[3], f[1], f[2])) { hasReceipt = owned.Contains(d.id) });
            }
            listener.OnInitialized(store, store);
        }
    }

    // The test side of the store: a purchase succeeds only after ApproveNextPurchase().
    public static class StandInStore
    {
        const string OwnedKey = "StandInStore.owned";
        static bool approveNext;
        public static void ApproveNextPurchase() => approveNext = true;
        public static void Reset() => approveNext = false;

        internal static Dictionary<string, string[]> ReadCatalogue()
        {
            var result = new Dictionary<string, string[]>();
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "IAPProductCatalog.txt");
            if (!File.Exists(file)) return result;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split('|');
                if (f.Length == 4) result[f[0].Trim()] = f;
            }
            return result;
        }

        internal static List<string> Owned() =>
            PlayerPrefs.GetString(OwnedKey).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();

        internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
            public void InitiatePurchase(Product product)
            {
                if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                if (!approveNext) { listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled); return; }
                approveNext = false;
                List<string> owned = Owned();
                if (!owned.Contains(product.definition.id))
                {
                    owned.Add(product.definition.id);
                    PlayerPrefs.SetString(OwnedKey, string.Join(",", owned));
                    PlayerPrefs.Save();
                }
                product.hasReceipt = true;
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            /// <summary>
            /// The stub has an empty body. In Unity IAP this completes a purchase whose
            /// ProcessPurchase returned Pending, and the stub ignores that result anyway.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// The stub replays every id in the owned list, consumables included, and then reports
            /// success. Apple's restore returns only non-consumables and subscriptions.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (string id in Owned())
                {
                    Product p = products.WithID(id);
                    if (p == null) continue;
                    p.hasReceipt = true;
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
                callback(true);
            }
        }
    }
}
