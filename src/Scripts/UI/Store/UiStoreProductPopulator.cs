using MelriLor.Core;
using MelriLor.Store;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one product of the catalogue in the store: its name and description, and the price that the
/// platform store gives (refreshed when the prices arrive); its button buys the product.
/// </summary>
public class UiStoreProductPopulator : MonoBehaviour
{
    #region Inspector fields
    [SerializeField] protected Text m_nameLabel;
    [SerializeField] protected Text m_descriptionLabel;
    [SerializeField] protected Text m_priceLabel;

    /// <summary>The price before the offer, which an offer's populator shows.</summary>
    [SerializeField] protected Text m_oldPriceLabel;

    [SerializeField] protected Button m_purchaseButton;
    #endregion

    protected StoreProduct m_product;
    private StoreManager m_store;

    /// <summary>The product shown.</summary>
    public StoreProduct Product
    {
        get { return m_product; }
    }

    #region Unity callbacks
    protected virtual void OnEnable()
    {
        m_store = Singleton<StoreManager>.Instance;
        m_store.ProductsUpdated += Refresh;

        if (m_product != null)
        {
            Refresh();
        }
    }

    protected virtual void OnDisable()
    {
        if (m_store != null)
        {
            m_store.ProductsUpdated -= Refresh;
            m_store = null;
        }
    }
    #endregion

    #region Public methods
    public void Populate(StoreProduct product)
    {
        m_product = product;
        Refresh();
    }

    public virtual void Refresh()
    {
        if (m_product == null)
        {
            return;
        }

        if (m_nameLabel != null && !string.IsNullOrEmpty(m_product.Title))
        {
            m_nameLabel.SetKey(m_product.Title);
        }

        if (m_descriptionLabel != null && !string.IsNullOrEmpty(m_product.Description))
        {
            m_descriptionLabel.SetKey(m_product.Description);
        }

        Purchasing purchasing = m_product.PurchaseInformation;
        IPurchaseInformation pricing = purchasing != null ? purchasing.Pricing : null;
        if (m_priceLabel != null)
        {
            m_priceLabel.SetText(pricing != null ? pricing.GetLocalisedPrice() : string.Empty);
        }

        if (m_purchaseButton != null)
        {
            bool storeReady = Singleton<StoreManager>.Instance.StoreReady;
            m_purchaseButton.interactable = storeReady && m_product.Enabled && pricing != null && !pricing.GetDiscountinued();
        }
    }

    /// <summary>The product's button: buys it.</summary>
    public void OnPurchasePressed()
    {
        if (m_product != null)
        {
            AppManager.StoreManager.PurchaseProduct(m_product, -1, false);
        }
    }
    #endregion
}
