/*
 * Runs the daily knockout tab of the play hub. It reads AppManager.DailyBracketManager and picks
 * one of three states: a tournament is running, a new tournament can be started, or the next
 * tournament is still counting down. PopulateTab sets the tab's label, timer and notify flag.
 * OnEnter sets the two state flags, the speech and prize texts and the animator bools. ShowState
 * then turns those flags into panel visibility, so it must run after OnEnter. While counting down,
 * Update polls the timer every frame and reloads everything once the countdown goes negative. The
 * play and start buttons are ignored while animator layer 0 is in a transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CF;
using MelriLor.UI;

public class UiDailyBracketManager : MonoBehaviour {

    public UiDailyBracketRoundPopulator[] RoundParents;
    public PlayRoundButtonConfig[]        RoundButtons;

    public UiPlayHubTabPopulator          TabPopulator;

    public GameObject ActiveDailyBracketState;
    public GameObject DailyBracketPendingState;
    public GameObject StartDailyBracketState;

    public UiChangeSceneButton MatchChangeSceneButton;

    public Animator Animator;


    public SmartText PendingTournamentTimerText;
    public SmartText NewTournamentWinText;

    public Text PendingTournamentSpeechText;
    public Text NewTournementSpeechText;

    /// <summary>
    /// The two flags encode three states. When m_noKnockout is true, the next tournament is
    /// pending. When m_newKnockout is true, a tournament can be started. When both are false, a
    /// tournament is running. No path sets both to true.
    /// </summary>
    private bool m_newKnockout   = false;
    private bool m_noKnockout    = true;

    /// <summary>
    /// PopulateTab sets this only while waiting for the next tournament with time left; Update
    /// polls the timer only while it is true.
    /// </summary>
    private bool m_updateTimer   = false;
    /// <summary>
    /// Holds the last second count written to the texts, so the strings are rebuilt only when the
    /// value changes.
    /// </summary>
    private int  m_prevTime;

    /// <summary>
    /// Set in ToggleAndPopulateBrackets when the last match was a won bracket match, and read later
    /// by OnIntroFinished.
    /// </summary>
    private bool m_doRoundTransition;

    /// <summary>
    /// Controls for one round button; index i here lines up with index i of the user's
    /// DailyBracketRoundRewards array.
    /// </summary>
    [Serializable]
    public struct PlayRoundButtonConfig {
        public GameObject CurrentRound;
        public GameObject CompletedRound;
        public GameObject FutureRound;
        public GameObject RewardParent;
        public SmartText  RewardValue;
    }

    /// <summary>
    /// Resets to the pending state and fills only the tab; the bracket panels stay untouched until
    /// OnEnter runs.
    /// </summary>
    void Start() {
        m_newKnockout   = false;
        m_noKnockout    = true;
        PopulateTab();
    }

    void Update() {
        if(m_updateTimer == true) {
            PopulateTimer();
        }
    }

    /// <summary>
    /// Refreshes the countdown text on both the tab and the pending panel from the manager's
    /// seconds until the next tournament.
    /// </summary>
    public void PopulateTimer() {
        if(TabPopulator != null) {
            int timeRemaining = AppManager.DailyBracketManager.TimeToNextTournament;
            // A negative time means the countdown has expired. A selected tab reruns the full
            // entry. Otherwise PopulateTab sees a time of zero or less and clears m_updateTimer,
            // which stops the polling. A value of exactly 0 is still formatted below.
            if (timeRemaining < 0) {
                //Reload
                if (TabPopulator.Selected == true) {
                    OnEnter();
                    ShowState();
                } else {
                    PopulateTab();
                }
                return;
            } else if (m_prevTime == timeRemaining) {
                return;
            }
            m_prevTime = timeRemaining;

            string timerString      = CFUtilities.GetFormattedTimeRemaining(timeRemaining);
            string translatedString = AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Common_Timer_NextIn", timerString);

            TabPopulator.TimerText  = translatedString;
            PendingTournamentTimerText.SetText(translatedString);
        }
    }

    /// <summary>
    /// Chooses the tab look from the manager. A running tournament shows the round label. An
    /// expired countdown shows only the notify flag. A positive countdown shows the timer and
    /// starts per-frame polling.
    /// </summary>
    public void PopulateTab(bool onEnter = false) {
        if(TabPopulator == null) {
            return;
        }

        DailyBracketManager dbm = AppManager.DailyBracketManager;
        if(dbm.IsTournamentRunning == true) {
            int currentRound           = dbm.CurrentRound;
            // CurrentRound is zero-based but the key is one-based, so round 0 uses
            // "DailyKnockout_Round_1".
            TabPopulator.ExtraKey      = string.Format("DailyKnockout_Round_{0}", currentRound+1);
            TabPopulator.ExtraVisible  = true;
            TabPopulator.TimerVisible  = false;
            TabPopulator.ShowNotifyFlag(false);
            m_updateTimer              = false;
        }else {
            if (dbm.TimeToNextTournament <= 0) {
                TabPopulator.ExtraVisible  = false;
                TabPopulator.TimerVisible  = false;
                m_updateTimer              = false;
                TabPopulator.ShowNotifyFlag(true);
            }else{
                TabPopulator.ExtraVisible  = false;
                TabPopulator.TimerVisible  = true;
                m_updateTimer              = true;
                // Fills the timer text right away instead of waiting for the next Update.
                PopulateTimer();
                TabPopulator.ShowNotifyFlag(false);
            }
        }
    }

    /// <summary>
    /// Selects the tab, sets the state flags for the current manager state and fills the texts for
    /// that state. It then pushes the flags into the animator.
    /// </summary>
    public void OnEnter() {
        DailyBracketManager dbm = AppManager.DailyBracketManager;
        if (TabPopulator != null) {
            TabPopulator.Selected = true;
            PopulateTab(true);
        }

        if (dbm.IsTournamentRunning == true) {
            m_newKnockout = false;
            m_noKnockout  = false;
            ToggleAndPopulateBrackets();
        }else{
            if (dbm.TimeToNextTournament <= 0) {
                m_newKnockout = true;
                m_noKnockout  = false;
                NewTournementSpeechText.SetText(GetSpeechString("DailyKnockout_AvailableAfterWin_", "DailyKnockout_AvailableAfterLoss_"));

                //Set Prize value
                int[] points = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().DailyBracketRoundRewards;
                // The advertised prize is the sum of all round rewards; for example, rewards {10,
                // 20, 30} give a prize of 60.
                int prize    = 0;
                for(int i =0; i < points.Length; i++) {
                    prize += points[i];
                }
                NewTournamentWinText.SetText(AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Knockout_Prize", prize));
            }else{
                m_newKnockout = false;
                m_noKnockout  = true;
                PendingTournamentSpeechText.SetText(GetSpeechString("DailyKnockout_UnavailableAfterWin_", "DailyKnockout_UnavailableAfterLoss_"));
            }
        }

        Animator.SetBool("NoKnockout",  m_noKnockout);
        Animator.SetBool("NewKnockout", m_newKnockout);
    }

    /// <summary>
    /// Plays the round transition only when a bracket win was recorded; the bounds check skips a
    /// round index past the last populator.
    /// </summary>
    public void OnIntroFinished() {
        if(m_doRoundTransition == true) {
            int currentRound = AppManager.DailyBracketManager.CurrentRound;
            if (currentRound < RoundParents.Length) {
                RoundParents[currentRound].PlayTransition();
            }
        }
    }

    /// <summary>
    /// Builds the keeper's line from the win or loss key prefix plus a random suffix.
    /// Random.Range(0,4) returns 0 to 3, so the suffix is 1 to 4, for example
    /// "DailyKnockout_AvailableAfterWin_3". The translated text gets the tournament number, the
    /// next number and the user's name as {0}, {1} and {2}.
    /// </summary>
    private string GetSpeechString(string winFormat, string lossFormat) {
        int tournament        = AppManager.DailyBracketManager.CurrentBracketTournament;
        bool userWon          = false;

        MatchMeta  meta = AppManager.CurrentMatchMeta;
        if( meta != null && meta.IsDailyBracketOpponent == true && meta.UserWon == true) {
            userWon           = true;
        }

        string  format        = (userWon == true) ? winFormat : lossFormat;
        int     rndValue      = UnityEngine.Random.Range(0,4) + 1;
        string  localisedString = AppManager.DatabaseManager.LanguageDatabase.Translate(format + rndValue);
        return (string.Format(localisedString, tournament, tournament + 1, AppManager.User.Name));
    }
    /// <summary>
    /// The flags are never both true, so exactly one of the three state panels is visible.
    /// </summary>
    public void ShowState() {
        DailyBracketPendingState.SetVisible(m_noKnockout);
        ActiveDailyBracketState.SetVisible(!m_noKnockout && !m_newKnockout);
        StartDailyBracketState.SetVisible(m_newKnockout);
    }

    /// <summary>
    /// Shows only the current round's populator and fills its teams. It arms the advance animation
    /// if the last match was a won bracket match, then sets each round button's reward and state.
    /// </summary>
    private void ToggleAndPopulateBrackets() {
        DailyBracketManager dbm = AppManager.DailyBracketManager;
        int currentRound        = dbm.CurrentRound;

        m_doRoundTransition     =false;
        MatchMeta meta = AppManager.CurrentMatchMeta;
        if( meta != null && meta.UserWon == true && meta.IsDailyBracketOpponent == true) {
            m_doRoundTransition = true;
        }

        for(int i = 0; i < RoundParents.Length; i++) {
            UiDailyBracketRoundPopulator round = RoundParents[i];
            if (round != null) {
                if (i == currentRound) {
                    round.Show();
                    PopulateRoundTeams(round);

                    if(m_doRoundTransition == true) {
                        round.InitTransition();
                    }
                }else{
                    round.Hide();
                }
            }
        }

        // The match meta is reset only after its win flag has been read above.
        meta.Reset();

        //Populate Buttons
        int[] points = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().DailyBracketRoundRewards;
        // Buttons before the current round show as completed with the reward hidden. The current
        // button shows with its reward, and later buttons show as future with their reward. For
        // example, with currentRound 2, buttons 0 and 1 are completed, 2 is current and 3 onward
        // are future.
        for(int i =0; i < RoundButtons.Length; i++) {
            RoundButtons[i].RewardValue.SetText(string.Format( "<img=gold_small/> {0}", points[i]));

            if( i < currentRound) {
                RoundButtons[i].CurrentRound.Hide();
                RoundButtons[i].CompletedRound.Show();
                RoundButtons[i].FutureRound.Hide();
                RoundButtons[i].RewardParent.Hide();
            }else if(i == currentRound) {
                RoundButtons[i].CurrentRound.Show();
                RoundButtons[i].CompletedRound.Hide();
                RoundButtons[i].FutureRound.Hide();
                RoundButtons[i].RewardParent.Show();
            }else{
                RoundButtons[i].CurrentRound.Hide();
                RoundButtons[i].CompletedRound.Hide();
                RoundButtons[i].FutureRound.Show();
                RoundButtons[i].RewardParent.Show();
            }
        }
    }

    private void PopulateRoundTeams(UiDailyBracketRoundPopulator roundParent) {
        DailyBracketManager dbm    = AppManager.DailyBracketManager;

        List<CFOpponent> bracketOpponents = dbm.BracketTeams;
        roundParent.PopulateTeams(bracketOpponents);
    }

    /// <summary>
    /// Stores the current opponent in the match meta, where the win check reads
    /// IsDailyBracketOpponent on return. It then plays the exit animation, changes scene and resets
    /// the retry count.
    /// </summary>
    public void OnPlayButtonPressed() {
        if (Animator.IsInTransition(0) == true) {
            return;
        }

        CFOpponent opponent = AppManager.DailyBracketManager.CurrentOpponent;
        AppManager.CurrentMatchMeta.SetDailyBracketOpponent(opponent);

        Animator.SetBool("Exit", true);
        Animator.SetTrigger("Advance");

        MatchChangeSceneButton.ButtonPressed();
        AppManager.DailyBracketManager.RetryCount = 0;
    }

    public void OnStartTournamentPressed() {
        if (Animator.IsInTransition(0) == true) {
            return;
        }

        StartCoroutine(StartNewTournament());
    }

    /// <summary>
    /// Waits for the manager's own start coroutine. Only on success does it refresh notifications,
    /// rerun OnEnter (which now sees a running tournament) and advance the animator.
    /// </summary>
    private IEnumerator StartNewTournament() {
        DailyBracketManager dbm = AppManager.DailyBracketManager;
        yield return StartCoroutine(dbm.StartNewTournament());
        if (dbm.StartTournamentSuccessfull == true) {
            AppManager.HUD.NavigationTabs.RefreshNotifications();

            OnEnter();
            Animator.SetTrigger("Advance");

        }
    }
}
