/*
 * Sells and restores store products through Unity IAP, starting the store only when first needed.
 * Each public request goes through WithStore, which runs it at once if a controller already
 * exists. Otherwise it keeps the request as the one pending action and initialises the store with
 * both products. The nested listener saves the controller and extensions when initialisation
 * succeeds and then runs the pending action. It drops that action when initialisation fails, and
 * grants each processed purchase.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store purchases: golden punches, no ads and restoring what was bought. The store is initialised
/// on the first request, which then goes on once it is ready.
/// </summary>
public static class IAPGameConstants
{
    public static string goldenPunchesProduct = "golden_punches";
    public static string noAdsProduct = "no_ads";

    static IStoreController storeController;
    static IExtensionProvider storeExtensions;
    static Action onStoreReady;
    static readonly StoreListener listener = new StoreListener();

    public static void IAPBuyPunches()
    {
        WithStore(() => storeController.InitiatePurchase(goldenPunchesProduct));
    }

    public static void IAP_NoAds()
    {
        WithStore(() => storeController.InitiatePurchase(noAdsProduct));
    }

    public static void IAP_RestorePurchases()
    {
        WithStore(() => storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Restore purchases finished: " + result)));
    }

    static void WithStore(Action action)
    {
        if (storeController != null)
        {
            action();
            return;
        }
        // Only one request waits: a second one made before the store is ready replaces the first.
        onStoreReady = action;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance();
        // Golden punches are consumable, so they can be bought again and again; no ads is
        // non-consumable, so a restore can return it.
        builder.AddProduct(goldenPunchesProduct, ProductType.Consumable);
        builder.AddProduct(noAdsProduct, ProductType.NonConsumable);
        UnityPurchasing.Initialize(listener, builder);
    }

    class StoreListener : IStoreListener
    {
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;
            // The action is cleared before it runs, so it runs once, and a request it starts finds
            // the controller set and runs at once.
            Action action = onStoreReady;
            onStoreReady = null;
            action?.Invoke();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            onStoreReady = null;
            Debug.Log("Store not available: " + error);
        }

        /// <summary>
        /// Grants what was paid for: punches through the golden punch menu, no ads saved.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string id = e.purchasedProduct.definition.id;
            if (id == goldenPunchesProduct)
            {
                UnityEngine.Object.FindObjectOfType<GoldenPunchMenuListener>().AddPunches();
            }
            else if (id == noAdsProduct)
            {
                GameConstants.UnlockItem(AdConstants.noAdsString);
            }
            // Complete tells the store the purchase has been granted, so it is not delivered to
            // ProcessPurchase again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.Log("Purchase of " + i.definition.id + " failed: " + p);
        }
    }
}
