using System;
using System.Collections;

using CF.Online;
using MelriLor.Core;
using MelriLor.Store;

/// <summary>
/// The game's store. A paid purchase is claimed at the CF server, which checks the receipt and rewards
/// the user (a subscription through the subscription service); only then is the purchase finished at the
/// platform store. A purchase that the server did not take stays with the platform store and is claimed
/// again when the purchases are next restored. The screens learn the outcome through OnPurchaseVerified
/// and OnPurchaseVerificationFailed.
/// </summary>
public class CFStoreManager : StoreManager
{
    #region Events
    /// <summary>The server verified and rewarded the purchase.</summary>
    public static event Action OnPurchaseVerified;

    /// <summary>The purchase was not paid, or the server did not verify it.</summary>
    public static event Action OnPurchaseVerificationFailed;
    #endregion

    /// <summary>Tracking key of the number of purchases the user made.</summary>
    private const string PurchaseCountKey = "a:pc";

    /// <summary>The athlete that the purchase being made is for (a one-chance offer's), or -1.</summary>
    private int m_athleteId = -1;

    #region Public methods
    /// <summary>
    /// Buys the product for the user. athleteId names the athlete the offer sells (-1 for none), which the
    /// server grants with the purchase. isAppStorePromotion continues a purchase that the user started on
    /// the App Store's product page, when there is one.
    /// </summary>
    public bool PurchaseProduct(StoreProduct product, int athleteId, bool isAppStorePromotion)
    {
        m_athleteId = athleteId;

        if (isAppStorePromotion && IAP.CanContinueAppStorePurchase())
        {
            IAP.ContinueAppStorePurchase();
            return true;
        }

        return PurchaseProduct(product);
    }
    #endregion

    #region Processing
    protected override void ProcessTransaction(Transaction transaction)
    {
        int athleteId = m_athleteId;
        m_athleteId = -1;
        StartCoroutine(ClaimPurchase(transaction, athleteId));
    }

    protected override void OnPurchaseFailed(string error)
    {
        m_athleteId = -1;
        if (OnPurchaseVerificationFailed != null)
        {
            OnPurchaseVerificationFailed();
        }
    }

    /// <summary>Has the server verify and reward the purchase, then finishes it at the platform store.</summary>
    private IEnumerator ClaimPurchase(Transaction transaction, int athleteId)
    {
        bool subscription = transaction.Product != null && transaction.Product.Subscription;
        ServiceRequest request = subscription ? (ServiceRequest)new ClaimSubscriptionPurchaseRequest() : new ClaimPurchaseRequest();
        yield return request.Run(transaction, athleteId);

        if (request.IsSuccessful)
        {
            Log.Debug("CFStoreManager: purchase {0} verified", transaction);

            if (AppManager.Exists && AppManager.TrackingManager != null)
            {
                AppManager.TrackingManager.Storage.IncrementInt(PurchaseCountKey, 1);
            }

            FinishTransaction(transaction);

            if (OnPurchaseVerified != null)
            {
                OnPurchaseVerified();
            }
        }
        else
        {
            Log.Warning("CFStoreManager: purchase {0} not verified by the server; it is claimed again later", transaction);
            ReleaseTransaction(transaction);

            if (OnPurchaseVerificationFailed != null)
            {
                OnPurchaseVerificationFailed();
            }
        }
    }
    #endregion
}
