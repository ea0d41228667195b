using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPController : Singleton<IAPController>, IStoreListener
{  
    /// <summary>
    /// These are static, so the store handles are shared by every instance of this class.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public delegate void IAPComplete(bool usable);
    public event IAPComplete OnIAPConfigured; //ON INIT CONFIGURATION

    /// <summary>
    /// Only one pending callback is held. A second purchase started before the first resolves
    /// replaces it, and the first caller is never called.
    /// </summary>
    static Action<IAPResponse> callback;

    bool ready;

    /// <summary>
    /// Checks if the Initialization finished and if the store controller variables has been instantiated
    /// </summary>
    public bool IsReady()
    {
        // ready is set only on initialization failure, so this means setup has ended either way.
        // IsAbleToUse tells whether purchases can run.
        return ready || IsInitialized();
    }

    /// <summary>
    /// Checks if the Billing service is avaiable and ready to use
    /// </summary>
    public bool IsAbleToUse()
    {
        return IsInitialized();
    }

    /// <summary>
    /// Initializes the singleton. Lazy, so the controller will be instantiated at the time is required
    /// </summary>
    public void Init()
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

        //SETUP ALL THE NEEDED PRODUCTS TO SELL
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Every IAP in the data model is registered as a consumable under its id.
        foreach (IAP iap in Singleton<DAO>.Instance.GetDatamodel().Store.IAP)
        {
            builder.AddProduct(iap.id, ProductType.Consumable);
        }

        //PREPARE TO SELL OUR WARES
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public string GetPrice(string productId)
    {
        if (!IsInitialized())
        {
            // This returns an empty string until initialization succeeds.
            return string.Empty;
        }

        // WithID returns null for an id that was not registered from the data model.
        Product target = m_StoreController.products.WithID(productId);
        return target.metadata.localizedPriceString;
    }

    /// <summary>
    /// Checks if the Store Controller singleton has an Store Controller object, and an Store Extension object
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Executes the BuyProductID function
    /// </summary>
    public void BuyConsumable(string id, Action<IAPResponse> toExecute = null)
    {
        // The callback is stored before any checks. If the store is not initialized or the product
        // is unavailable, nothing invokes it, and it stays set until the next purchase result.
        callback = toExecute;
        BuyProductID(id);
    }

    /// <summary>
    /// Executes a validation and processes the buy of a product 
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
            }
        }
        else
        {
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        //INFORM OTHER CLASS THE SETUP FINISHED
        if (OnIAPConfigured != null)
        {
            OnIAPConfigured(true);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        //BILLING INIT FAILED, PROBABLY IN A UNSUPPORTED PLATFORM OR LACKS OF REQUIRED PERMISSIONS IN GOOGLE PLAY

        ready = true;
        if (OnIAPConfigured != null)
        {
            // Failure also reports true, so subscribers learn only that setup ended, not that it
            // succeeded.
            OnIAPConfigured(true);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        IAPResponse response = new IAPResponse(true, args.purchasedProduct.definition.id);

        if (callback != null)
        {
            callback(response);
            callback = null;
        }
        else
        {
           //CALLBACK NOT INIT IN IAP
        }

        // Complete is returned even when no callback is set, so the purchase is closed with the
        // store either way.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Failure responses carry an empty purchase id and the failure reason's name as the error.
        IAPResponse response = new IAPResponse(false, string.Empty, failureReason.ToString());

        if (callback != null)
        { 
            callback(response);
            callback = null;
        }
    }
}
