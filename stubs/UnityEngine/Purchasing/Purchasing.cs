// Stand-in for UnityEngine.Purchasing (Unity IAP before 4.8): a store that knows the products the builder registered (no price),
// answers every purchase unpaid unless a test pays it, and restores nothing; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Pending
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        // Set only by tests: the next purchase is paid, then it is false again.
        public static bool PayNextPurchaseForTests;

        public static StandardPurchasingModule Instance() { return _instance; }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                _idByStore[store] = id;
            }
        }

        internal string ForStore(string store)
        {
            string id;
            return _idByStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _idByStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    // The store stand-in has no prices.
    public class ProductMetadata
    {
        public string localizedPriceString { get { return null; } }
        public string isoCurrencyCode { get { return null; } }
        public decimal localizedPrice { get { return 0m; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] _all;

        internal ProductCollection(Product[] all)
        {
            _all = all;
        }

        public Product[] all { get { return _all; } }
        public Product WithID(string id) { return Array.Find(_all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        private readonly HashSet<ProductDefinition> _products = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get { return _products; } }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string store = Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : GooglePlay.Name;
            _products.Add(new ProductDefinition(id, storeIDs.ForStore(store) ?? id, type));
            return this;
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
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

    public static class UnityPurchasing
    {
        // Answers on the next frame, as the real store answers later.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition));
            }
            StandInStore store = new StandInStore(listener, new ProductCollection(products.ToArray()));
            NextFrame(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                Host.Notice("IAP: store initialized with " + products.Count + " products");
                listener.OnInitialized(store, store);
            });
        }

        internal static void NextFrame(Action action)
        {
            Action handler = null;
            handler = () =>
            {
                Host.OnFrame -= handler;
                action();
            };
            Host.OnFrame += handler;
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            _products = products;
        }

        public ProductCollection products { get { return _products; } }

        public void InitiatePurchase(string productId)
        {
            UnityPurchasing.NextFrame(() =>
            {
                Product product = _products.WithID(productId);
                if (product == null)
                {
                    Host.Notice("IAP: purchase of " + productId + " refused: unknown product");
                    _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!StandardPurchasingModule.PayNextPurchaseForTests)
                {
                    Host.Notice("IAP: purchase of " + productId + " refused: unpaid");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                StandardPurchasingModule.PayNextPurchaseForTests = false;
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                Host.Notice("IAP: purchase of " + productId + " paid by the test, transaction " + product.transactionID);
                // The returned result is ignored here; Unity finishes the transaction when
                // ProcessPurchase returns Complete and keeps it pending until
                // ConfirmPendingPurchase when it returns Pending.
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Only logs here; Unity's ConfirmPendingPurchase finishes the pending transaction with
            // the store.
            Host.Notice("IAP: transaction " + product.transactionID + " of " + product.definition.id + " confirmed");
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            UnityPurchasing.NextFrame(() =>
            {
                Host.Notice("IAP: restore found no purchases");
                callback(true);
            });
        }
    }
}
