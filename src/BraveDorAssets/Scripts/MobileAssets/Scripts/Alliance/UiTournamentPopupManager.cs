/*
 * Runs the tournament popups shown when this screen opens: player results, then a division notice,
 * then leaving the screen. ChoosePopup picks the next step from MultiplayerManager state.
 * ShowPopup records that step and fires the current popup's Exit animation trigger.
 * OutAnimationFinished then hides the old popup and shows the new one, so the two calls must
 * happen in that order. When results exist but are not ready, WaitForResult polls for up to ten
 * seconds before showing them or leaving, and claiming a reward sends a request and then chooses
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

 
using System;
using System.Collections;

using CF.Online;

public class UiTournamentPopupManager : MonoBehaviour, IAndroidBackButtonListener
{
    /// <summary>
    /// Any is the starting state, before any popup has been shown. Close means leave the screen
    /// through Exit instead of showing a popup.
    /// </summary>
    enum Popup2Show
    {
        Any,
        PlayerResults,
        ChangedDivision,
        JoinedDivision,
        Close
    }

    public UiTournamentResultPopupManager   PlayerResultsPopup;
    public UiNewDivisionPopupManager ChangedDivisionPopup;
    public UiNewDivisionPopupManager JoinedDivisionPopup;

    private Animator m_playerResultsPopupAnimator;
    private Animator m_allianceResultsPopupAnimator;
    private Animator m_changeDivisionAnimator;
    private Animator m_joinDivisionAnimator;

    /// <summary>
    /// ShowPopup moves the current value into m_previousPopup before storing the new one, so
    /// OutAnimationFinished knows which popup to hide and which to show.
    /// </summary>
    private Popup2Show m_previousPopup;
    private Popup2Show m_currentPopup;

    private MultiplayerManager m_multiplayer;

    void Start()
    {
        if( PlayerResultsPopup != null )
        {
            m_playerResultsPopupAnimator = PlayerResultsPopup.GetComponent<Animator>();
        }

        if( ChangedDivisionPopup != null )
        {
            m_changeDivisionAnimator = ChangedDivisionPopup.GetComponent<Animator>();
        }

        if( JoinedDivisionPopup != null )
        {
            m_joinDivisionAnimator = JoinedDivisionPopup.GetComponent<Animator>();
        }

        m_multiplayer = AppManager.MultiplayerManager;

        // From Any, ShowPopup fires no Exit trigger, so Start calls OutAnimationFinished itself.
        // If ChoosePopup started WaitForResult instead, the current popup is still Any and that
        // call hides and shows nothing.
        m_previousPopup = Popup2Show.Any;
        m_currentPopup = m_previousPopup;
        
        ChoosePopup();

        OutAnimationFinished();
    }

    private void ChoosePopup()
    {
        // A division popup ends the sequence: after it the screen closes, whatever the result
        // state.
        if( m_currentPopup == Popup2Show.JoinedDivision || m_currentPopup == Popup2Show.ChangedDivision )
        {
            AppManager.TrackingManager.LogTournamentJoinFunnelEvent(TournamentJoinFunnelStep.DivisionJoinScreen);
            ShowPopup( Popup2Show.Close );
        }
        else if( m_multiplayer.HasResult )
        {
            // Results that exist but are not ready are awaited. The coroutine calls ShowPopup
            // later, so for now the current popup stays unchanged and no Exit trigger fires.
            if( m_multiplayer.ResultReady )
            {
                ShowPopup( Popup2Show.PlayerResults );
            }
            else
            {
                StartCoroutine( WaitForResult() );
            }
        }
        else if( !m_multiplayer.IsInTournament && m_multiplayer.HasNewDivision )
        {
            // Divisions numbered above 3 get the joined popup and the rest get the changed one.
            // For example, division 4 shows JoinedDivisionPopup and division 2 shows
            // ChangedDivisionPopup.
            if( m_multiplayer.CurrentDivision > 3 )
            {
                ShowPopup( Popup2Show.JoinedDivision );
            }
            else
            {
                
                ShowPopup( Popup2Show.ChangedDivision );
            }
        }
        else
        {
            ShowPopup( Popup2Show.Close );
        }
    }

    /// <summary>
    /// Only starts the outgoing animation; hiding and showing happen in OutAnimationFinished. Any
    /// and Close have no animator, so leaving them triggers nothing.
    /// </summary>
    private void ShowPopup( Popup2Show popup )
    {
        // Exit the current popup
        switch( m_currentPopup )
        {
            case Popup2Show.ChangedDivision:
                m_changeDivisionAnimator.SetTrigger("Exit");
                break;

            case Popup2Show.JoinedDivision:
                m_joinDivisionAnimator.SetTrigger("Exit");
                break;

            case Popup2Show.PlayerResults:
                m_playerResultsPopupAnimator.SetTrigger("Exit");
                break;
        }

        // Set the new popup to show
        m_previousPopup = m_currentPopup;
        m_currentPopup = popup;
    }

    IEnumerator WaitForResult()
    {
        UiServerRequestDarkenator darkenator = CFUtilities.GetServerRequestDarkenator();

        if( darkenator )
        {
            darkenator.Initialise( true, true, true );
            darkenator.Show();
        }

        // Starts a refresh only when none is running, so the wait does not launch a second one.
        if( !AppManager.OnlineServiceManager.IsRefreshing )
        {
            AppManager.OnlineServiceManager.RefreshServices( false );
        }

        float timeElapsed = 0.0f;

        // Polls once per frame. Unscaled time keeps the 10-second limit running even when the
        // game's time scale is slowed or zero.
        while( !m_multiplayer.ResultReady )
        {
            yield return 0;

            timeElapsed += Time.unscaledDeltaTime;

            if( timeElapsed > 10.0f )
            {
                // Something has gone wrong of the results are taking too long
                if( darkenator )
                {
                    darkenator.Hide();
                }

                // On timeout the screen is left through Exit. ResultReady is still false, so the
                // check after the loop skips OutAnimationFinished.
                StartCoroutine( Exit() );
                break;
            }
        }
        
        if( darkenator )
        {
            darkenator.Hide();
        }

        // When results arrive after a popup was already showing, this fires that popup's Exit
        // trigger as usual.
        ShowPopup( Popup2Show.PlayerResults );

        // No exit animation runs from the initial state, so show the popup directly
        if( m_previousPopup == Popup2Show.Any && m_multiplayer.ResultReady )
        {
            OutAnimationFinished();
        }
    }

    public void NextPopup()
    {
        ChoosePopup();
    }

    /// <summary>
    /// Hides the previous popup first and then shows the current one. Entering either division
    /// popup calls UpdatePreviousDivision before showing it, and entering Close starts Exit.
    /// </summary>
    public void OutAnimationFinished()
    {
        // Hide the previous popup
        switch( m_previousPopup )
        {
            case Popup2Show.ChangedDivision:
                UIExtensions.Hide( ChangedDivisionPopup );
                break;
            
            case Popup2Show.JoinedDivision:
                UIExtensions.Hide( JoinedDivisionPopup );
                break;
            
            case Popup2Show.PlayerResults:
                UIExtensions.Hide( PlayerResultsPopup );
                break;
        }
            
        // Show the next popup
        switch( m_currentPopup )
        {
            case Popup2Show.ChangedDivision:
                m_multiplayer.UpdatePreviousDivision();
                UIExtensions.Show( ChangedDivisionPopup );
                break;
            
            case Popup2Show.JoinedDivision:
                m_multiplayer.UpdatePreviousDivision();
                UIExtensions.Show( JoinedDivisionPopup );
                break;

            case Popup2Show.PlayerResults:
                UIExtensions.Show( PlayerResultsPopup );
                break;
            
            case Popup2Show.Close:
                StartCoroutine( Exit() );
                break;
        }

        // The celebration sound plays for each of the three popups but not for Close or Any.
        switch( m_currentPopup )
        {
            case Popup2Show.PlayerResults:
            case Popup2Show.ChangedDivision:
            case Popup2Show.JoinedDivision:
                AppManager.SFXPool.PlaySound( SFXAudioKey.UI_Gift_Celebration );
                break;
        }
    }

    public void ClaimReward()
    {
        StartCoroutine( WaitForClaim() );
    }
    
    IEnumerator WaitForClaim()
    {
        UiServerRequestDarkenator darkenator = CFUtilities.GetServerRequestDarkenator();

        if( darkenator )
        {
            darkenator.Initialise( true, true, true );
            darkenator.Show();
        }
        
        TournamentResult result = null;

        // Only the first pending result is claimed per call. Any other state logs an error and
        // moves on through ChoosePopup.
        if( m_currentPopup == Popup2Show.PlayerResults && m_multiplayer.HasResult )
        {
            result = m_multiplayer.PendingResults[0];
        }
        else
        {
            Debug.LogError( "ERRO: Trying to claim tournament reward from popup: " + m_currentPopup.ToString() );
            ChoosePopup();
            yield break;
        }

        if( result == null )
        {
            ChoosePopup();
            yield break;
        }

        ClaimEventRewardRequest request = new ClaimEventRewardRequest();
        yield return request.Run( result );
        if( darkenator )
        {
            darkenator.Hide();
        }

        // After the claim request finishes, ChoosePopup picks again from the multiplayer state.
        // That can show another result or a division popup, or close the screen.
        ChoosePopup();
    }

    IEnumerator Exit()
    {
        // The do-while always waits at least one frame, then keeps waiting while a load is in
        // progress, before asking the transition manager to go back.
        do
        {
            yield return 0;
        }
        while( AppManager.TransitionManager.LoadInProgress );

        AppManager.TransitionManager.BackPressed( );
    }

    public void OnBackButtonPressed()
    {
        // On the results popup, the back button claims the reward rather than skipping it; on any
        // other popup it advances.
        if( m_currentPopup == Popup2Show.PlayerResults )
        {
            ClaimReward();
        }
        else
        {
            NextPopup();
        }
    }

    /// <summary>
    /// Builds one line per nonzero reward amount, in a fixed order, each made of a scaled
    /// translated label, an image tag and the amount with group separators. With SoftCurrency 12500
    /// and every other amount zero, the result is the Currency_SC translation inside &lt;s=0.8&gt;,
    /// then &lt;img=silver1/&gt;, then 12,500 in a culture using commas. If every amount is zero,
    /// the result is an empty string.
    /// </summary>
    public static string GetPopulatedCurrencyText( TournamentReward reward )
    {
        string text = string.Empty;
        LanguageDatabase language = AppManager.DatabaseManager.LanguageDatabase;

        if( reward.PremiumCurrency > 0 )
        {
            text += string.Format( "<s=0.8>{1}</s> <img=gold_small/> {0:N0}\n", reward.PremiumCurrency, language.Translate("Currency_PC") );
        }
        if( reward.SoftCurrency > 0 )
        {
            text += string.Format( "<s=0.8>{1}</s> <img=silver1/> {0:N0}\n", reward.SoftCurrency, language.Translate("Currency_SC") );
        }
        if( reward.TrainingPoints > 0 )
        {
            text += string.Format( "<s=0.8>{1}</s> <img=training1/> {0:N0}\n", reward.TrainingPoints, language.Translate("Currency_TP") );
        }
        if( reward.PremiumScoutTickets > 0 )
        {

            text += string.Format( "<s=0.8>{1}</s> <img=token5/> {0:N0}\n", reward.PremiumScoutTickets, language.Translate("Currency_Token") );
        }
        if( reward.RecruitPoints > 0 )
        {
            text += string.Format( "<s=0.8>{1}</s> <img=legend1/> {0:N0}\n", reward.RecruitPoints, language.Translate("Currency_RP") );
        }
        if( reward.NewTalentTokens > 0 )
        {
            text += string.Format( "<s=0.8>{1}</s> <img=talent/> {0:N0}\n", reward.NewTalentTokens, language.Translate("Currency_Token") );
        }

        // Removes the newline left after the last line.
        return text.TrimEnd( '\n' );
    }
}
