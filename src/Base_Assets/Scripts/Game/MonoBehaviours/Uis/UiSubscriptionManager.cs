using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MelriLor.UI;
using MelriLor.Toolkit.Screen;

public class UiSubscriptionManager : MonoBehaviour{
    #region Inspector fields
    /// <summary>
    /// Reference to timer text for counting down the the next time a reward is due.
    /// </summary>
    [SerializeField] private MelriLor.UI.SmartText m_nextDeliveryTimerText;
    
    /// <summary>
    /// Reference to text rfor the amount of reward days available to the user.
    /// </summary>
    [SerializeField] private Text m_deliveryAmount;

    /// <summary>
    /// Reference to the text for how many days of subscription the user currently has waiting.
    /// </summary>
    [SerializeField] private Text m_daysOfRewards;

    /// <summary>
    /// Reference to tooltip text for the mentor speech.
    /// </summary>
    [SerializeField] private LocaliseText m_nikkiSpeechText;

    /// <summary>
    /// Reference to tooltip text for the title banner.
    /// </summary>
    [SerializeField] private LocaliseText m_bannerHeadingText;

    /// <summary>
    /// Reference to the text for the subscription price tag.
    /// </summary>
    [SerializeField] private Text m_priceTag;

    /// <summary>
    /// Reference to the text for the disclaimer text. This changes depending on the platform.
    /// </summary>
    [SerializeField] private SmartText m_disclaimerText;

    /// <summary>
    /// Reference to the animation for the small spinner at the bottom of the popup.
    /// </summary>
    [SerializeField] private GameObject m_loadingSpinner;
    #endregion //Inspector

    #region Edtor references
    private Animator m_popupAnimator;
    #endregion //Editor references

    #region Member fields
    private bool m_refreshTimer;
    private int m_timer;

    private SubscriptionManager m_subscriptionManager;
    private int m_animatorIsVIPkey = Animator.StringToHash("IsVIP");
    private int m_animatorVIPGiftOnCooldownkey = Animator.StringToHash("VIPGiftOnCooldown");
    private int m_animatorVIPDaysToClaim = Animator.StringToHash("VIPDaysToClaim");
    private bool m_wasVIPOnEnter;
    private bool m_waitingOnLoad;
    #endregion //Member fields

    #region Callbacks and events
    /// <summary>
    /// Event fires when the reward has been collected from the popup.
    /// </summary>
    public static event RewardClaimed OnRewardClaimed;
    public delegate void RewardClaimed();
    #endregion //Callbacks

    #region Popup interface
    public void OnSubscribeButtonClicked(){
        AppManager.StoreManager.PurchaseProduct(AppManager.SubscriptionManager.SubscriptionStoreProduct, -1, false);
    }

    public void OnCollectButtonClicked(){
        StartCoroutine(DoClaimSubscriptionReward());
    }

    public void OnPrivacyPolicyClicked(){
        Application.OpenURL("https://legal.example/cf/privacy");
    }

    public void OnTermsOfUseClicked(){
        Application.OpenURL("http://legal.example/cf/terms");
    }
    #endregion

    #region Animation events
    /// <summary>
    /// When the collection animation has succeeded in collecting the user's rewards.
    /// </summary>
    public void OnAnimationRewardCollected(){
        AppManager.HUD.TopFramePopulator.PauseCurrency = false;
        AppManager.HUD.TopFramePopulator.Refresh();
        var tabManager = base.GetComponentInParent<UiStorePopupTabManager>();
        if(tabManager != null){
            tabManager.EnableInputInteraction(true);
        }
        AppManager.HUD.NavigationTabs.RefreshNotifications();
    }

    public void OnAnimationBecomeVIP(){
        RefreshUi();
    }
    #endregion

    #region Subscription
    /// <summary>
    /// Event handler for when the subscription manager has a new update to the subscription status.
    /// </summary>
    private void OnSubscriptionUpdated(){
        if(m_subscriptionManager.IsUserSubscribed && !m_wasVIPOnEnter){
            m_popupAnimator.SetBool(m_animatorIsVIPkey, true);
            AppManager.SFXPool.PlaySound(SFXAudioKey.UI_DreamAchieved_Celebration, false, 1f);
        }
        RefreshUi();
    }
    #endregion

    #region UI
    /// <summary>
    /// Refreshes the popup to reflect the current subscription status and localise the udpates.
    /// </summary>
    private void RefreshUi(){
        LanguageDatabase translator = AppManager.DatabaseManager.LanguageDatabase;
        int daysOfRewards = m_subscriptionManager.DaysOfReward;
        bool isSubscribed = m_subscriptionManager.IsUserSubscribed;
        int timer = m_subscriptionManager.TimeToNextReward;
        // always show overall expiry time in VIP banner if user has no pending reward
        if(isSubscribed && daysOfRewards <= 0 && timer < 0){
            timer = m_subscriptionManager.TimeToExpiry;
        }
        if(daysOfRewards == 1){
            UIExtensions.SetText(m_daysOfRewards, translator.Translate("Subscription_OneDayOfRewards"));
        }
        else if(daysOfRewards > 1){
            UIExtensions.SetText(m_daysOfRewards, translator.TranslateWithParameters("Subscription_DaysOfRewards",daysOfRewards));
        }
        UIExtensions.SetText(m_deliveryAmount, string.Format(translator.Translate("Currency_PC") + "\n<size=80>" + "{0}" + "</size>"
            , m_subscriptionManager.LastCurrencyReward.ToString(AppManager.DatabaseManager.LanguageDatabase.CultureInfo)));

        if(isSubscribed){
            UIExtensions.SetKey(m_nikkiSpeechText, "Subscription_CollectSpeech");
            UIExtensions.SetKey(m_bannerHeadingText, "Subscription_YoureA");
        }
        else{
            UIExtensions.SetKey(m_nikkiSpeechText, "Subscription_SubscribeSpeech");
            UIExtensions.SetKey(m_bannerHeadingText, "Subscription_BecomeA");
            var product = m_subscriptionManager.SubscriptionStoreProduct;
            MelriLor.Store.IPurchaseInformation info = null;
            if(product.PurchaseInformation != null && product.PurchaseInformation.Pricing != null){
                info = product.PurchaseInformation.Pricing;
                UIExtensions.SetText(m_priceTag, translator.TranslateWithParameters("Subscription_PricePerMonth", info.GetLocalisedPrice()));
            }
            else{
                UIExtensions.SetText(m_priceTag, string.Empty);
            }
        }

        string disclaimerKey = "Subscription_Information_android";
        switch(MelriLor.Store.StoreManager.Store){
            case MelriLor.Store.StoreType.iTunesConnect:
                {
                    disclaimerKey = "Subscription_Information_ios";
                }
                break;
            case MelriLor.Store.StoreType.GooglePlay:
            default:
                {
                    disclaimerKey = "Subscription_Information_android";
                }
                break;
        }

        UIExtensions.SetText(m_disclaimerText, translator.Translate(disclaimerKey));
        
        m_popupAnimator.SetBool(m_animatorIsVIPkey, isSubscribed);
        m_popupAnimator.SetBool(m_animatorVIPGiftOnCooldownkey, timer > 0);
        m_popupAnimator.SetInteger(m_animatorVIPDaysToClaim, daysOfRewards);

        // Enable ticking down the timer
        m_refreshTimer = isSubscribed && daysOfRewards <= 0 && timer > 0;
        UIExtensions.SetText(m_nextDeliveryTimerText, string.Empty);
        m_timer = -1;
        if(m_refreshTimer){
            Update();
        }
        if(m_subscriptionManager.IsLoading || (isSubscribed && m_subscriptionManager.TimeToExpiry < 0)){
            m_waitingOnLoad = true;
        }
        UIExtensions.SetVisible(m_loadingSpinner, m_waitingOnLoad);
    }
    #endregion
    
    #region Unity Callbacks
    /// <summary>
    /// Caches required components.
    /// </summary>
    void Awake () {
        m_popupAnimator = GetComponent<Animator>();
        m_subscriptionManager = AppManager.SubscriptionManager;
    }
    
    private void OnEnable(){
        m_subscriptionManager.OnSubscriptionRefreshed += OnSubscriptionUpdated;
        m_wasVIPOnEnter = m_subscriptionManager.IsUserSubscribed;
        m_subscriptionManager.EnableErrorPopup = true;
        RefreshUi();
        m_popupAnimator.enabled = true;
        m_subscriptionManager.RefreshSubscriptionDetails();
    }

    private void OnDisable(){
        m_subscriptionManager.OnSubscriptionRefreshed -= OnSubscriptionUpdated;
        m_subscriptionManager.EnableErrorPopup = false;
    }

    public void SetActive(bool active){
        if(m_popupAnimator != null && !active){
            m_popupAnimator.Play("Route");
            m_popupAnimator.Update(0f);
            m_popupAnimator.enabled = false;
        }
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Updates the timer text until the next reward is due.
    /// </summary>
    void Update () {
        if(m_waitingOnLoad){
            m_waitingOnLoad = m_subscriptionManager.IsLoading;
            if(!m_waitingOnLoad){
                m_loadingSpinner.Hide();
            }
            return;
        }
        if(m_refreshTimer){
            int timeToNextReward = m_subscriptionManager.TimeToNextReward;
            if(timeToNextReward < 0 && m_subscriptionManager.IsUserSubscribed){
                timeToNextReward = m_subscriptionManager.TimeToExpiry;
            }
            if(timeToNextReward == m_timer){
                return;
            }
            m_timer = timeToNextReward;
            if(m_timer > 0){
                string formattedTime = CFUtilities.GetFormattedTimeRemaining(m_timer);
                UIExtensions.SetText(m_nextDeliveryTimerText, AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Common_Timer_NextIn", formattedTime));
            }
            else{
                UIExtensions.SetText(m_nextDeliveryTimerText, string.Empty);
                m_refreshTimer = false;
            }
        }
    }
    #endregion

    #region CF.Online requests
    /// <summary>
    /// Contacts the server to redeem rewards from the subscription.
    /// </summary>
    /// <returns></returns>
    IEnumerator DoClaimSubscriptionReward(){
        AppManager.HUD.TopFramePopulator.PauseCurrency = true;
        var tabManager = base.GetComponentInParent<UiStorePopupTabManager>();
        if(tabManager != null){
            tabManager.EnableInputInteraction(false);
        }

        var request = new CF.Online.AutoRetryRequestHandler(new CF.Online.ClaimSubscriptionRewardRequest());
        yield return request.Run();

        if(request.Request.IsSuccessful){
            if(OnRewardClaimed != null){
                OnRewardClaimed();
            }
            m_popupAnimator.SetBool(m_animatorVIPGiftOnCooldownkey, true);
            m_popupAnimator.SetInteger(m_animatorVIPDaysToClaim, m_subscriptionManager.DaysOfReward);
            AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Gift_Celebration, false, 1f);
        }
        else{
            if(tabManager != null){
                tabManager.EnableInputInteraction(true);
            }
        }
    }
    #endregion
}
