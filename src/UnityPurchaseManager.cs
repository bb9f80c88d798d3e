using UnityEngine;
using UnityEngine.Purchasing;
using System;

/// <summary>
/// Unity IAP store listener for the shop: a consumable money pack and the non-consumable ad
/// removal. GameController creates it at start; the store enables the shop buttons once it is ready.
/// </summary>
public class UnityPurchaseManager : IStoreListener
{

    private IStoreController storeController;

    public bool isInitializedStore = false;

    private string moneyPackID = "money_pack";
    private string removeAdsID = "remove_ads";
    /// <summary>
    /// Game money that one paid money pack adds.
    /// </summary>
    private int moneyPackAmount = 500000;

    public UnityPurchaseManager()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(moneyPackID, ProductType.Consumable);
        builder.AddProduct(removeAdsID, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable()
    {
        BuyProductID(moneyPackID);
    }

    public void BuyNonConsumable()
    {
        BuyProductID(removeAdsID);
    }

    void BuyProductID(string productId)
    {
        if (isInitializedStore)
        {
            Product product = storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: product not found or not available: " + productId);
            }
        }
        else
        {
            Debug.Log("BuyProductID: store not initialized");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        isInitializedStore = true;
        GameController.instance.storeInitialized();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    /// <summary>
    /// Called only for a paid purchase. The money pack pays into money and money earned; the ad
    /// removal hides both ad types for good and refreshes the shop buttons.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        GameController gc = GameController.instance;
        if (String.Equals(args.purchasedProduct.definition.id, moneyPackID, StringComparison.Ordinal))
        {
            gc.playerMoney += moneyPackAmount;
            gc.totalmoneyEarned += moneyPackAmount;
            gc.SavePlayerData();
            gc.SaveStatsData();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, removeAdsID, StringComparison.Ordinal))
        {
            // The banner exists only while it was not removed already.
            if (!gc.hidebanner)
            {
                NormalAdManager.instance.HideBanner();
            }
            gc.hidebanner = true;
            gc.hideInter = true;
            gc.SavePlayerData();
            gc.mainMenuControl.CheckShopButtons();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
    }
}
