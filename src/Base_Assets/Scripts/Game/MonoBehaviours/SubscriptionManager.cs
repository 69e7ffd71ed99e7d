using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
#if UNITY_5_3
#else
using UnityEngine.Networking;
#endif

using MelriLor.Core;
using MelriLor.FenbeLio.Services;
using MelriLor.Store;
using Mod = MelriLor.Toolkit.Modules;

/// <summary>
/// The subscription manager listens for changes to the user's subscription status
/// and notifies must events that respond to subscription changes.
/// </summary>
public class SubscriptionManager : MonoBehaviour{
    /// <summary>
    /// Event raised when the subscription data is refreshed from the server.
    /// </summary>
    public event System.Action OnSubscriptionRefreshed;
    
    #region Inspector fields
    /// <summary>
    /// Identifier for the subscription product in the iTunes and Google Play catalogues.
    /// </summary>
    private string m_productIdentifier = "92c0ff0d256541da8a22d57c16122b25";
    #endregion //Inspector fields
    
    #region Member fields
    /// <summary>
    /// Coroutine for automatically refreshing the subscription data at the next time of reward collection.
    /// </summary>
    private Coroutine m_refreshRoutine;

    /// <summary>
    /// The request instance that is currently downloading new subscription data.
    /// </summary>
    private CF.Online.GetSubscriptionDetailsRequest m_getDetailsRequest = null;

    /// <summary>
    /// The last time the subscription manager refreshed data.
    /// </summary>
    private long m_lastRefreshTime = 0;

    /// <summary>
    /// Whether the last refresh attempt failed.
    /// </summary>
    private bool m_lastRefreshFailed = false;
    
    /// <summary>
    /// Server timestamp for when the next reward is to be delivered.
    /// </summary>
    private long m_nextDeliveryTimestamp = -1;

    /// <summary>
    /// Server timestamp for when the subscription expires.
    /// </summary>
    private long m_expiryTimestamp = -1;

    /// <summary>
    /// Number of days of reward pending for the user
    /// </summary>
    private int m_daysPending = -1;

    /// <summary>
    /// Number of days until the subscription expires
    /// </summary>
    private int m_daysLeft = -1;

    /// <summary>
    /// Total number of lifetime subscriptions the user has had.
    /// </summary>
    private int m_totalSubscriptions = -1;
    #endregion

    #region Properties and events
    /// <summary>
    /// Reference to the product in the Store Catalogue associated with the subscription service.
    /// </summary>
    public StoreProduct SubscriptionStoreProduct{
        get{
            StoreProduct targetProduct = null;
            if(!Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(m_productIdentifier, out targetProduct)){
                Log.Warning("Missing product {0} from catalogue. Product disabled in store.", m_productIdentifier); 
            }

            return targetProduct;
        }
    }

    /// <summary>
    /// Current subscription status of the user.
    /// </summary>
    public bool IsUserSubscribed{get; private set;}
    
    /// <summary>
    /// Timer to when the user's subscription expires.
    /// </summary>
    public long ExpiryTimestamp{
        get{return m_expiryTimestamp;}
    }

    /// <summary>
    /// Number of days of reward the user is currently holding. This value
    /// cannot increase past 15. The user is unable to buy a subscription if it goes past 15 while
    /// it is already maxed out.
    /// </summary>
    public int DaysOfReward{
        get{return m_daysPending;}
    }

    /// <summary>
    /// The number of days remaining during the subscription.
    /// </summary>
    public int DaysRemaining{
        get{ return m_daysLeft; }
    }

    /// <summary>
    /// Total number of subscriptions the user has had.
    /// </summary>
    public int TotalSubscriptions{
        get{ return m_totalSubscriptions; }
    }

    /// <summary>
    /// Timer to when the next reward collection is due.
    /// </summary>
    public long NextDeliveryTimestamp{
        get{return m_nextDeliveryTimestamp;}
    }

    /// <summary>
    /// Time remaining on the users subscription
    /// </summary>
    public int TimeToExpiry{
        get{
            if(m_expiryTimestamp < 0){
                return -1;
            }
            if(!AppManager.Instance.DebugMode){
                TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
                if(timeService != null){
                    int secondsUntilExpiry = (int)(m_expiryTimestamp - timeService.ComputedCurrentServerTimeRaw);
                    return secondsUntilExpiry;
                }
            }
            else{
                return (int)(m_expiryTimestamp - CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow));   
            }
            return -1;
        }
    }

    /// <summary>
    /// Time remaining on the timer until the next reward is given
    /// </summary>
    public int TimeToNextReward{
        get{
            if(m_nextDeliveryTimestamp < 0){
                return -1;
            }
            if(!AppManager.Instance.DebugMode){
                TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
                if(timeService != null){
                    int secondsUntilNextReward = (int)(m_nextDeliveryTimestamp - timeService.ComputedCurrentServerTimeRaw);
                    return secondsUntilNextReward;
                }
            }
            else{
                return (int)(m_nextDeliveryTimestamp - CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow));   
            }
            return -1;
        }
    }

    /// <summary>
    /// The amount of currency last collected when the user collected a subscription reward.
    /// </summary>
    public int LastCurrencyReward{get; set;}

    /// <summary>
    /// Toggle whether subscription refresh errors show an error popup.
    /// </summary>
    public bool EnableErrorPopup{get; set;}

    /// <summary>
    /// Whether the subscription manager is loading the subscripton details.
    /// </summary>
    public bool IsLoading{get; set;}
    #endregion //Properties

    #region API
    /// <summary>
    /// Loads subscription status data into the user.
    /// </summary>
    /// <param name="data"></param>
    public void LoadFromData(IDictionary<string, object> data){
        MelriLor.FenbeLio.Helpers.TryGetNumericValue(data, "next_delivery", -1L, out m_nextDeliveryTimestamp);
        MelriLor.FenbeLio.Helpers.TryGetNumericValue(data, "expires", -1L, out m_expiryTimestamp);
        MelriLor.FenbeLio.Helpers.TryGetNumericValue(data, "days_pending", -1, out m_daysPending);
        MelriLor.FenbeLio.Helpers.TryGetNumericValue(data, "days_left", -1, out m_daysLeft);
        MelriLor.FenbeLio.Helpers.TryGetNumericValue(data, "lifetime_subs", -1, out m_totalSubscriptions);
        
        IsUserSubscribed = TimeToExpiry > 0;

        AppManager.User.EnableVIPUniformUnlocks(IsUserSubscribed);

        m_lastRefreshFailed = false;
        m_lastRefreshTime = CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow);
        ResetRefreshCoroutine();

        if(OnSubscriptionRefreshed != null){
            OnSubscriptionRefreshed.Invoke();
        }
        AppManager.HUD.TopFramePopulator.Refresh();
    }

    /// <summary>
    /// Refresh the subscription details from the server.
    /// </summary>
    /// <param name="force">If set to <c>true</c> force.</param>
    public void RefreshSubscriptionDetails(bool force = false){
        if(AppManager.User.NufStep >= 0){
            return;
        }

        if(!force){
            long now = CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow);
            // This might seem like a bug, but if we just refreshed the data successfully
            // we don't technically need to refresh it again. On a semi-regular basis though
            // we want to check the most up-to-date data in case the user has spent in a certain
            // way that impacts their subscription data e.g. Talent Search or Lucky Spin
            float waitTime = m_lastRefreshFailed ? 5f : 30f;
            if(Mathf.Abs(now - m_lastRefreshTime) < waitTime){
                return;
            }
        }
        if(m_getDetailsRequest == null){
            StartCoroutine(RefreshDetailsRoutine());
        }
    }

    /// <summary>
    /// Download new subscription details. Cannot download new data if waiting for the next reward to be delivered.
    /// </summary>
    IEnumerator RefreshDetailsRoutine(){
        while(m_getDetailsRequest != null){
            yield return 0;
        }

        // Don't refresh subscription data if we're already subscribed and just waiting for next reward
        if(IsUserSubscribed && TimeToNextReward > 0){
            yield break;
        }

        IsLoading = true;

        m_getDetailsRequest = new CF.Online.GetSubscriptionDetailsRequest();
        yield return m_getDetailsRequest.Run();

        IsLoading = false;

        // Report an error page if something failed
        if(EnableErrorPopup && !m_getDetailsRequest.IsSuccessful){
            AppManager.AppState.CurrentErrorContext = ErrorContext.CreateRetryError("ErrorPopup_SubscriptionRefreshFailed", 
                null,
                OnRetryRefresh, 
                "Failed to refresh Subscription status.",
                false);
            AppManager.TransitionManager.ShowPopup("GenericErrorPopup");
        }

        m_lastRefreshFailed = !m_getDetailsRequest.IsSuccessful;
        m_getDetailsRequest = null;
    }

    /// <summary>
    /// Retry fetching the subscription data in response to a failure.
    /// </summary>
    private void OnRetryRefresh(){
        StartCoroutine(RefreshDetailsRoutine());
    }

    /// <summary>
    /// Create a coroutine that is set to refresh the subscription data at the next point
    /// in time a reward is due to be collected.
    /// </summary>
    private void ResetRefreshCoroutine(){
        if(m_refreshRoutine != null){
            StopCoroutine(m_refreshRoutine);
            m_refreshRoutine = null;
        }
        int waitTime = -1;
        TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
        if(timeService != null){
            long time = timeService.ComputedCurrentServerTimeRaw;
            int secondsUntilDelivery = (int) (m_nextDeliveryTimestamp - time);
            int secondsUntilExpiry = (int) (m_expiryTimestamp - time);
            waitTime = Mathf.Min(secondsUntilDelivery, secondsUntilExpiry);
        }
        if(waitTime > 0){
            m_refreshRoutine = StartCoroutine(RefreshAtNextSubscriptionTimer(waitTime));
        }
    }

    /// <summary>
    /// Refres the subscription details at the point in time a reward is next due to be collected.
    /// </summary>
    /// <param name="time">Time in seconds to wait before refreshing.</param>
    IEnumerator RefreshAtNextSubscriptionTimer(int time){
        yield return new WaitForSecondsRealtime(time + 5);
        RefreshSubscriptionDetails(true);
    }
    #endregion //API
}
