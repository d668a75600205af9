// Stand-in for Unity IAP (UnityEngine.Purchasing): initialisation hands the listener a store controller with the
// products the builder added, each listed at StandardPurchasingModule.Instance().Price, which the store leaves
// unset unless a test sets it. The store answers unpaid: a purchase ends in OnPurchaseFailed(PaymentDeclined),
// unless a test's own call to StandardPurchasingModule.AllowNextPurchase() came first, when it pays, gives the
// product a receipt and calls ProcessPurchase. The Apple extension's RestoreTransactions hands back the
// non-consumables paid for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only NonConsumable exists here; Unity IAP also has Consumable and Subscription.
    /// </summary>
    public enum ProductType { NonConsumable }
    /// <summary>
    /// Only NoProductsAvailable exists here; Unity IAP also has PurchasingUnavailable and
    /// AppNotKnown.
    /// </summary>
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    /// <summary>
    /// Only Complete exists here; Unity IAP also has Pending, which leaves the purchase open until
    /// the app confirms it.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }

    public class StandardPurchasingModule
    {
        static StandardPurchasingModule s_instance;
        static StandardPurchasingModule() { EngineHost.Resetting += () => s_instance = null; }
        public static StandardPurchasingModule Instance() { return s_instance ?? (s_instance = new StandardPurchasingModule()); }

        public string Price { get; set; }
        internal bool m_payNext;

        // For a test's own call only: the store pays the next purchase instead of declining it.
        public static void AllowNextPurchase() { Instance().m_payNext = true; }
    }

    public class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule m_module;
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
        ConfigurationBuilder(StandardPurchasingModule module) { m_module = module; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(module); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!m_products.Exists(p => p.id == id)) m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
    }

    public class ProductMetadata { public string localizedPriceString { get; internal set; } }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_all;
        internal ProductCollection(List<Product> all) { m_all = all; }
        public Product WithID(string id) { return m_all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>(); }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.m_products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            List<Product> products = builder.m_products.Select(d => new Product
            {
                definition = d, availableToPurchase = true, metadata = new ProductMetadata { localizedPriceString = builder.m_module.Price }
            }).ToList();
            Store store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_listener;
        public ProductCollection products { get; private set; }

        public Store(IStoreListener listener, ProductCollection collection) { m_listener = listener; products = collection; }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.availableToPurchase || !products.m_all.Contains(product))
            {
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            StandardPurchasingModule module = StandardPurchasingModule.Instance();
            if (!module.m_payNext)
            {
                Debug.Log("Store: payment for " + product.definition.id + " declined");
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            module.m_payNext = false;
            product.receipt = Guid.NewGuid().ToString("N");
            Debug.Log("Store: " + product.definition.id + " paid " + product.metadata.localizedPriceString);
            // The listener's result is only logged here, and the purchase counts as finished
            // either way; in Unity IAP a Pending result keeps the transaction open until the app
            // confirms it.
            Debug.Log("Store: purchase of " + product.definition.id + " processed: " + m_listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public T GetExtension<T>() { return this is T extension ? extension : default(T); }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product p in products.m_all.Where(p => p.hasReceipt && p.definition.type == ProductType.NonConsumable).ToList())
                m_listener.ProcessPurchase(new PurchaseEventArgs(p));
            // The callback always gets true here, even when there is nothing to restore; Unity IAP
            // passes whether the restore succeeded.
            if (callback != null) callback(true);
        }
    }
}

// IAPManager imports this namespace (receipt validation) and calls nothing in it; this type keeps the namespace.
namespace UnityEngine.Purchasing.Security
{
    public class PurchaseReceipt { }
}
