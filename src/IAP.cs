using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The link to the store (Unity IAP): five remove-ads products, the same item at five prices. Any
/// of them bought or restored removes the ads for good.
/// </summary>
public class IAP : IStoreListener
{
    public static readonly string[] ms_productIds = {
        "remove_ads_1",
        "remove_ads_2",
        "remove_ads_3",
        "remove_ads_4",
        "remove_ads_5"
    };

    public bool m_initialized = false;

    private IStoreController m_controller = null;
    private IExtensionProvider m_extensions = null;

    public IAP()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < ms_productIds.Length; ++i)
        {
            builder.AddProduct(ms_productIds[i], ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Null until the store has answered.
    /// </summary>
    public ProductMetadata getProductMetadata(int index)
    {
        ProductMetadata metadata = null;
        if (m_initialized)
        {
            metadata = m_controller.products.WithID(ms_productIds[index]).metadata;
        }
        return metadata;
    }

    public void purchase(int index)
    {
        if (m_initialized)
        {
            m_controller.InitiatePurchase(m_controller.products.WithID(ms_productIds[index]));
        }
    }

    /// <summary>
    /// The store answers with ProcessPurchase for each product already bought.
    /// </summary>
    public void restore()
    {
        if (m_initialized)
        {
            m_extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("IAP restore: " + result));
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_controller = controller;
        m_extensions = extensions;
        m_initialized = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (System.Array.IndexOf(ms_productIds, e.purchasedProduct.definition.id) != -1)
        {
            PersistentData datas = ApplicationManager.get().m_datas;
            datas.m_removeAdPurchased = true;
            datas.save();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("IAP purchase failed: " + failureReason);
    }
}
