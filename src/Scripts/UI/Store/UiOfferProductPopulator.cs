/*
 * Store product row that can show an old price taken from a second product. Populate with a
 * comparison product stores that product before running the base Populate. Refresh first runs the
 * base refresh, then takes the localised price of the comparison's first purchasing option named
 * "regular" that has pricing. It shows that price in m_oldPriceLabel, or hides the label when
 * there is no such price.
 */
using System.Collections.Generic;
using MelriLor.Store;
using UnityEngine;

public class UiOfferProductPopulator : UiStoreProductPopulator
{
    protected StoreProduct m_comparisonProduct;

    public void Populate(StoreProduct product, StoreProduct comparisonProduct)
    {
        m_comparisonProduct = comparisonProduct;
        Populate(product);
    }

    public override void Refresh()
    {
        base.Refresh();

        string oldPrice = string.Empty;
        if (m_comparisonProduct != null)
        {
            List<Purchasing> comparisonPurchasingList = m_comparisonProduct.ProductPurchasing;

            for (int i = 0; i < comparisonPurchasingList.Count; ++i)
            {
                if (comparisonPurchasingList[i].Name == "regular" &&
                    comparisonPurchasingList[i].Pricing != null &&
                    comparisonPurchasingList[i].Pricing != null)
                {
                    oldPrice = comparisonPurchasingList[i].Pricing.GetLocalisedPrice();
                    break;
                }
            }
        }

        // An empty price, whether from a missing comparison or from pricing itself, hides the
        // label.
        if (oldPrice.Length > 0)
        {
            if (m_oldPriceLabel != null)
            {
                m_oldPriceLabel.SetText(oldPrice);
                m_oldPriceLabel.gameObject.SetActive(true);
            }
        }
        else if (m_oldPriceLabel != null)
        {
            m_oldPriceLabel.SetVisible(false);
        }
    }
}
