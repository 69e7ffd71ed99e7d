using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Store;

/// <summary>
/// An offer the user gets one chance at: it is shown when its condition is met, and the user either buys
/// it or lets it go. Its state is kept in KeyValueStorage under its own key; a kind of offer that may be
/// made again overrides SetStateTo.
/// </summary>
public abstract class OneChanceOffer
{
    private const string StateKeyPrefix = "oco:";

    private readonly string m_productId;
    private readonly string m_comparisonId;
    private readonly string m_storageKey;

    /// <summary>The offer's state, a OneChanceOfferState.</summary>
    protected int m_state;

    protected OneChanceOffer(string productId, string comparisonId, string storageKey)
    {
        m_productId = productId;
        m_comparisonId = comparisonId;
        m_storageKey = StateKeyPrefix + storageKey;

        int state;
        m_state = KeyValueStorage.TryGetValue<int>(m_storageKey, out state) ? state : (int)OneChanceOfferState.NotOffered;
    }

    #region Properties
    /// <summary>The catalogue's product that the offer sells.</summary>
    public StoreProduct OfferStoreProduct
    {
        get { return FindProduct(m_productId); }
    }

    /// <summary>The catalogue's product whose regular price the offer is compared with.</summary>
    public StoreProduct OfferComparisonProduct
    {
        get { return FindProduct(m_comparisonId); }
    }
    #endregion

    #region Public methods
    public bool IsInState(OneChanceOfferState state)
    {
        return m_state == (int)state;
    }

    /// <summary>Whether the offer can be made now; an offer that cannot lets go of what it had picked.</summary>
    public bool IsConditionSatisfied()
    {
        if (OfferStoreProduct != null && CheckOfferCondition())
        {
            return true;
        }

        Deinitialize();
        return false;
    }

    public void OnOneChanceOfferPurchased()
    {
        SetStateTo((int)OneChanceOfferState.Purchased);
        SaveState();
        Deinitialize();
    }

    public void OnOneChanceOfferMissed()
    {
        SetStateTo((int)OneChanceOfferState.Missed);
        SaveState();
        Deinitialize();
    }
    #endregion

    #region Protected methods
    /// <summary>Whether the user qualifies for the offer now (and picks what it sells).</summary>
    protected abstract bool CheckOfferCondition();

    /// <summary>Lets go of what the offer had picked for the user.</summary>
    protected virtual void Deinitialize()
    {
    }

    protected virtual void SetStateTo(int stateVal)
    {
        m_state = stateVal;
    }
    #endregion

    #region Private methods
    private void SaveState()
    {
        KeyValueStorage.SetValue(m_storageKey, m_state);
        KeyValueStorage.Flush();
    }

    private static StoreProduct FindProduct(string identifier)
    {
        StoreProduct product = null;
        Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(identifier, out product);
        return product;
    }
    #endregion
}
