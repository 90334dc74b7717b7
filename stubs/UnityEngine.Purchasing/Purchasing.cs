// Stand-in for Unity IAP (UnityEngine.Purchasing): an app store that answers every purchase unpaid.
// Initialize answers OnInitialized at once with the products the builder added (title = id, price "$0.99",
// available to purchase); InitiatePurchase is answered with OnPurchaseFailed(PaymentDeclined). Only a test's
// own call, StandInStore.CompletePurchaseForTest(productId), makes a purchase complete.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return s_instance;
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    //-- Store-specific product ids: id -> the stores it is used in.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                m_ids[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id));
            return this;
        }

        //-- This store is none of those named in storeIDs, so the product keeps its own id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return AddProduct(id, type);
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
            storeSpecificId = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string localizedTitle { get; private set; }

        internal ProductMetadata(string priceString, decimal price, string title)
        {
            localizedPriceString = priceString;
            localizedPrice = price;
            localizedTitle = title;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        //-- null until a purchase of it completes.
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("$0.99", 0.99m, definition.id);
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> m_products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition definition in definitions)
            {
                m_products.Add(new Product(definition));
            }
        }

        //-- null when no product has that id, as in Unity IAP.
        public Product WithID(string id)
        {
            return m_products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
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

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder);
        }
    }

    //-- The stand-in store itself, and the hooks tests use.
    public static class StandInStore
    {
        static IStoreListener s_listener;
        static Controller s_controller;
        static int s_transactionCount;
        static readonly List<string> s_initiated = new List<string>();

        //-- The ids of the purchases the game asked the store for, in order.
        public static IReadOnlyList<string> PurchasesInitiated { get { return s_initiated; } }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_listener = listener;
            s_controller = new Controller(listener, new ProductCollection(builder.m_products));
            listener.OnInitialized(s_controller, s_controller);
        }

        //-- Completes a purchase of productId as if the player had paid: the listener's ProcessPurchase gets it.
        //-- Returns true when the listener answered Complete; false for an unknown id or before Initialize.
        public static bool CompletePurchaseForTest(string productId)
        {
            if (s_listener == null)
            {
                return false;
            }
            Product product = s_controller.products.WithID(productId);
            if (product == null)
            {
                return false;
            }
            s_transactionCount++;
            product.transactionID = "standin-" + s_transactionCount;
            return s_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete;
        }

        //-- Forgets the listener and the controller, as on a fresh start.
        public static void ResetForTest()
        {
            s_listener = null;
            s_controller = null;
            s_transactionCount = 0;
            s_initiated.Clear();
        }

        class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_listener;

            public ProductCollection products { get; private set; }

            public Controller(IStoreListener listener, ProductCollection products)
            {
                m_listener = listener;
                this.products = products;
            }

            //-- Every purchase is answered unpaid.
            public void InitiatePurchase(Product product)
            {
                s_initiated.Add(product.definition.id);
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>()
            {
                return this is T extension ? extension : default(T);
            }

            //-- Nothing was ever bought, so nothing is restored.
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}
