/*
 * Wraps one Android product listing, read from a parsed dictionary, as IPurchaseInformation for
 * the store code. Every field is read with as-casts, so a missing key or a value of another type
 * leaves the field null, or 0 for the micros amount.
 */
using MelriLor.Core;
using UnityEngine;
using MelriLor.Store;
using System.Collections.Generic;

public class AndroidSkuInfo : IPurchaseInformation
{
    public string ProductId { get { return m_productId; } }
    public string Price { get { return m_price; } }
    public string Type { get { return m_type; } }
    public string Description { get { return m_description; } }
    public string Title { get { return m_title; } }

    public string PriceCurrencyCode { get { return m_priceCurrencyCode; } }
    public long PriceAmountMicros { get { return m_priceAmountMicros; } }

    public AndroidSkuInfo(Dictionary<string, System.Object> dict)
    {
        if (dict.ContainsKey("title"))
        {
            m_title = dict["title"] as string;
        }

        if (dict.ContainsKey("price"))
        {
            m_price = dict["price"] as string;
        }

        if (dict.ContainsKey("type"))
        {
            m_type = dict["type"] as string;
        }

        if (dict.ContainsKey("description"))
        {
            m_description = dict["description"] as string;
        }

        if (dict.ContainsKey("productId"))
        {
            m_productId = dict["productId"] as string;
        }

        if (dict.ContainsKey("price_currency_code"))
        {
            m_priceCurrencyCode = dict["price_currency_code"] as string;
        }

        if (dict.ContainsKey("price_amount_micros"))
        {
            // Only a boxed long passes this cast; an int or double under this key leaves the
            // amount at 0.
            long? amountMicros = dict["price_amount_micros"] as long?;
            if (amountMicros != null)
            {
                m_priceAmountMicros = (long)amountMicros;
            }
        }
    }

    /// <summary>
    /// Converts micros to currency units, so 990000 micros gives 0.99. The decimal cast comes
    /// before the division so the fraction is kept.
    /// </summary>
    public decimal GetPrice()
    {
        return (decimal)m_priceAmountMicros / 1000000;
    }

    /// <summary>
    /// Returns the store's formatted price text as received, not a value rebuilt from the micros
    /// amount.
    /// </summary>
    public string GetLocalisedPrice()
    {
        return this.Price;
    }

    public string GetCurrencyCode()
    {
        return m_priceCurrencyCode;
    }

    public bool GetDiscountinued()
    {
        return false;
    }

    string m_title;
    string m_price;
    string m_type;
    string m_description;
    string m_productId;
    string m_priceCurrencyCode;
    long m_priceAmountMicros;
}
