using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using rg;
using UnityEngine;
using UnityEngine.Purchasing;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string lives_unlim_24 = "lives_unlim_24";
    public static string carrot005 = "carrot005";
    public static string carrot025 = "carrot025";
    public static string carrot050 = "carrot050";

    /// <summary>
    /// These are static, so a later instance's Start finds them set and skips initialization.
    /// </summary>
    private static IStoreController m_StoreController;  
    private static IExtensionProvider m_StoreExtensionProvider;

    private static Purchaser _instance;

    /// <summary>
    /// Only no_ads can be restored. A true value marks the window in which an incoming no_ads
    /// counts as a restore.
    /// </summary>
    private Dictionary<PurchaseItem, bool> m_possibleRestores = new Dictionary<PurchaseItem, bool>()
    {
        {PurchaseItem.no_ads, false }
    };

    private Action<bool> onPurchaseCallback;

    private static Action<bool> OnRestorePurchaseResult;
    public static Purchaser Instance => _instance;

    void Start()
    {
        // Every Start overwrites the instance, so the last one started wins.
        _instance = this;
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing(); 
        }
    }

    public void ChangeRestorePurchasesStatus(bool isShouldbeRestore)
    {
        // Copying the keys first lets the loop assign values without enumerating the dictionary it
        // changes.
        var allPurchaseItems = new List<PurchaseItem>(m_possibleRestores.Keys);
        foreach (var dashboardKey in allPurchaseItems)
        {
            m_possibleRestores[dashboardKey] = isShouldbeRestore;
        }
    }

    public void InitializePurchasing() 
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // The restore window opens before Initialize, so restored transactions delivered during
        // setup already fall inside it.
        StartCoroutine(RestorePreparationCoroutine());

        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier.
        builder.AddProduct(PurchaseItem.lives_unlim_24.ToString(), ProductType.Consumable);
        builder.AddProduct(PurchaseItem.carrot005.ToString(), ProductType.Consumable);

        builder.AddProduct(PurchaseItem.carrot025.ToString(), ProductType.Consumable);
        builder.AddProduct(PurchaseItem.carrot050.ToString(), ProductType.Consumable);
       
        builder.AddProduct(PurchaseItem.no_ads.ToString(), ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private IEnumerator RestorePreparationCoroutine()
    {
        // The window opens only during the first two launches and closes after the wait. No_ads
        // purchases arriving in it are not reported to analytics as purchases.
        if (GameData.Get().launches <= 2)
        {
            ChangeRestorePurchasesStatus(true);
            yield return GlobalActions._wait1min;
            ChangeRestorePurchasesStatus(false);
        }
    }
    
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProduct(string productID, Action<bool> onPurchaseCallback = null)
    {
        // The callback stays set after use. Later purchase events, including restores, also report
        // to it until the next BuyProduct replaces it.
        this.onPurchaseCallback = onPurchaseCallback;
        BuyProductID(productID);
    }
    public void BuyProduct(PurchaseItem product, Action<bool> onPurchaseCallback = null)
    {
        this.onPurchaseCallback = onPurchaseCallback;
        BuyProductID(product.ToString());
    }

    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // Failures here call back with false right away, before the method returns.
                onPurchaseCallback?.Invoke(false);
            }
        }
        else
        {
            // ... report the product look-up failure situation  
            Debug.Log("BuyProductID FAIL. Not initialized.");
            onPurchaseCallback?.Invoke(false);
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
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
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        
        GameAnalytics.Instance.TrackEvent("iapInitSuccess", null);
    }

    /// <summary>
    /// The store references stay null after a failure. BuyProduct then reports false and
    /// RestorePurchases returns early until initialization is called again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        
        GameAnalytics.Instance.TrackEvent("iapInitFail", new Dictionary<string, object>() {
            { "error", error.ToString() }
        });
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool result = false;
        PurchaseItem itemPurchased = PurchaseItem.unknown;
        
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, PurchaseItem.lives_unlim_24.ToString(), StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameData.Get().PlayerLives.ResetUnlimitedLivesTimer();
            itemPurchased = PurchaseItem.lives_unlim_24;
            result = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PurchaseItem.carrot005.ToString(), StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameData.Get().ReceiveCarrots(5);
            itemPurchased = PurchaseItem.carrot005;
            result = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PurchaseItem.carrot025.ToString(), StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameData.Get().ReceiveCarrots(25);
            itemPurchased = PurchaseItem.carrot025;
            result = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PurchaseItem.carrot050.ToString(), StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameData.Get().ReceiveCarrots(50);
            itemPurchased = PurchaseItem.carrot050;
            result = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PurchaseItem.no_ads.ToString(), StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameData.Get().isNoAds = true;
            GameData.Get().Save();
            itemPurchased = PurchaseItem.no_ads;
            result = true;
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            result = false;
        }

        // Unrecognized products report false, but Complete is still returned for them below.
        onPurchaseCallback?.Invoke(result);

        // Only the first no_ads inside the restore window skips analytics because it clears its
        // flag. A second one in the same window is tracked.
        if (itemPurchased == PurchaseItem.no_ads && m_possibleRestores[itemPurchased])
        {
            m_possibleRestores[itemPurchased] = false;
        }
        else
        {
            GameAnalytics.Instance.TrackPurchase(args.purchasedProduct);
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        onPurchaseCallback?.Invoke(false);
        
        GameAnalytics.Instance.TrackPurchaseFail(product, failureReason);
    }

    public string GetLocalizedPrice(string productId)
    {
        // "N/A" is returned before initialization and for unknown product ids.
        var priceStr = "N/A";
        if (!IsInitialized())
        {
            return priceStr;
        }
        Product product = m_StoreController.products.WithID(productId);
        if (product != null)
        {
            priceStr = product.metadata.localizedPriceString;
        }
        return priceStr;
    }


}
