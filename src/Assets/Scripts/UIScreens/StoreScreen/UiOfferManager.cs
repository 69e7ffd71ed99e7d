/*
 * Store panel for the current timed offer. Populate shows the new-user pack, the non-spender
 * upsell pack or a no-offers view, and records which timer text belongs to the pack shown. Each
 * frame, Update advances the offer's state and writes its remaining time into that text. Buying
 * subscribes to the store's verification events and starts the purchase. Both handlers remove both
 * subscriptions, and on success the offer is marked purchased and an enclosing back-animated panel
 * is closed if one exists. When the panel is disabled, the offer tab is hidden once the offer is
 * gone or has expired.
 */
using UnityEngine;
using MelriLor.UI;


public class UiOfferManager : MonoBehaviour
{
    public GameObject NoOffers;
    public GameObject OfferTab;
    public GameObject OfferNewUserPack;
    public UiOfferProductPopulator NewUserProductPopulator;
    public SmartText NewUserTimer;

    public GameObject OfferNonSpenderUpsellPack;
    public UiOfferProductPopulator NonSpenderUpsellPackPopulator;
    public SmartText NonSpenderUpsellTimer;

    /// <summary>
    /// The timer text of the pack on show, set by the Show methods; null means no countdown is
    /// written.
    /// </summary>
    private SmartText m_currentTimerText;

    void Start ()
    {
        Populate();
    }

    void Update()
    {
        TimedOffer timedOffer = AppManager.OffersManager.CurrentActiveTimedOffer;

        // Nothing is updated when there is no offer, or when no timer is set, as after
        // ShowNoOffersAvailable.
        if (timedOffer != null && m_currentTimerText != null)
        {
            // The offer's state is advanced before the remaining seconds are read, so the
            // countdown reflects the state for this frame.
            timedOffer.UpdateTimedOfferState();

            long secondsRemaining = timedOffer.GetSecondsRemaining();
            // The remaining seconds are cast from long to int before formatting and are passed as
            // the parameter of the localised "offer ends" string.
            m_currentTimerText.text = AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Store_OfferEndsWithTimer", CFUtilities.GetFormattedTimeRemaining((int)secondsRemaining));
        }
    }

    void OnDisable()
    {
        TimedOffer timedOffer = AppManager.OffersManager.CurrentActiveTimedOffer;
        if (timedOffer == null || timedOffer.IsInState(TimedOfferState.Expired))
        {
            OfferTab.Hide();
        }
    }
    
    public void Populate()
    {
        TimedOffer timedOffer = AppManager.OffersManager.CurrentActiveTimedOffer;

        if (timedOffer == null)
        {
            ShowNoOffersAvailable();
        }
        else
        {
            // Offer types other than these two leave all three views as they were and set no
            // timer, so Update writes nothing.
            switch (timedOffer.OfferType)
            {
                case TimedOfferType.NewUserPack:
                    ShowNewUserPack();
                    break;
                case TimedOfferType.NonSpenderUpsellPack:
                    ShowNonSpenderUpsellPack();
                    break;
                default:
                    break;
            }
        }
    }

    public void ShowNoOffersAvailable()
    {
        NoOffers.SetActive(true);
        OfferNewUserPack.SetActive(false);
        OfferNonSpenderUpsellPack.SetActive(false);
        m_currentTimerText = null;
    }

    public void ShowNewUserPack()
    {
        // The pack is populated from the active offer's store product and comparison product, in
        // that order.
        NewUserProductPopulator.Populate(AppManager.OffersManager.CurrentActiveTimedOffer.OfferStoreProduct, AppManager.OffersManager.CurrentActiveTimedOffer.OfferComparisonProduct);
        OfferNewUserPack.SetActive(true);
        OfferNonSpenderUpsellPack.SetActive(false);
        NoOffers.SetActive(false);
        m_currentTimerText = NewUserTimer;
    }

    public void ShowNonSpenderUpsellPack()
    {
        NonSpenderUpsellPackPopulator.Populate(AppManager.OffersManager.CurrentActiveTimedOffer.OfferStoreProduct, AppManager.OffersManager.CurrentActiveTimedOffer.OfferComparisonProduct);
        OfferNonSpenderUpsellPack.SetActive(true);
        OfferNewUserPack.SetActive(false);
        NoOffers.SetActive(false);
        m_currentTimerText = NonSpenderUpsellTimer;
    }

    public void OnCurrentOfferPurchase()
    {
        TimedOffer offer = AppManager.OffersManager.CurrentActiveTimedOffer;

        // A missing offer, or one already in the Purchased state, makes the button do nothing; no
        // athlete applies, so -1 is passed as the athlete id.
        if (offer != null && !offer.IsInState(TimedOfferState.Purchased))
        {
            CFStoreManager.OnPurchaseVerified += OnCurrentOfferPurchaseVerified;
            CFStoreManager.OnPurchaseVerificationFailed += OnCurrentOfferPurchaseFailed;
            AppManager.StoreManager.PurchaseProduct(offer.OfferStoreProduct, -1, false);
        }
    }

    private void OnCurrentOfferPurchaseVerified()
    {
        CFStoreManager.OnPurchaseVerified -= OnCurrentOfferPurchaseVerified;
        CFStoreManager.OnPurchaseVerificationFailed -= OnCurrentOfferPurchaseFailed;

        AppManager.OffersManager.OnCurrentTimedActiveOfferPurchased();
        
        // Close popup if parent pannel has the back button functionality.
        UiBackAfterAnimation backAnimator = gameObject.GetComponentInParent<UiBackAfterAnimation>();
        if (backAnimator != null)
        {
            backAnimator.OnBackButtonPressed();
        }
    }

    private void OnCurrentOfferPurchaseFailed()
    {
        CFStoreManager.OnPurchaseVerified -= OnCurrentOfferPurchaseVerified;
        CFStoreManager.OnPurchaseVerificationFailed -= OnCurrentOfferPurchaseFailed;
        Debug.Log("Purchase Failed!");
    }

}
