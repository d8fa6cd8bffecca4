/*
 * Registers every product with Unity IAP in Start and waits for OnInitialized to hand over the
 * store controller, which BuyProductID needs before any purchase can start. The store then calls
 * ProcessPurchase for each completed payment, which routes the product ID to GameUI and reports it
 * complete; failures are only logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's in-app purchases through the store. It lists the continue pack, the premium pack,
/// all characters, and one product per character ("bootclub" plus its name, eagle and louise
/// with a trailing "2"). A paid product is handed to GameUI: a character to buyPlayer, the
/// continue pack to buyContinue, the packs to unlockPremiumPack and unlockAllChars.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public const string kProductIDContinue = "bootclubcontinue";
    public const string kProductIDPremiumPack = "bootclubpremiumpack";
    public const string kProductIDAllChars = "bootcluballchars";
    // The continue pack holds 20 ("BUY 20 CONTINUE").
    const int continuesPerPack = 20;
    const string charPrefix = "bootclub";

    public static IStoreController m_StoreController;
    static Purchaser purchaser;

    void Awake()
    {
        purchaser = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDContinue, ProductType.Consumable);
        builder.AddProduct(kProductIDPremiumPack, ProductType.NonConsumable);
        builder.AddProduct(kProductIDAllChars, ProductType.NonConsumable);
        GameObject[] charList = MapManager.GetInstance().charList;
        // Stops at whichever is smaller, GameUI.MAX_CHAR_ID or the prefab list length, so only the
        // first characters get products.
        for (int i = 0; i < GameUI.MAX_CHAR_ID && i < charList.Length; i++)
        {
            // Drops the first four characters of the prefab name, so a prefab named "charfoo"
            // gives "bootclubfoo"; a name shorter than four characters throws.
            string productID = charPrefix + charList[i].name.Substring(4);
            if (productID == "bootclubeagle" || productID == "bootclublouise")
            {
                productID += "2";
            }
            builder.AddProduct(productID, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public static Purchaser GetInstance()
    {
        return purchaser;
    }

    public void BuyProductID(string productId)
    {
        // Until OnInitialized has run the controller is null, so every ID counts as not for sale
        // and only a log line follows.
        Product product = m_StoreController == null ? null : m_StoreController.products.WithID(productId);
        if (product == null)
        {
            Debug.Log("BuyProductID: not for sale: " + productId);
            return;
        }
        m_StoreController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productID = args.purchasedProduct.definition.id;
        GameUI.hasPurchased = true;
        if (productID == kProductIDContinue)
        {
            GameUI.GetInstance().buyContinue(continuesPerPack);
        }
        else if (productID == kProductIDPremiumPack)
        {
            GameUI.GetInstance().unlockPremiumPack();
        }
        else if (productID == kProductIDAllChars)
        {
            GameUI.GetInstance().unlockAllChars();
        }
        else
        {
            // Any other ID is taken as a character: the prefix is cut and "char" put back, so
            // "bootclubfoo" goes to buyPlayer as "charfoo".
            GameUI.GetInstance().buyPlayer("char" + productID.Substring(charPrefix.Length));
        }
        // Complete tells the store the product has been delivered, so it is not handed to
        // ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + ": " + reason);
    }
}
