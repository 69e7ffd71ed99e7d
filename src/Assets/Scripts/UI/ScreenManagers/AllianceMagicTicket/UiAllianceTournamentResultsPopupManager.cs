/*
 * Sequences the popups shown after an alliance tournament: a new treasury boost comes first, then
 * a pending tournament result, and when neither is left the screen closes through the transition
 * manager. ChoosePopup picks the next state, ShowPopup fires the outgoing popup's "Exit" trigger
 * and moves the current state into the previous one, and OutAnimationFinished hides the previous
 * popup and shows the current one. Claiming a reward or boost, or pressing back, calls ChoosePopup
 * again, so the cycle repeats until Close is reached. If a result exists but isn't ready, a
 * coroutine refreshes online services and waits up to ten seconds behind a blocking spinner.
 */
using CF;
using CF.Online;
using System.Collections;
using UnityEngine;

public class UiAllianceTournamentResultsPopupManager : MonoBehaviour, IAndroidBackButtonListener
{
    public UiTournamentAllianceResultsPopupManager AllianceResultsPopup;
    public MonoBehaviour AllianceTreasuryPopup;
    public UiAllianceBoostIconPopulator BoostIcon;

    /// <summary>
    /// Any is the starting state, before any popup has been chosen; Close means nothing is left to
    /// show and the screen should exit.
    /// </summary>
    private enum Popup2Show
    {
        Any,
        AllianceResults,
        TreasuryOpen,
        Close
    }

    private Animator m_allianceResultsPopupAnimator;
    private Animator m_allianceTreasuryPopupAnimator;
    /// <summary>
    /// Holds the popup being replaced, which OutAnimationFinished hides before it shows
    /// m_currentPopup.
    /// </summary>
    private Popup2Show m_previousPopup;
    private Popup2Show m_currentPopup;
	private AllianceMultiplayerManager m_allianceMultiplayer;
    private AllianceTreasuryManager m_treasuryManager;

    private void Start()
    {
        if (AllianceResultsPopup != null)
        {
            m_allianceResultsPopupAnimator = AllianceResultsPopup.GetComponent<Animator>();
        }

        if (AllianceTreasuryPopup != null)
        {
            m_allianceTreasuryPopupAnimator = AllianceTreasuryPopup.GetComponent<Animator>();
        }

        m_allianceMultiplayer = AppManager.AllianceMultiplayerManager;
        m_treasuryManager = AppManager.AllianceTreasuryManager;
        m_previousPopup = Popup2Show.Any;
        m_currentPopup = m_previousPopup;
        // Needs m_treasuryManager, so it must run after the manager is assigned above.
        PopulateBoost();
        ChoosePopup();
        // Called directly because the previous state is Any, so there is no exit animation to wait
        // for. If ChoosePopup started WaitForResult, the current state is still Any and this call
        // does nothing; the coroutine shows the popup itself.
        OutAnimationFinished();
    }

    private void ChoosePopup()
    {
        if (m_treasuryManager.HasNewBoost)
        {
            ShowPopup(Popup2Show.TreasuryOpen);
        }
        else if (m_allianceMultiplayer.HasResult)
        {
            if (m_allianceMultiplayer.ResultReady)
            {
                ShowPopup(Popup2Show.AllianceResults);
            }
            else
            {
                StartCoroutine(WaitForResult());
            }
        }
        else
        {
            ShowPopup(Popup2Show.Close);
        }
    }

    /// <summary>
    /// Only records the change and starts the outgoing popup's exit animation; the new popup is
    /// shown later, in OutAnimationFinished.
    /// </summary>
    private void ShowPopup(Popup2Show popup)
    {
        switch (m_currentPopup)
        {
            case Popup2Show.AllianceResults:
                if (m_allianceResultsPopupAnimator != null)
                {
                    m_allianceResultsPopupAnimator.SetTrigger("Exit");
                }
                break;
            case Popup2Show.TreasuryOpen:
                // Refreshes the boost icon as the treasury popup leaves.
                PopulateBoost();
                if (m_allianceTreasuryPopupAnimator != null)
                {
                    m_allianceTreasuryPopupAnimator.SetTrigger("Exit");
                }
                break;
            default:
                break;
        }
        m_previousPopup = m_currentPopup;
        m_currentPopup = popup;
    }

    private void PopulateBoost()
    {
        AllianceBoostDatabase db = AppManager.DatabaseManager.AllianceBoostDatabase;
        AllianceTreasuryEvent treasuryEvent = m_treasuryManager.PreviousEvent;
        // The icon level is taken from the win count of the treasury manager's previous event.
        int level = db.GetLevelForWins(treasuryEvent.Wins);
        BoostIcon.Populate(treasuryEvent.Boost, level);
    }

    private IEnumerator WaitForResult()
    {
        UiServerRequestDarkenator serverRequestDarkenator = CFUtilities.GetServerRequestDarkenator();

        if (serverRequestDarkenator)
        {
            serverRequestDarkenator.Initialise(darkinate: true, showSpinner: true, blockInput: true);
            serverRequestDarkenator.Show();
        }

        // if we are still refreshing previous refresh can block this, we don't want that
        if ( !AppManager.OnlineServiceManager.IsRefreshing )
        {
            AppManager.OnlineServiceManager.RefreshServices();
        }

        // Uses unscaled time so a paused or slowed time scale doesn't stretch the ten-second
        // limit; at 60 frames per second that is about 600 frames.
        float timeElapsed = 0.0f;
        while(!m_allianceMultiplayer.ResultReady)
        {
			// Yields before the timeout check, so ResultReady is tested once per frame.
			yield return null;
			timeElapsed += Time.unscaledDeltaTime;
            if ( timeElapsed > 10.0f )
            {
                if (serverRequestDarkenator)
                {
                    serverRequestDarkenator.Hide();
                }

                // After the timeout the loop breaks, and the lines below still run.
                StartCoroutine(Exit());
				break;
            }

        }

        if (serverRequestDarkenator)
        {
            serverRequestDarkenator.Hide();
        }

        ShowPopup(Popup2Show.AllianceResults);
        // With no earlier popup there is no exit animation to wait for, so the results popup is
        // shown at once, and only when the result actually arrived.
        if (m_previousPopup == Popup2Show.Any && m_allianceMultiplayer.ResultReady)
        {
            OutAnimationFinished();
        }
    }

    public void NextPopup()
    {
        ChoosePopup();
    }

    /// <summary>
    /// The two content popups play a celebration sound when shown; Close instead starts the Exit
    /// coroutine.
    /// </summary>
    public void OutAnimationFinished()
    {
        switch (m_previousPopup)
        {
            case Popup2Show.AllianceResults:
                AllianceResultsPopup.Hide();
                break;
            case Popup2Show.TreasuryOpen:
                AllianceTreasuryPopup.Hide();
                break;
            default:
                break;
        }

        switch (m_currentPopup)
        {
            case Popup2Show.AllianceResults:
                AllianceResultsPopup.Show();
                break;
            case Popup2Show.TreasuryOpen:
                AllianceTreasuryPopup.Show();
                break;
            case Popup2Show.Close:
                StartCoroutine(Exit());
                break;
            default:
                break;
        }

        switch (m_currentPopup)
        {
            case Popup2Show.AllianceResults:
            case Popup2Show.TreasuryOpen:
                AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Gift_Celebration, false, 1.0f);
                break;
        }
    }

    public void ClaimReward()
    {
        StartCoroutine(WaitForClaim());
    }

    public void ClaimBoost()
    {
        // Records the boost as seen before the next popup is chosen.
        m_treasuryManager.UpdateSeenBoost();
        ChoosePopup();
    }

    private IEnumerator WaitForClaim()
    {
        UiServerRequestDarkenator serverRequestDarkenator = CFUtilities.GetServerRequestDarkenator();

        if (serverRequestDarkenator)
        {
            serverRequestDarkenator.Initialise(darkinate: true, showSpinner: true, blockInput: true);
            serverRequestDarkenator.Show();
        }

        TournamentResult result = null;

        // A claim is made only while the results popup is current and the multiplayer manager
        // reports a result.
        if ( m_currentPopup == Popup2Show.AllianceResults &&
             m_allianceMultiplayer.HasResult )
        {
            // Claims only the first pending result; any others are reached through later
            // ChoosePopup calls.
            result = m_allianceMultiplayer.PendingAllianceResults[0];
        }
        else
        {
            Debug.LogError("ERRO: Trying to claim tournament reward from popup: " + m_currentPopup.ToString() );

            ChoosePopup();
            yield break;
        }

        if ( result == null )
        {
            ChoosePopup();
            yield break;
        }

        ClaimEventRewardRequest request = new ClaimEventRewardRequest();
        // Waits for the request to finish before the spinner is hidden and the next popup is
        // chosen.
        yield return request.Run( result );

        if (serverRequestDarkenator)
        {
            serverRequestDarkenator.Hide();
        }

        ChoosePopup();
    }

    private IEnumerator Exit()
    {
        // Yield until no loads in progress
        do
        {
            // The do-while yields at least one frame before LoadInProgress is first checked.
            yield return null;
        }
        while (AppManager.TransitionManager.LoadInProgress);

        AppManager.TransitionManager.BackPressed();
    }

    //  IAndroidBackButtonListener
    public void OnBackButtonPressed()
    {
        // Back acts like the popup's own button: it claims the shown reward or boost, or else
        // moves to the next popup.
        if (m_currentPopup == Popup2Show.AllianceResults)
        {
            ClaimReward();
        }
        else if (m_currentPopup == Popup2Show.TreasuryOpen)
        {
            ClaimBoost();
        }
        else
        {
            NextPopup();
        }
    }
}
