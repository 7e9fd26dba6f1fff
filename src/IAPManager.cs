/*
 * Sells hard-currency packs through Unity IAP. Awake registers every pack's KeyName as a
 * consumable product id and starts store initialization. On success, OnInitialized keeps the
 * controller and the products that are available to buy. BuyPack stores the caller's success and
 * failure callbacks, then starts a store purchase. If initialization failed in a debug build, it
 * instead shows a confirmation box that credits the pack directly. The store answers through
 * ProcessPurchase or OnPurchaseFailed, which credit the pack via CurrencyManager and call the
 * stored callbacks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using BitStrap;

public class IAPManager : SynoNix.Singleton<IAPManager>, IStoreListener
{
    [SerializeField] private IAPData iapData = null;
    [SerializeField] private IAPData iapDataPremium = null;

    /// <summary>
    /// Assigned only in OnInitialized and null until then, so BuyPack needs a successful
    /// initialization on the store path.
    /// </summary>
    private IStoreController storeController;
    private IAppleExtensions appleExtensions;

    /// <summary>
    /// Read once in Awake when the module is configured. Changing it later has no effect.
    /// </summary>
    [Header("DEBUG"), SerializeField] private FakeStoreUIMode __fakeStoreUIMode = FakeStoreUIMode.StandardUser;
    /// <summary>
    /// Becomes true only when initialization fails in a debug build. It switches BuyPack to the
    /// confirmation-box path.
    /// </summary>
    private bool byPassesStore;

    /// <summary>
    /// Filled in OnInitialized with products whose availableToPurchase is true. It stays empty
    /// before initialization or after a failure, and GetProductFromPack then returns null.
    /// </summary>
    private List<Product> products = new List<Product>();
    /// <summary>
    /// Only the latest BuyPack's callbacks are kept, because each call overwrites both fields.
    /// </summary>
    private Action purchaseCompletedAction;
    private Action<PurchaseFailureReason> purchaseFailedAction;


    public IEnumerable<IAPData.HardCurrencyPack> HardCurrencyPacks
    {
        get
        {
            // Both pack lists come from GetIAPData, so they always describe the same data set.
            return GetIAPData().HardCurrencyPacks;
        }
    }

    public IEnumerable<IAPData.SoftCurrencyPack> SoftCurrencyPacks
    {
        get
        {
            return GetIAPData().SoftCurrencyPacks;
        }
    }

    public override void Awake()
    {
        base.Awake();

        StandardPurchasingModule module = StandardPurchasingModule.Instance();
        // The FakeStore supports: no-ui (always succeeding), basic ui (purchase pass/fail), and 
        // developer ui (initialization, purchase, failure code setting). These correspond to 
        // the FakeStoreUIMode Enum values passed into StandardPurchasingModule.useFakeStoreUIMode.
        module.useFakeStoreUIMode = __fakeStoreUIMode;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
        // Only hard-currency packs become store products. The product id is the pack's KeyName,
        // which GetProductFromPack and GetPackFromProductId match on.
        foreach (IAPData.HardCurrencyPack pack in HardCurrencyPacks)
        {
            builder.AddProduct(pack.KeyName, ProductType.Consumable);
        }

        // Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public EggBoxData GetRandomEggBox(float max_random_value = 1f)
    {
        return GetIAPData().GetRandomEggBox(max_random_value);
    }

    public Product GetProductFromPack(IAPData.HardCurrencyPack pack)
    {
        return products.FirstOrDefault(p => p.definition.id == pack.KeyName);
    }

    public void BuyPack(IAPData.HardCurrencyPack pack, Action completed_action, Action<PurchaseFailureReason> error_action)
    {
        this.purchaseCompletedAction = completed_action;
        this.purchaseFailedAction = error_action;

        if (byPassesStore)
        {
            // Confirming credits the pack through FakeBuySuccess, and cancelling reports
            // UserCancelled. No store call is made on this path.
            CanvasManager.Instance.ShowMessageBox("PURCHASE_CONFIRM_HARD_PACK", () => { FakeBuySuccess(pack); }, hide_cancel_button: false, cancel_action: () => { error_action.Invoke(PurchaseFailureReason.UserCancelled); });
        }
        else
        {
            Product product = GetProductFromPack(pack);
            // A product is missing when initialization has not finished, has failed, or the
            // product was not available to buy. Each case is reported as ProductUnavailable.
            if (product == null)
            {
                Debug.LogWarning("Impossible to find a product matching the pack : " + pack.KeyName);
                error_action.Invoke(PurchaseFailureReason.ProductUnavailable);
                return;
            }

            // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, which call
            // the callbacks stored above.
            storeController.InitiatePurchase(product);
        }
    }

    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        appleExtensions = extensions.GetExtension<IAppleExtensions>();

        // On non-Apple platforms this will have no effect; OnDeferred will never be called.
        appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        Debug.Log("Available items:");
        foreach (Product p in controller.products.all)
        {
            if (p.availableToPurchase)
            {
                products.Add(p);
                Debug.Log(string.Join(" - ",
                                      new[]
                                      {
                        p.metadata.localizedTitle,
                        p.metadata.localizedDescription,
                        p.metadata.isoCurrencyCode,
                        p.metadata.localizedPrice.ToString(),
                        p.metadata.localizedPriceString,
                        p.transactionID,
                        p.receipt
                                      }));
            }
        }
    }

    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.LogFormat("Purchase OK: {0} - Receipt : {1}", e.purchasedProduct.definition.id, e.purchasedProduct.receipt);

        IAPData.HardCurrencyPack? pack = GetPackFromProductId(e.purchasedProduct.definition.id);

        if (!pack.HasValue)
        {
            Debug.Log("Impossible to find a HardCurrencyPack matching the product id : " + e.purchasedProduct.definition.id);
            if (this.purchaseFailedAction != null) purchaseFailedAction.Invoke(PurchaseFailureReason.ProductUnavailable);
        }
        else
        {
            // Sending an In-App Payment Transaction Event
            Analytics.Transaction(pack.Value.KeyName, (decimal)pack.Value.MoneyAmount, "USD");

            // make the purchase
            CurrencyManager.Instance.ConsumePack(pack.Value);

            if (this.purchaseCompletedAction != null) purchaseCompletedAction.Invoke();
        }

        // Returning Complete tells Unity IAP the transaction is finished, so the store won't
        // deliver it again. This holds in both branches, including when no pack matched.
        return PurchaseProcessingResult.Complete;
    }

    void IStoreListener.OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.LogWarning("Purchase failed: " + item.definition.id + " - " + r.ToString());
        if (this.purchaseFailedAction != null) purchaseFailedAction.Invoke(r);
    }

    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }

        // allows to use custom confirmation popup instead of buying in-app
        byPassesStore = Debug.isDebugBuild;
        // Release builds leave byPassesStore false. In that case BuyPack still goes through the
        // store path after a failed initialization.
        if (byPassesStore)
        {
            Debug.LogWarning("Using in-app confirmation popup");
        }
    }

    private IAPData GetIAPData()
    {
        // Pack lists, egg box draws, product registration and purchase lookups all go through this
        // method.
        return iapDataPremium;
    }

    private void FakeBuySuccess(IAPData.HardCurrencyPack pack)
    {
        CurrencyManager.Instance.ConsumePack(pack);

        // This mirrors the credit-and-callback step of ProcessPurchase, without the analytics
        // transaction.
        if (this.purchaseCompletedAction != null) purchaseCompletedAction.Invoke();
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    private IAPData.HardCurrencyPack? GetPackFromProductId(string product_id)
    {
        return GetIAPData().HardCurrencyPacks.FirstOrDefault(p => p.KeyName == product_id);
    }
}
