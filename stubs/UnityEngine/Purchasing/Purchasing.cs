// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: the store knows the products
// the code registers and answers every purchase unpaid (OnPurchaseFailed, UserCancelled). Only a
// test's own call, StandInStore.PayNextPurchase(receipt), makes the next purchase pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2,
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2,
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase => true;

        /// Null until a purchase of it has been paid.
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions) m_Products.Add(new Product(d));
        }

        /// Looks up by id or store-specific id; null when the store does not know it.
        public Product WithID(string id) =>
            m_Products.Find(p => p.definition.id == id) ?? m_Products.Find(p => p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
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

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance() => s_Instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        /// A product id the store sells; the store-specific id is the same id.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// The stand-in store is always reachable: the listener hears OnInitialized at once.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.m_Products);
            listener.OnInitialized(store, store);
        }
    }

    /// The stand-in store (controller and extension provider). Not Unity IAP API apart from the
    /// interfaces; PayNextPurchase is the test's own control.
    public sealed class StandInStore : IStoreController, IExtensionProvider
    {
        static string s_NextReceipt;

        readonly IStoreListener m_Listener;

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            m_Listener = listener;
            products = new ProductCollection(definitions);
        }

        /// For tests only: the next InitiatePurchase (of any store) pays, handing the listener's
        /// ProcessPurchase a product that holds this receipt. Passing null withdraws it. Nothing in
        /// the stand-in calls this.
        public static void PayNextPurchase(string receipt) => s_NextReceipt = receipt;

        public ProductCollection products { get; }

        /// Unpaid unless a test called PayNextPurchase: OnPurchaseFailed(product, UserCancelled).
        public void InitiatePurchase(Product product)
        {
            string receipt = s_NextReceipt;
            s_NextReceipt = null;
            if (receipt == null)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            product.receipt = receipt;
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// No platform extensions exist on this device.
        public T GetExtension<T>() where T : IStoreExtension => default;
    }
}
