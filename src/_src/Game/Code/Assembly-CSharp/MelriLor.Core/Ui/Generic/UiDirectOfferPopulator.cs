/*
 * Shows one direct offer, an athlete or a play, in a recruit folder and sets up its buy buttons.
 * The price comes from DirectOfferManager.Costs at the offer index, and a price of zero or less
 * hides the folder instead. SetPrice stores the price and currency type, writes the price label
 * into both buttons, and picks a button by soft-currency balance.
 * SetupPurchaseButtonWhenCannotPurchase runs afterwards and can switch to the can't-afford button
 * when the folder reports the item cannot be bought.
 */
using MelriLor.Core;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiDirectOfferPopulator : MonoBehaviour
{
    public UiRecruitFolderPopulator FolderPopulator;
    public GameObject PurchaseButton;
    public GameObject CantAffordButton;

    private int m_price;
    private CurrencyType m_priceType;

    public int Price
    {
        get { return m_price; }
    }

    public CurrencyType PriceType
    {
        get { return m_priceType; }
    }

    public void PopulateAthlete(int athleteId, int offerIndex)
    {
        AthleteDefinition def = AppManager.DatabaseManager.AthleteDatabase.GetDefinition(athleteId);
        int price = AppManager.DirectOfferManager.Costs[offerIndex];
        // When the price is zero or below, the stored price and the button states stay as they
        // were.
        bool canPopulate = price > 0;
        if (canPopulate)
        {
            FolderPopulator.PopulateAthlete(athleteId, true);

            // Premium-rarity athletes are priced in premium currency and others in soft; plays
            // always use premium.
            bool isPremiumAthlete = def.Rarity >= AthleteRarityType.Premium;
            SetPrice(price, isPremiumAthlete);
            SetupPurchaseButtonWhenCannotPurchase();
        }
        else
        {
            FolderPopulator.HideAll();
        }
    }

    public void PopulatePlay(int playId, int offerIndex)
    {
        int price = AppManager.DirectOfferManager.Costs[offerIndex];
        bool canPopulate = price > 0;
        if (canPopulate)
        {
            SetPrice(price, true);

            FolderPopulator.PopulatePlay(playId, true);
            SetupPurchaseButtonWhenCannotPurchase();
        }
        else
        {
            FolderPopulator.HideAll();
        }
    }

    public void SetPrice(int price, bool premium)
    {
        m_price = price;
        m_priceType = premium ? CurrencyType.Premium : CurrencyType.Soft;

        var priceText = PurchaseButton.GetComponentInChildren<SmartText>();
        if (priceText != null)
        {
            SetPrice(priceText, m_price, premium);
        }
        var cantAffordPriceText = CantAffordButton.GetComponentInChildren<SmartText>();
        if (cantAffordPriceText != null)
        {
            SetPrice(cantAffordPriceText, m_price, premium);
        }

        // Only soft prices are checked against the wallet, so a premium price never selects the
        // can't-afford button here. For example, a soft price of 500 with 300 held shows
        // can't-afford.
        bool cantPay = !premium && (price > AppManager.User.Wallet.SoftCurrency);
        PurchaseButton.SetActive(!cantPay);
        CantAffordButton.SetActive(cantPay);
    }

    private void SetPrice(SmartText costText, int price, bool premium)
    {
        if (premium)
        {
            // N0 adds thousands separators by the current culture with no decimals, e.g. 12500 →
            // "12,500".
            costText.text = string.Format("<img=gold/> {0:N0}", price);
        }
        else
        {
            costText.text = string.Format("<img=silver/> {0:N0}", price);
        }
    }

    public bool CanBePurchased()
    {
        return FolderPopulator.CanBePurchased();
    }

    /// <summary>
    /// Must run after SetPrice, because it overrides the button choice SetPrice made.
    /// </summary>
    public void SetupPurchaseButtonWhenCannotPurchase()
    {
        if (!CanBePurchased())
        {
            PurchaseButton.SetActive(false);
            CantAffordButton.SetActive(true);

            // The label is searched under the can't-afford button; if none exists, the buttons
            // stay switched and the text is left alone.
            var currentMax = CantAffordButton.GetComponentInChildren<SmartText>();
            if (currentMax == null)
            {
                return;
            }

            string message = AppManager.DatabaseManager.LanguageDatabase.Translate("Manage_LevelUpBtn_Maxed");
            // With an unset offer type, the can't-afford button keeps the price label written by
            // SetPrice.
            if (FolderPopulator.OfferType != UiRecruitFolderPopulator.RecruitFolderOfferType.NotSet)
            {
                //Cannot purchase athletes as all you can buy is the next level.
                currentMax.SetText(message);
            }
        }
    }
}
