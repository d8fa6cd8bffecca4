using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's in-app purchases through the store.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public static IStoreController m_StoreController;
    static Purchaser purchaser;

    void Awake()
    {
        purchaser = this;
    }

    public static Purchaser GetInstance()
    {
        return purchaser;
    }

    public void BuyProductID(string productId)
    {
    }
}
