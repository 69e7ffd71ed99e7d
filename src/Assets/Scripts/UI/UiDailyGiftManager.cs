/*
 * Drives the daily gift screen. When enabled, it either sends a server refresh of the gift list or
 * populates straight from AppManager.DailyGiftManager. Populate maps each gift onto a prize slot
 * and counts claimed gifts. From that count it sets the animator parameters, the speech key and
 * whether the rewarded video button shows. A claim sends a request while the parent store's input
 * and the HUD currency display are paused. On success it raises OnGiftClaimed, shows the amount
 * and description and plays the select animation. OnContinuePressed and OnPrizeAwarded release
 * what the claim paused. Update ticks the timer and, once it has run out, starts a single refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CF;
using CF.Online;
using TrackingCTA;
using UnityEngine;
using MelriLor.UI;


public class UiDailyGiftManager : MonoBehaviour {

	/// <summary>
	/// Translation key for the countdown text, filled with the formatted time.
	/// </summary>
	private const string TimerTemplate			= "DailyGift_Timer";

	/// <summary>
	/// Scene objects for one gift slot; the icon parents hold one child per currency type, picked
	/// by child index.
	/// </summary>
	[Serializable]
	public struct GiftConfig{
		public GameObject Parent;
		public GameObject ActiveState;
		public GameObject ReceivedState;
		public GameObject ActiveIconParent;
		public GameObject ReceivedIconParent;
	}

	public SmartText		 TimerText;
	public GiftConfig[]		 PossiblePrizes;
	public GameObject		 CenterPresent;

	public Animator			 PrizeAnimator;
	public SmartText		 ClaimedPrizeValue;

	public GameObject		 VideoButton;
	public LocaliseText		 SpeechText;
	public LocaliseText		 GiftDescriptionText;

	public GameObject		 TapToContinueObj;
	/// <summary>
	/// Optional; impressions and conversions are logged only when it is assigned.
	/// </summary>
	public TrackingCTA.CTAContext m_context;

	/// <summary>
	/// True while a refresh is pending; it stops Update from starting another one, and it stops
	/// Populate from clearing the reset trigger.
	/// </summary>
	private bool			 m_updateRequested;
	/// <summary>
	/// True when exactly one gift is claimed and the rewarded video has not been watched yet.
	/// </summary>
	private bool			 m_onIVIScreen;

	private int				 m_displayTime;
	/// <summary>
	/// Guards DoDailyGiftUpdateFlow against running twice at once.
	/// </summary>
	private bool			 m_currentlyUpdating;
	/// <summary>
	/// Set after a failed refresh; Update then holds off retrying until internet reachability is no
	/// longer NotReachable.
	/// </summary>
	private bool			 m_waitingForInternetConnection;

	/// <summary>
	/// -1 until the first Populate. Populate forces the value to 3 when two or more gifts are
	/// claimed or none exist, which selects the no-gifts layout.
	/// </summary>
	private int				 m_numGiftsClaimed = -1;

	public static event GiftClaimed OnGiftClaimed;

    private struct GiftStrings
    {
        public string Icon;
        public KeyValuePair<int, string>[] GiftDescriptionKeys;

        public GiftStrings(string icon, params KeyValuePair<int, string>[] giftKeys)
        {
            Icon = icon;
            GiftDescriptionKeys = giftKeys;
        }

        /// <summary>
        /// Searches linearly for the gift's id. A negative id skips the search entirely, and both a
        /// negative id and an id with no match get a random description from this currency's list.
        /// For example, Soft with id 7 picks one of its five keys.
        /// </summary>
        public string GetGiftDescription(int giftId)
        {
			for (int i = 0; giftId >= 0 && i < GiftDescriptionKeys.Length; i++)
			{
				if (GiftDescriptionKeys[i].Key == giftId)
				{
					return GiftDescriptionKeys[i].Value;
				}
			}
			
			//default some random in the range, if the give prize has no custom description yet
			int rndIndex = UnityEngine.Random.Range(0, GiftDescriptionKeys.Length);
			return GiftDescriptionKeys[rndIndex].Value;
        }
    }

    /// <summary>
    /// Maps each currency to the image name used in the claimed-amount tag and to its description
    /// keys by id.
    /// </summary>
    private static Dictionary<CurrencyType, GiftStrings> CurrencyIconSmallLUT = new Dictionary<CurrencyType, GiftStrings>() {
		{ CurrencyType.Premium, new GiftStrings("gold", new KeyValuePair<int, string>(1, "DailyGift_Desc_PC1"), new KeyValuePair<int, string>(2, "DailyGift_Desc_PC2"), new KeyValuePair<int, string>(3, "DailyGift_Desc_PC3"), new KeyValuePair<int, string>(4, "DailyGift_Desc_PC4"), new KeyValuePair<int, string>(5, "DailyGift_Desc_PC5")) },
		{ CurrencyType.Soft, new GiftStrings("silver", new KeyValuePair<int, string>(1, "DailyGift_Desc_SC1"), new KeyValuePair<int, string>(2, "DailyGift_Desc_SC2"), new KeyValuePair<int, string>(3, "DailyGift_Desc_SC3"), new KeyValuePair<int, string>(4, "DailyGift_Desc_SC4"), new KeyValuePair<int, string>(5, "DailyGift_Desc_SC5"))},
		{ CurrencyType.TrainingPoints, new GiftStrings("training", new KeyValuePair<int, string>(1, "DailyGift_Desc_TP1"), new KeyValuePair<int, string>(2, "DailyGift_Desc_TP2"),new KeyValuePair<int, string>(3, "DailyGift_Desc_TP3"), new KeyValuePair<int, string>(4, "DailyGift_Desc_TP4")) },
		{ CurrencyType.PremiumScoutTokens, new GiftStrings("token1", new KeyValuePair<int, string>(1, "DailyGift_Desc_Search1")) },
		{ CurrencyType.NewTalentTokens, new GiftStrings("talent", new KeyValuePair<int, string>(2, "DailyGift_Desc_Search2")) },
		{ CurrencyType.END, new GiftStrings(string.Empty) },
	};

    private const string GiftIndexParam			= "gift_index";
    private const string GiftClaimedParam		= "gifts_claimed";
    private const string IVIWatchedParam		= "IVI_watched";
    private const string ResetTrigger			= "reset_gifts";
    private const string GiftSelectTrigger		= "select_gift";
	private const string ContinueTrigger		= "tap_to_continue";

    /// <summary>
    /// Indexed by the claimed count capped at 2. 0 claimed uses the three-gifts line, 1 claimed
    /// uses the watch-video line, and the forced value of 3 uses the no-gifts line.
    /// </summary>
    private static string[] SpeechLUT          = { "DailyGift_Speech3Gifts", "DailyGift_SpeechWatchVideo", "DailyGift_SpeechNoGifts" };

    /// <summary>
    /// Asks the ad manager to cache videos when none is ready for this placement, so a video may be
    /// ready on a later visit.
    /// </summary>
    void OnEnable()
    {
		if (AppManager.AdManager.IsVideoReady(CFAdManager.VideoPlacement.DailyGift) == false)
		{
			//refresh cache of videos, so next time maybe a video to be watched
			AppManager.AdManager.CacheVideos();
		}
		if (AppManager.DailyGiftManager.ShouldRefreshGifts() == true)
        {
            m_updateRequested = true;
            StartCoroutine(DoDailyGiftUpdateFlow());
        }
        else
        {
            Populate();
            PrizeAnimator.SetTrigger(ResetTrigger);
        }
    }

    /// <summary>
    /// Populates the screen whether the request succeeds or fails. A failure also marks the screen
    /// as waiting for a connection, so Update does not retry straight away.
    /// </summary>
    private IEnumerator DoDailyGiftUpdateFlow()
    {
        if (m_currentlyUpdating == true)
        {
            yield break;
        }

        m_currentlyUpdating = true;

        AutoRetryRequestHandler request = new AutoRetryRequestHandler(new UpdateDailyGiftsRequest());
        yield return request.Run();

        if (request.Request.IsSuccessful)
        {
            Populate();
        }
        else
        {
            m_waitingForInternetConnection = true;
            Populate();
        }

        m_updateRequested = false;
        m_currentlyUpdating = false;
    }

    /// <summary>
    /// Shows slots 0 to 4 in their active state, each with the icon child matching its own slot
    /// index; slots above index 4 are hidden. It also sets the no-gifts speech line and shows "-"
    /// for the timer.
    /// </summary>
    public void PopulateNoGifts()
    {
        for (int i = 0; i < PossiblePrizes.Length; i++)
        {
            if (i > 4)
            {
                // hide gifts over 4, so the GOs in the scene can stay where they are
                PossiblePrizes[i].Parent.Hide();
            }
            else
            {
                PossiblePrizes[i].Parent.Show();
                PossiblePrizes[i].ActiveState.Show();
                PossiblePrizes[i].ReceivedState.Hide();

                for (int j = 0; j < PossiblePrizes[i].ActiveIconParent.transform.childCount; ++j)
                {
                    PossiblePrizes[i].ActiveIconParent.transform.GetChild(j).SetVisible(j == i);
                }
            }
        }

        SpeechText.SetKey(SpeechLUT[2]);
        PopulateTimerText(-1);
    }

    public void Populate()
    {
        AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Gift_Swipe_Back, false, 1.0f);

        if (m_updateRequested == false)
        {
            PrizeAnimator.ResetTrigger(ResetTrigger);
        }

        // The count is rebuilt from scratch on every call.
        m_numGiftsClaimed = 0;

        List<DailyGift> gifts = AppManager.DailyGiftManager.DailyGifts;

        for (int i = 0; i < PossiblePrizes.Length; i++)
        {
            // Slots past the number of gifts are hidden.
            if (gifts.Count > i)
            {
                PossiblePrizes[i].Parent.Show();

                Transform currentIconParent;
                if (gifts[i].Claimed == true)
                {
                    ++m_numGiftsClaimed;

                    PossiblePrizes[i].ActiveState.Hide();
                    PossiblePrizes[i].ReceivedState.Show();

                    currentIconParent = PossiblePrizes[i].ReceivedIconParent.transform;
                }
                else
                {
                    PossiblePrizes[i].ActiveState.Show();
                    PossiblePrizes[i].ReceivedState.Hide();

                    currentIconParent = PossiblePrizes[i].ActiveIconParent.transform;
                }

                for (int j = 0; j < currentIconParent.childCount; ++j)
                {
                    // Only the icon child whose index equals the numeric currency type stays
                    // visible; for example, a type with value 1 shows the second child.
                    currentIconParent.GetChild(j).SetVisible(j == (int)gifts[i].Type);
                }
            }
            else
            {
                PossiblePrizes[i].Parent.Hide();
            }
        }

        int timeRemaining = AppManager.DailyGiftManager.GiftTimeRemaining();
        PopulateTimerText(timeRemaining);

        // Two claimed gifts, or an empty list, count as exhausted. This overrides the slots filled
        // above with the no-gifts layout.
        if (m_numGiftsClaimed >= 2 || gifts.Count == 0)
        {
            m_numGiftsClaimed = 3;
            PopulateNoGifts();
        }

        // Sets the count and the reset trigger only when the count changed, so repopulating with
        // the same state does not restart the animation.
        int numClaimed = PrizeAnimator.GetInteger(GiftClaimedParam);
        if (numClaimed != m_numGiftsClaimed)
        {
            PrizeAnimator.SetInteger(GiftClaimedParam, m_numGiftsClaimed);
            PrizeAnimator.SetTrigger(ResetTrigger);
        }

        PrizeAnimator.SetBool(IVIWatchedParam, AppManager.DailyGiftManager.IviWatched);
        int lutIndex = Math.Min(m_numGiftsClaimed, 2);
        SpeechText.SetKey(SpeechLUT[lutIndex]);
        // The video offer appears only between the first and second claim, until the video is
        // watched.
        m_onIVIScreen = (m_numGiftsClaimed == 1 && AppManager.DailyGiftManager.IviWatched == false);
		VideoButton.SetVisible(m_onIVIScreen);
        if (m_onIVIScreen == false)
        {
            DoLogImpression();
        }
    }

    /// <summary>
    /// Falls back to a fixed English string when there is no language database; a time of zero or
    /// less shows "-".
    /// </summary>
    private void PopulateTimerText(int timeRemaining)
    {
        LanguageDatabase db = AppManager.DatabaseManager.LanguageDatabase;
        if (db == null)
        {
            TimerText.SetText("NEW GIFTS IN <img=timer/> -");
            return;
        }

        string timer;
        if (timeRemaining <= 0)
        {
            timer = "-";
        }
        else
        {
            timer = CFUtilities.GetFormattedTimeRemaining(timeRemaining);
        }

        TimerText.SetText(db.TranslateWithParameters(TimerTemplate, timer));
    }

    /// <summary>
    /// Runs three exclusive branches. A positive time refreshes the text when the second changes.
    /// An expired time that is waiting for a connection clears the wait once reachable, and the
    /// next frame can then refresh. Otherwise, with no refresh pending and at least one prize
    /// claimed, it starts one refresh.
    /// </summary>
    void Update()
    {
        int timeRemaining = AppManager.DailyGiftManager.GiftTimeRemaining();
        if (timeRemaining > 0)
        {
            if (timeRemaining != m_displayTime)
            {
                m_displayTime = timeRemaining;
                PopulateTimerText(m_displayTime);
            }
        }
        else if (m_waitingForInternetConnection == true)
        {
            m_waitingForInternetConnection = (Application.internetReachability == NetworkReachability.NotReachable);
        }
        else if (m_updateRequested == false && AppManager.DailyGiftManager.NumPrizesClaimed() > 0)
        {
            m_updateRequested = true;
            StartCoroutine(DoDailyGiftUpdateFlow());
        }
    }

    /// <summary>
    /// Clears the video-watched flag and gives the animator the chosen slot before starting the
    /// claim.
    /// </summary>
    public void OnGiftPressed(int gift)
    {
        AppManager.DailyGiftManager.IviWatched = false;
        PrizeAnimator.SetInteger(GiftIndexParam, gift);

        StartCoroutine(DoClaimGiftFlow());
    }

    /// <summary>
    /// Pauses the HUD currency display until OnPrizeAwarded and blocks the parent store's input.
    /// Input comes back here only on failure; after a success it comes back in OnContinuePressed.
    /// </summary>
    private IEnumerator DoClaimGiftFlow()
    {
		AppManager.HUD.TopFramePopulator.PauseCurrency = true;

        UiStorePopupTabManager storeManager = GetComponentInParent<UiStorePopupTabManager>();
        if (storeManager != null)
        {
            storeManager.EnableInputInteraction(false);
        }

        AutoRetryRequestHandler request = new AutoRetryRequestHandler(new ClaimDailyGiftRequest());
        yield return request.Run();

        if (request.Request.IsSuccessful)
        {
			if (OnGiftClaimed != null)
            {
                OnGiftClaimed();
            }

            DailyGift claimedGift = AppManager.DailyGiftManager.GetLastGiftClaimed();
            if (claimedGift != null)
            {
                // N0 adds group separators with no decimals; for example, gold with 1500 gives
                // "+<img=gold/>1,500", with the separator set by the current culture.
                ClaimedPrizeValue.SetText(string.Format("+<img={0}/>{1:N0}", CurrencyIconSmallLUT[claimedGift.Type].Icon, claimedGift.Amount));
                GiftDescriptionText.SetKey(CurrencyIconSmallLUT[claimedGift.Type].GetGiftDescription(claimedGift.StringId));
            }

            // m_numGiftsClaimed still holds the count from before this claim, so the center
            // present is hidden only while claiming the second gift.
            CenterPresent.SetVisible(m_numGiftsClaimed != 1);

            PrizeAnimator.SetTrigger(GiftSelectTrigger);
            AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Gift_Celebration, false, 1.0f);
			AppManager.AchievementManager.UnlockDoFreeGift (m_numGiftsClaimed);
            AppManager.HUD.NavigationTabs.RefreshNotifications();
        }
        else
        {
            if (storeManager != null)
            {
                storeManager.EnableInputInteraction(true);
            }
        }
    }

    public void OnGiftSelectFinished()
    {
        CenterPresent.Show();
    }

    public void OnPrizeAwarded()
    {
        AppManager.HUD.TopFramePopulator.PauseCurrency = false;
    }

    /// <summary>
    /// Repopulates so the new claim shows. It then clears any reset trigger that Populate set, so
    /// the continue animation plays instead.
    /// </summary>
    public void OnContinuePressed()
    {
        Populate();
        PrizeAnimator.ResetTrigger(ResetTrigger);
        PrizeAnimator.SetTrigger(ContinueTrigger);

        UiStorePopupTabManager storeManager = GetComponentInParent<UiStorePopupTabManager>();
        if (storeManager != null)
        {
            storeManager.EnableInputInteraction(true);
        }
    }

    /// <summary>
    /// Hides the server-request overlay either way. A completed video sets the watched flag in both
    /// the manager and the animator, leaves the video screen and logs the impression.
    /// </summary>
    public void OnIVIWatched(bool reward)
    {
        UiServerRequestDarkenator req = CFUtilities.GetServerRequestDarkenator();
        if (req != null)
        {
             req.Hide();
        }

        if (reward == true)
        {
            AppManager.TrackingManager.LogCompletedIvi("DailyGift");
            AppManager.DailyGiftManager.IviWatched = true;
            PrizeAnimator.SetBool(IVIWatchedParam, true);
            m_onIVIScreen = false;
            DoLogImpression();
        }
        else
        {
            AppManager.TrackingManager.LogIncompleteIvi("DailyGift");
        }
    }

    /// <summary>
    /// Logs only while fewer than two gifts are claimed and gifts exist: 0 claimed logs DailyGifts1
    /// and 1 claimed logs DailyGifts2.
    /// </summary>
    private void DoLogImpression()
    {
        int claimed = AppManager.DailyGiftManager.NumPrizesClaimed();
        if (m_context != null && claimed < 2 && AppManager.DailyGiftManager.DailyGifts.Count > 0)
        {
            m_context.Impression = (claimed == 0) ?
                                                  CTAImpression.DailyGifts1 :
                                                  CTAImpression.DailyGifts2;
            m_context.LogImpression();
        }
    }

    /// <summary>
    /// Uses the same impression choice as DoLogImpression but without the claimed-count or
    /// gift-count checks.
    /// </summary>
    public void DoLogConversion()
    {
        if (m_context != null)
        {
            m_context.Impression = (AppManager.DailyGiftManager.NumPrizesClaimed() == 0) ?
                                                                          CTAImpression.DailyGifts1 :
                                                                          CTAImpression.DailyGifts2;
            m_context.LogConversion();
        }
    }

    public delegate void GiftClaimed();

}
