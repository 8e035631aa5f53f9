// Stand-ins for the services the game talks to (not the real SDKs): analytics prints what it is
// sent; the ad network shows nothing and answers StandIn.AdResult; store billing never takes
// payment, so initialising and buying fail and restore finds nothing, unless a test's own call set
// StandIn.StorePays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            // The result is always Ok here, while Unity Analytics can report other results, such
            // as the service not being initialised.
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[ads] video " + placementId + ": " + StandIn.AdResult);
            // The result is handed back at once, inside Show, while the real SDK calls back after
            // the ad closes.
            options?.resultCallback?.Invoke(StandIn.AdResult);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PurchasingUnavailable }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition { public string id; public ProductType type; }
    public class Product { public ProductDefinition definition; }
    public class PurchaseEventArgs { public Product purchasedProduct; }

    public interface IStoreController { void InitiatePurchase(string productId); }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IAppleExtensions; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance() { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition { id = id, type = type }); return this; }
    }

    public static class UnityPurchasing
    {
        // The non-consumables this store has been paid for; restore hands them back.
        static readonly HashSet<string> owned = new HashSet<string>();

        internal static void Reset() { owned.Clear(); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Console.WriteLine("[store] initialise: " + (StandIn.StorePays ? "ready" : "unavailable"));
            if (!StandIn.StorePays) { listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable); return; }
            Store store = new Store { listener = listener, products = builder.products };
            // The listener is called back synchronously inside Initialize, while Unity IAP reports
            // initialisation later.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            internal List<ProductDefinition> products;

            public void InitiatePurchase(string productId)
            {
                Product product = new Product { definition = products.First(p => p.id == productId) };
                Console.WriteLine("[store] buy " + productId + ": " + (StandIn.StorePays ? "paid" : "not paid"));
                if (!StandIn.StorePays) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); return; }
                if (product.definition.type == ProductType.NonConsumable) owned.Add(productId);
                // What ProcessPurchase returns is ignored, so Pending has no effect here. Unity
                // IAP keeps a pending purchase and delivers it again until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IAppleExtensions { return (T)(IAppleExtensions)this; }

            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (ProductDefinition p in products.Where(p => owned.Contains(p.id)).ToArray())
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = new Product { definition = p } });
                callback(StandIn.StorePays);
            }
        }
    }
}
