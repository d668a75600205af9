/*
 * Implements Unity IAP's IStoreListener for a single non-consumable product. Start calls
 * InitializePurchasing, which registers the product and starts asynchronous initialization.
 * OnInitialized stores the controller and extension provider in static fields, and every other
 * method checks them through IsInitialized. Buying, restoring and the store callbacks all report
 * through OnPurchaseResultCompleted. ProcessPurchase grants the product by setting the remove-ads
 * flag on PlayerData.
 */
using System;
using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoSingleton<IAPManager>, IStoreListener
{
    public static string kProductIDNonConsumable = "com.bralefen.circuroid.noads";

    /// <summary>
    /// Static, so the values are shared by every instance. Start skips initialization when they are
    /// already set.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public delegate void IAPManagerDelegate(bool success, string id);
    /// <summary>
    /// The id is null for restore results. For failures it is the store-specific id, and for
    /// processed purchases it is the definition id.
    /// </summary>
    public event IAPManagerDelegate OnPurchaseResultCompleted;

    private void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);

        // Success arrives in OnInitialized and failure in OnInitializeFailed. Until OnInitialized
        // runs, every purchase method refuses to act.
        UnityPurchasing.Initialize(this, builder);
    }
    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    public void BuyRemoveAds()
    {
        BuyProductID(kProductIDNonConsumable);
    }

    /// <summary>
    /// Returns null before initialization, and also when no product has the given id.
    /// </summary>
    public Product GetProduct(string productId)
    {
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(productId);
        }

        return null;
    }
    public string GetProductPrice(string productId)
    {
        Product pro = GetProduct(productId);
        if (pro != null)
        {
            // This is the store's price already formatted for the user's locale, not a number.
            return pro.metadata.localizedPriceString;
        }

        return null;
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // Only products that exist and are available to purchase are bought. The outcome
            // arrives later through ProcessPurchase or OnPurchaseFailed, not from this method.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                if (OnPurchaseResultCompleted != null)
                {
                    // The null id lets listeners tell the end of a restore apart from a result for
                    // a single product.
                    OnPurchaseResultCompleted(result, null);
                }

                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            if (OnPurchaseResultCompleted != null)
            {
                // Reported the same way as a failed restore, so listeners cannot tell an
                // unsupported platform from a failure.
                OnPurchaseResultCompleted(false, null);
            }

            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool success = true;

        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {            
            // The flag is set before the event is raised, so listeners already see the updated
            // PlayerData.
            MonoSingleton<PlayerData>.Instance.SetIsRemoveAds(true);

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else
        {
            success = false;
            
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        if (OnPurchaseResultCompleted != null)
        {
            OnPurchaseResultCompleted(success, args.purchasedProduct.definition.id);
        }

        // Returned even for unrecognised products, so the store treats every delivered transaction
        // as finished.
        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (OnPurchaseResultCompleted != null)
        {
            // Any failure reason leads to the same false result; the reason itself is only logged.
            OnPurchaseResultCompleted(false, product.definition.storeSpecificId);
        }

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
