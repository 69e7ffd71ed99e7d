using System;

using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Store;

/// <summary>
/// A pack sold for a limited time. It is offered once its condition is met (CheckOfferCondition), then
/// stays on sale for its availability time, counted on the real clock from that moment, until it is
/// bought or runs out. Its state and start time are kept in KeyValueStorage, so an offer is made once.
/// </summary>
public abstract class TimedOffer
{
    private const string StateKeyPrefix = "to:s:";
    private const string StartKeyPrefix = "to:t:";

    private readonly string m_productId;
    private readonly string m_comparisonId;
    private readonly long m_availabilityTime;
    private readonly TimedOfferType m_offerType;

    private TimedOfferState m_state;
    private long m_startTime;

    protected TimedOffer(string productId, string comparisonId, long availabilityTime, TimedOfferType offerType)
    {
        m_productId = productId;
        m_comparisonId = comparisonId;
        m_availabilityTime = availabilityTime;
        m_offerType = offerType;

        int state;
        m_state = KeyValueStorage.TryGetValue<int>(StateKey, out state) ? (TimedOfferState)state : TimedOfferState.NotOffered;
        KeyValueStorage.TryGetValue<long>(StartKey, out m_startTime);
    }

    #region Properties
    public TimedOfferType OfferType
    {
        get { return m_offerType; }
    }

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

    /// <summary>How long the offer is on sale, in seconds.</summary>
    public long AvailabilityTime
    {
        get { return m_availabilityTime; }
    }

    private string StateKey { get { return StateKeyPrefix + m_offerType; } }
    private string StartKey { get { return StartKeyPrefix + m_offerType; } }
    #endregion

    #region Public methods
    public bool IsInState(TimedOfferState state)
    {
        return m_state == state;
    }

    /// <summary>
    /// Moves the offer on: an offer not made yet starts when its condition is met (and its product is in
    /// the catalogue); an offer on sale expires when its time is up.
    /// </summary>
    public void UpdateTimedOfferState()
    {
        switch (m_state)
        {
            case TimedOfferState.NotOffered:
                if (OfferStoreProduct != null && CheckOfferCondition())
                {
                    m_startTime = Now();
                    KeyValueStorage.SetValue(StartKey, m_startTime);
                    SetState(TimedOfferState.Active);
                    Log.Debug("TimedOffer: {0} on sale for {1} seconds", m_offerType, m_availabilityTime);
                }
                break;

            case TimedOfferState.Active:
                if (GetSecondsRemaining() <= 0)
                {
                    SetState(TimedOfferState.Expired);
                    Log.Debug("TimedOffer: {0} expired", m_offerType);
                }
                break;
        }
    }

    /// <summary>The seconds until an offer on sale runs out; 0 when it is not on sale.</summary>
    public long GetSecondsRemaining()
    {
        if (m_state != TimedOfferState.Active)
        {
            return 0;
        }

        return Math.Max(0L, m_startTime + m_availabilityTime - Now());
    }

    public void OnTimedOfferPurchased()
    {
        SetState(TimedOfferState.Purchased);
    }
    #endregion

    #region Protected methods
    /// <summary>Whether the user qualifies for the offer now.</summary>
    protected abstract bool CheckOfferCondition();
    #endregion

    #region Private methods
    private void SetState(TimedOfferState state)
    {
        m_state = state;
        KeyValueStorage.SetValue(StateKey, (int)state);
        KeyValueStorage.Flush();
    }

    private static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private static StoreProduct FindProduct(string identifier)
    {
        StoreProduct product = null;
        Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(identifier, out product);
        return product;
    }
    #endregion
}
