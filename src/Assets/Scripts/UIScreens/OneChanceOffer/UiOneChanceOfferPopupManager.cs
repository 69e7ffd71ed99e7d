/*
 * Popup for a one-chance athlete offer. On Start it fills the product, the athlete pose, stars,
 * name, position and a duplicate counter from the current offer, or closes at once if that offer
 * is not an athlete recruiter offer. Buying subscribes to the store's verification events and
 * starts the purchase. Either handler removes both subscriptions, then marks the offer bought and
 * closes, or logs the failure. Missing out tells the offers manager and closes, and the profile
 * button opens the full athlete popup.
 */
using UnityEngine;
using MelriLor.UI;
using UnityEngine.UI;
public class UiOneChanceOfferPopupManager : MonoBehaviour
{
    public UiBackAfterAnimation BackAnimation;
    public UiOfferProductPopulator oneChanceProductPopulator;
    public UiAthleteTeamPosePopulator athlethePopulator;
    public Text athleteFirstName;
    public Text athleteLastName;
    public UiAthleteStarPopulator starsPopulator;
    public Text athletePositionText;
    public int DebugAthlete;

    public Text CurrentDupesLabel;

    void Start ()
    {
        Populate();
    }
    private void OnSceneRegainedFocus()
    {
        // Only the stars are redrawn here; the other fields keep the values that Populate set.
        starsPopulator.Populate(false, false);
    }

    private void Populate()
    {
        // The as cast gives null for a missing offer and for offers of any other type, and both
        // cases take the close path below.
        AthleteRecruiterOffer offerInstance = AppManager.OffersManager.CurrentOneChanceOffer as AthleteRecruiterOffer;

        if (offerInstance != null)
        {
            oneChanceProductPopulator.Populate(offerInstance.OfferStoreProduct, offerInstance.OfferComparisonProduct);
            athlethePopulator.AthleteInstance = offerInstance.athleteInstance;
            starsPopulator.AthleteInstance = offerInstance.athleteInstance;
            athleteFirstName.text = offerInstance.athleteInstance.Definition.Name.FirstName.ToUpper();
            athleteLastName.text = offerInstance.athleteInstance.Definition.Name.LastName.ToUpper();
            athletePositionText.text = AthleteInstance.GetPositionText(offerInstance.athleteInstance.Definition.Position).ToUpper();

            CostRowDefinition evoDef = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser();
            // The required count comes from the user's cost definition, indexed by rarity; for
            // example, 2 owned duplicates with 5 required show "2/5".
            int numRequiredAthletes = evoDef.NumDupesRequiredForEvo((int)offerInstance.athleteInstance.Definition.Rarity);
            CurrentDupesLabel.text = offerInstance.athleteInstance.NumDupes + "/" + numRequiredAthletes;
        }
        else
        {
            Debug.LogWarning("UiOneChanceOfferPopupManager::Populate:: SOMETHING WENT WRONG, NO OFFER INSTANCE!");
            BackAnimation.OnBackButtonPressed();
        }
    }

    public void OnPurchase()
    {
        OneChanceOffer currentOffer = AppManager.OffersManager.CurrentOneChanceOffer;
        AthleteRecruiterOffer athleteOffer = currentOffer as AthleteRecruiterOffer;
        // Unlike Populate, this accepts any one-chance offer; when it is not an athlete offer, the
        // athlete id passed to the store stays -1.
        if (currentOffer != null)
        {
            CFStoreManager.OnPurchaseVerified += OnOfferPurchaseVerified;
            // Both handlers remove both subscriptions, so whichever event fires first ends
            // listening for the other.
            CFStoreManager.OnPurchaseVerificationFailed += OnOfferPurchaseFailed;

            int athleteId = -1;
            if (athleteOffer != null)
            {
                athleteId = athleteOffer.athleteInstance.Definition.Id;
            }

            AppManager.StoreManager.PurchaseProduct(currentOffer.OfferStoreProduct, athleteId, false);
        }
    }

    public void OnMissOut()
    {
        AppManager.OffersManager.OnCurrentOnceChanceOfferMissed();
        BackAnimation.OnBackButtonPressed();
    }

    private void OnOfferPurchaseVerified()
    {
        CFStoreManager.OnPurchaseVerified -= OnOfferPurchaseVerified;
        CFStoreManager.OnPurchaseVerificationFailed -= OnOfferPurchaseFailed;

        AppManager.OffersManager.OnCurrentOnceChanceOfferPurchased();
        BackAnimation.OnBackButtonPressed();
    }

    private void OnOfferPurchaseFailed()
    {
        CFStoreManager.OnPurchaseVerified -= OnOfferPurchaseVerified;
        CFStoreManager.OnPurchaseVerificationFailed -= OnOfferPurchaseFailed;
        Debug.Log("Purchase Failed!");
    }

    public void ShowOfferAthleteProfile()
    {
        OneChanceOffer currentOffer = AppManager.OffersManager.CurrentOneChanceOffer;
        if (currentOffer != null)
        {
            AthleteRecruiterOffer athleteOffer = currentOffer as AthleteRecruiterOffer;
            if (athleteOffer != null)
            {
                int     athleteId = athleteOffer.athleteInstance.Definition.Id;
                // Looks up the athlete in the user's collection by the offer's definition id
                // instead of passing the offer's own instance.
                AthleteInstance athleteInstance = AppManager.User.AthleteCollection.GetAthleteById(athleteId);
                    
                // The equipped play is cleared before the selected athlete is set and the full
                // athlete popup is shown.
                AppManager.AppState.EquippedPlay = null;
                AppManager.AppState.SelectedAthlete = athleteInstance;
                AppManager.TransitionManager.ShowPopup("FullAthletePopup");
            }
        }
    }
}
