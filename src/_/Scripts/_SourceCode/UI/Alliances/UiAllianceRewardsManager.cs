/*
 * Drives an alliance tournament rewards panel from the alliance multiplayer manager. On enable it
 * subscribes to that manager's leaderboard and results events, checks for pending results and
 * starts a one-frame-delayed coroutine that shows the no-tournament, in-tournament or
 * not-in-tournament view and fills ranks, points, tier shield and prize. Update ticks the
 * countdown while a tournament is active and re-populates once a tournament appears after being
 * absent. The m_populateRoutine handle keeps to one populate pass at a time and is cleared on each
 * exit path, while a tournament result or new boost opens a results popup only when the rewards
 * tab is selected.
 */
using System.Collections;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = MelriLor.Core.Log;

public class UiAllianceRewardsManager : MonoBehaviour
{
    public UITab AllianceRewardsTab;

    /// <summary>
    /// Indexed in step with Top3Ranks, so it needs at least as many entries as Top3Ranks.
    /// </summary>
    public UiAllianceLogoPopulator[] AllianceLogo;
    /// <summary>
    /// Each index is also looked up in TopAllianceScores, so that list must be at least this long.
    /// </summary>
    public Text[] Top3Ranks;

    public Text AllianceRankText;
    public Text AlliancePointsText;

    public Text PrizeTierText;
    public Text TierMaxText;
    public Text TierMinText;
    public SmartText CurrentPrizeText;
    public SmartText PendingTournamentTimerText;

    public GameObject[] PrizeTierShields;

    public GameObject LoadingState;
    public GameObject InTournamentState;
    public GameObject NotInTournamentState;
    public GameObject NoTournamentState;

    public GameObject InfoButton;

    AllianceMultiplayerManager m_allianceMultiplayerManager;

    bool m_updateTimer;
    /// <summary>
    /// Last value from GetTimeRemaining, kept so the timer text is only rebuilt when that value
    /// changes.
    /// </summary>
    int m_prevTime;

    string m_timerFormat;

    /// <summary>
    /// Set when a populate pass finds no tournament; Update then polls TournamentAvailable and
    /// re-populates once it turns true.
    /// </summary>
    bool m_noTournament;

    Coroutine m_populateRoutine;

    void Awake()
    {
        m_allianceMultiplayerManager = AppManager.AllianceMultiplayerManager;
        // Used as a format string whose {0} receives the formatted remaining time in
        // PopulateTimer.
        m_timerFormat = AppManager.DatabaseManager.LanguageDatabase.Translate("Common_Timer_EndsIn");
    }

    void OnEnable()
    {
        m_allianceMultiplayerManager.OnLeaderboardRefreshed += Populate;
        m_allianceMultiplayerManager.OnResultsRefreshed += CheckResults;
        // Run right after subscribing so the panel reflects current state without waiting for the
        // next event.
        CheckResults();
        Populate();
    }

    void OnDisable()
    {
        m_allianceMultiplayerManager.OnLeaderboardRefreshed -= Populate;
        m_allianceMultiplayerManager.OnResultsRefreshed -= CheckResults;
        // The handle must be cleared here because a stopped routine never reaches its own reset,
        // and a stale handle would make Populate ignore every later call.
        if (m_populateRoutine != null)
        {
            StopCoroutine(m_populateRoutine);
        }
        m_populateRoutine = null;
    }

    void Update()
    {
        if (m_updateTimer)
        {
            PopulateTimer();
        }
        if (m_noTournament && m_allianceMultiplayerManager.TournamentAvailable)
        {
            // Cleared before Populate so the re-populate fires once rather than every frame.
            m_noTournament = false;
            Populate();
        }
    }

    public void PopulateTimer()
    {
        // Don't show countdown timer if there is no tournament.
        int timeToEnd = m_allianceMultiplayerManager.GetTimeRemaining();
        // A negative remaining time is treated as no running tournament: ticking stops and the
        // panel switches to the no-tournament view.
        if (timeToEnd < 0)
        {
            m_updateTimer = false;
            PendingTournamentTimerText.SetText(string.Empty);
            ShowNoTournamentState();
            return;
        }

        // PopulateTimer runs every frame, so this skips rebuilding identical text.
        if (m_prevTime == timeToEnd)
        {
            return;
        }

        m_prevTime = timeToEnd;
        var timeText = CFUtilities.GetFormattedTimeRemaining(timeToEnd);
        string newText = string.Format(m_timerFormat, timeText);

        PendingTournamentTimerText.SetText(newText);
    }

    IEnumerator ShowTournamentPopup()
    {
        // Waits frame by frame until no load is in progress and no popup is visible before opening
        // the results popup.
        while (AppManager.TransitionManager.LoadInProgress || AppManager.TransitionManager.IsPopupVisible)
        {
            yield return 0;
        }

        AppManager.TransitionManager.ShowPopup("AllianceTournamentResultsPopup");
    }

    public void Populate()
    {
        // A second call while a pass is pending is dropped, such as a leaderboard event arriving
        // during the one-frame delay.
        if (m_populateRoutine == null)
        {
            m_populateRoutine = StartCoroutine(PopulateState());
        }
    }
    
    IEnumerator PopulateState()
    {
        yield return null;

        if(m_allianceMultiplayerManager.TournamentAvailable == false)
        {
            m_noTournament = true;
            m_updateTimer = false;
            LoadingState.Hide();
            ShowNoTournamentState();
            m_populateRoutine = null;
            yield break;
        }

        m_updateTimer = true;

        // Without leaderboards it shows loading over the empty view and asks the manager to
        // refresh on the manager's own coroutine; clearing the handle lets Populate, subscribed to
        // OnLeaderboardRefreshed, run again when that refresh reports back.
        if (!m_allianceMultiplayerManager.HasLeaderboards) {
            ShowNoTournamentState();
            LoadingState.SetVisible(true);
            m_allianceMultiplayerManager.StartCoroutine(m_allianceMultiplayerManager.RefreshLeaderboard());
            m_populateRoutine = null;
            yield break;
        }

        // Update the Top 3 alliances.
        for (int i = 0; i < Top3Ranks.Length; i++)
        {
            // A null slot is shown as a centred " -- " placeholder with its logo hidden.
            if (m_allianceMultiplayerManager.TopAllianceScores[i] == null)
            {
                Top3Ranks[i].alignment = TextAnchor.MiddleCenter;
                Top3Ranks[i].text = " -- ";
                AllianceLogo[i].SetVisible(false);
            }
            else
            {
                Top3Ranks[i].alignment = TextAnchor.MiddleLeft;
                Top3Ranks[i].text = m_allianceMultiplayerManager.TopAllianceScores[i].AllianceName.ToUpper();
                AllianceLogo[i].PopulateForAllianceLeaderboardScore(m_allianceMultiplayerManager.TopAllianceScores[i]);
            }
        }

        // If Rank == 0 then no Alliance in the tournament.
        if (m_allianceMultiplayerManager.CurrentRank > 0)
        {
            ShowVisibleTournamentState(true);

            int currentAllianceRewardTier = m_allianceMultiplayerManager.CurrentTier;
            for (int i = 0; i < PrizeTierShields.Length; i++)
            {
                // Only one shield is visible, at Clamp(tier, 1, length) - 1; with 5 shields, tier
                // 0 or 1 shows index 0 and tier 7 shows index 4.
                PrizeTierShields[i].SetVisible(i == Mathf.Clamp(currentAllianceRewardTier, 1, PrizeTierShields.Length) - 1);
            }

            AllianceRankText.SetText("#" + m_allianceMultiplayerManager.CurrentRank.ToString("N0"));
            AlliancePointsText.SetText(string.Format("{0:N0}{1}", m_allianceMultiplayerManager.UserAllianceScore.Score, AppManager.DatabaseManager.LanguageDatabase.Translate("Leaderboard_Points")));

            PrizeTierText.SetText(currentAllianceRewardTier.ToString());


            TournamentTier currentTier = m_allianceMultiplayerManager.CurrentAllianceTournament.GetTierForRank(1, m_allianceMultiplayerManager.CurrentRank);
            if (currentTier != null)
            {
                // Tiers reaching past rank 50,000 display an open-ended "#50,000+" instead of
                // their exact maximum.
                if (currentTier.MaxRank > 50000)
                {
                    TierMaxText.SetText(string.Format("#{0:N0}+", 50000));
                }
                else
                {
                    TierMaxText.SetText("#" + currentTier.MaxRank.ToString("N0"));
                }
                TierMinText.SetText("#" + currentTier.MinRank.ToString("N0"));

                CurrentPrizeText.SetText(UiTournamentPopupManager.GetPopulatedCurrencyText((currentTier.Reward)));
            }
            else
            {
                // In this case the tier range and prize texts keep whatever they showed before.
                Debug.Error("Could not find a a tournament tier for the Current Alliance Rank: " + m_allianceMultiplayerManager.CurrentRank.ToString());
            }
        }
        else
        {
            ShowVisibleTournamentState(false);
        }

        LoadingState.Hide();

        m_populateRoutine = null;
    }

    void CheckResults()
    {
        // A ready result takes precedence; the new-boost check only runs when no result is ready.
        if(m_allianceMultiplayerManager.ResultReady)
        {
            if(AllianceRewardsTab.Selected)
            {
                StartCoroutine(ShowTournamentPopup());
            }
        }
        else if(AppManager.AllianceTreasuryManager.HasNewBoost && AllianceRewardsTab.Selected == true)
        {
            StartCoroutine(ShowTournamentPopup());
        }
    }

    void ShowVisibleTournamentState(bool inTournament)
    {
        InTournamentState.SetVisible(inTournament);
        NotInTournamentState.SetVisible(!inTournament);
        NoTournamentState.SetVisible(false);

        // The info button is shown in both tournament views and hidden only in the no-tournament
        // view.
        InfoButton.Show();
    }
    void ShowNoTournamentState()
    {
        for (int i = 0; i < Top3Ranks.Length; i++)
        {
            Top3Ranks[i].alignment = TextAnchor.MiddleCenter;
            Top3Ranks[i].text = " -- ";
            AllianceLogo[i].SetVisible(false);
        }

        PendingTournamentTimerText.SetText(string.Empty);
        NoTournamentState.SetVisible(true);
        InTournamentState.SetVisible(false);
        NotInTournamentState.SetVisible(false);
        InfoButton.Hide();
    }

    public void TopAlliancesButtonPressed()
    {
        if (!m_allianceMultiplayerManager.TournamentAvailable) {
            return;
        }

        // The launch tab is set before ShowPopup so the popup opens on Ranks; PrizesButtonPressed
        // does the same with Prizes.
        AppManager.AppState.AllianceTournamentInfoLaunchTab = AppState.AllianceTournamentInfoLaunchTabs.Ranks;

        AppManager.TransitionManager.ShowPopup("AllianceRanksPrizes");
    }
    public void PrizesButtonPressed()
    {
        if (!m_allianceMultiplayerManager.TournamentAvailable) {
            return;
        }

        AppManager.AppState.AllianceTournamentInfoLaunchTab = AppState.AllianceTournamentInfoLaunchTabs.Prizes;

        AppManager.TransitionManager.ShowPopup("AllianceRanksPrizes");
    }
}
