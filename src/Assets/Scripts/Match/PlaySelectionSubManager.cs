using System;
using System.Collections.Generic;
using CF.Database;
using Highlights;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using MelriLor.Core;
using Core = MelriLor.Core;
using CF.UserData;
using Valteren;

public class PlaySelectionSubManager : VisuallyToggleableCanvasObject
{

    // Constants
    //////////////

    private const float PieSpinPitchStart = 1.3f;
    private const float PieSpinPitchEnd = 0.7f;

    
    // Info structs etc
    //////////////

    public struct PlayResolution
    {
        public AthleteStyle PlayStyle;
        public DefensivePlayStyle DefensiveStyle;
        public int PossessionTeam;
        public PlayResult TheResult;
        public float Yardage;
        public float TimeTaken;
        public float RealTimeTaken;
        public HighlightSequenceDefinition HighlightSequence;
        public int NumPointsScored;
        public bool HasBeenPushedToRecords;
        public float FinalSuccessProp;
        public float FinalCriticalProp;
        public bool IsConversionPlay;
    }

    public struct AiScoreInfo
    {
        public float RandomiserBestScore;
        public float RandomiserTotalScore;
        public int RandomiserNumNonZero;
        public float CumulativeAboveThreshold;
    }


    // Serialised and inspector-controlled fields
    //////////////

    public bool UsePlayButtons = false;

    public MatchPlaybook ThePlayBook = null;

    public MatchPlayCard CurrentPlayCard = null;
    public MatchPlayCard AiPlayCard = null;
    private MatchPlayCard m_ActiveTeamsPlayCard = null;

    public ExecutePlayButton ExecuteButton = null;

    public Button OpenPlaybookButton = null;

    public MatchDefensivePlaybook DefensivePlaybook = null;
    public MatchDefensivePlayCard UserDefensivePlayCardForAnim = null;
    public MatchDefensivePlayCard AiDefensivePlayCard = null;

    private DefensivePlayStyle m_aiDefensiveStyle;
	private bool m_defensiveKickingStyleSafe = false;
    private MatchDefensivePlayCard m_defensiveTeamPlayCard = null;

    public MatchFormationPopulator m_teamFormationPopulator = null;
    public MatchFormationPopulator m_opponentFormationPopulator = null;

    public string[] DefensivePlayFormations;
    public string DefensiveFormationPunt;
    public string DefensiveFormationFieldgoal;
    public string DefensiveFormationKneel;

    private MatchPlayInstance m_currentMatchPlayInstance = null;

    public CodeAnimationClassic CardMovementAnimationObject;
    public AnimationCurve SpinnerAnimationCurve = new AnimationCurve();
    public GameObject AiPlayReadyObject;
    public LocaliseText AiPlayReadyText;


    // Non-serialised data
    //////////////

    private int AiPlayCardIndex;
    private bool m_aiUsingKickingPlay = false;

    private PlayResult m_nufOverridePlayResult = PlayResult.MAX;
    private bool m_nufDoOverridePlayYardage = false;
    private float m_nufOverridePlayYardage;
    private float m_nufOverrideTimeTaken = -1f;
    private float m_nufHighlightProbabilityOverride = -1f;

    private List<float> UserDicePool=null;
    private List<float> AiDicePool=null;

    // user has clicked "play playbook button", but play cards not quite here yet
    private bool m_waitForPlaybookToOpen = false;      




    // State-machine vars and functions
    //////////////
    // these state machine briefly as follows:
    // PlaySelection(sm):
    // Outer routines
    //  Initial entry point. pops all the base play DATA into the battingOrder and plays arrays ready to go
    //  the logic routines just spin around waiting for user input, which invokes 
    //      SetState(SpinningArrow) {}
    //  go tp swiping off from here
    //

    // the wheel
    // entry point from above. Kick off the pie chart spinner and record the result in MostRecentPlayResolution.Result
    //  the logic routines fold the card down in UpdateLogic
    //  SetState(SelectionComplete) {}
    // set off the various coroutines for the enqueued animations, and then
    //  go to swiping off from here


    // PKPK3-2971912: I've left the "AI only" state machine in tact with play selection but have introduced an alternative "turn based with big modal" state machine
    // This is active when and only when the player is on offense (as uncovered by PKPK3-2971912_Background_patch.diff) and is governed by the SelectionSubtate enum
    // The main outer state machine will stay in state SelectPlay until the user has selected a play, then jump to the modal sub-state machine as appropriate,
    // then once that is complete the outer state machine will jump to the Wheel, once complete will jump to the "going off screen" etc. - i.e., the other states for the SelectPlay outer state are implemented by the substates
    
    // The outer state
    public enum SelectionState
    {
        Initial,            // first state
        PopulatePlaybook,
        SelectPlay,         // cards up, choose play, prob applied/ calc'ed
        SpinningArrow,      // wheel>
        ShowingHighlight,   // Care and take needed if in this state that the user's control needs will not fall foul of the enforced modality, see sub-enum comments below
        SelectionComplete,  // card coming apart, spin anim, faded
        GoingOffscreen,     // below view
        Offscreen,          // really really below view
        NONSTATE_forNuf,
                            // extra states added after PKPK3-2615170
        PlaybookDeployed,
        PepTalksDeployed,
        END
    }

    // The sub-enum for the SelectPlay outer state, which governs the state machine for the user on offense (if in state SelectPlay)
    public enum PlaySelectionSubState
    {
        Initial,
        UserOffense_RevealInitialChoices,
        UserOffense_ShowBasePlay,
        UserOffense_ApplyClashAndSkillEffects,
        UserOffense_ConfirmOrChange,
        UserOffense_ApplyNewSkillEffect,
        UserOffense_ShowPlaybook,
        UserDefense_RevealInitialChoices,
        UserDefense_ChooseCard,
        UserDefense_ApplyNewSkillEffect,
        // all states below here are beyond "SelectPlay" in the outer state machine and work very similarly (if not identically) to the AI only versions
        // Note: in this mode, the logic to do with activity and which direction we're going does need to be different from when it's AI only. Repeatedly advancing state sufficient to ensure 
        // that the non-active player remains in state SelectPlay. Arguably we could therefore just plough on with this mode, not bothering to use the outer state machine nor update the sub state when
        // transitioning to SpinningArrow etc, but ah, we don't know where this is going yet.
        AnimateGoButton,
        RevealAiChoice,
        UserDefense_ApplyClashAndSkillEffects,
        BothCardsToMiddle,
        ApplyDefenseToPlayCard,
        OkayToSpinArrow,
        // This state is not in any way used by PlaySelectionSubManager, but it what is seen by NUF script flow control code so that niche flags (e.g., CanContinueToMatch) can be better set
        // NOne the less, I'm keeping it here so that it's exposed in the UI Inspector panel for PlaySelectionSubManager, which can be very useful for debugging.
        NONSTATE_forNuf,
        END
    }

    public SelectionState CurrentState { get { return m_currentState; } }
    public PlaySelectionSubState CurrentSubState { get { return m_currentSubState; } }
    public bool IsConversionPlay { get { return m_isConversionPlay; } }

    // Members to CurrentState, CurrentSubState and IsConversionPlay added after taking PKPK3-2615170
    private SelectionState m_currentState = SelectionState.Initial;
    private PlaySelectionSubState m_currentSubState = PlaySelectionSubState.Initial;

    private int m_currentActiveTeam = 0;
    private int m_selectedPlayIndex = -1;
    private int m_numRegularPlays;
    private int m_numSpecialPlays;
    private bool m_isConversionPlay = false;
    private bool m_isSpecialTeamsPlay = false;
    private bool m_riskyKickDefenseWasSuccessful = false;
    private bool m_userOnOffense = false;
    public PlayResolution MostRecentPlayResolution;

    private MatchPlayInstance[] RegularPlays;
    private MatchPlayInstance[] SpecialPlays;

    private float m_spinnerPeriod;
    private float m_spinnerTimer;
    private float m_spinnerAngularTravel;

    private float m_delayBeforeGoingOffscreen;

    private float m_subStateDelay = 0f;

    private float m_kickHorizontalShiftAtApogee = 0f;

	private bool m_playControlsVisible = false;
    private bool m_currentPlayResultsInPoints = false;

    private bool m_firstFrameSetupComplete = false;

    // coefficients to apply proportional dice roll advantages (PKPK3-3058602 etc)
    private float m_userRollAdvantageFactor = 0.01f;
    private float m_opponentRollAdvantageFactor = 0.01f;
    private float m_fieldGoalMaxRange; // will get overwritten from Match Params
    private AiScoreInfo[] AiScores;

    // Singleton instance
    private static PlaySelectionSubManager ms_instance = null;

    public MatchPlayCard ActiveTeamsPlayCard { get { return m_ActiveTeamsPlayCard; } }
    public MatchPlayInstance CurrentMatchPlayInstance { get { return m_currentMatchPlayInstance; } }
    public bool IsSelectionComplete { get { return (m_currentState == SelectionState.SelectionComplete) && (m_delayBeforeGoingOffscreen <= 0f) && (MatchModifierParticleManager.Instance.NumActiveParticles <= 0); } }
    public static PlaySelectionSubManager Instance { get { return ms_instance; } }
    public float KickHorizontalShiftAtApogee { get { return m_kickHorizontalShiftAtApogee; } }

    public bool CurrentPlayResultsInPoints { get { return m_currentPlayResultsInPoints; } }

    protected override void Init()
    {
        ms_instance = this;
        UserDicePool=new List<float>();
        AiDicePool = new List<float>();
        AiScores = new AiScoreInfo[2];
		m_userRollAdvantageFactor = AppManager.DatabaseManager.MatchParams.PctDiceRollAdvantagePerPointDiff * 0.01f;
		m_opponentRollAdvantageFactor = AppManager.DatabaseManager.MatchParams.PctOpponentAdvantagePerPointDiff * 0.01f;
        m_fieldGoalMaxRange = AppManager.DatabaseManager.MatchParams.FieldGoalYardageForAutomaticFail;

        base.Init();
    }

    private void Update()
    {
        if ((m_currentState == SelectionState.SelectionComplete) && (m_delayBeforeGoingOffscreen > 0f) && IsAllAnimationComplete())
        {
            m_delayBeforeGoingOffscreen -= Time.deltaTime;
        }
    }

    public void FirstFrameSetup()
    {
        if (m_firstFrameSetupComplete)
            return;
        m_firstFrameSetupComplete = true;

        CurrentPlayCard.SetVisible(false);
        ExecuteButton.gameObject.SetActive(false);
        OpenPlaybookButton.gameObject.SetActive(false);
        UserDefensivePlayCardForAnim.SetCardVisible(false);

        SetVisible(false);
    }

    public void ResetMostRecentPlayResolution()
    {
        MostRecentPlayResolution.PlayStyle = AthleteStyle.END;
        MostRecentPlayResolution.DefensiveStyle = DefensivePlayStyle.END;
        MostRecentPlayResolution.TheResult = PlayResult.MAX;
        MostRecentPlayResolution.HighlightSequence = null;
        MostRecentPlayResolution.HasBeenPushedToRecords = true;
        MostRecentPlayResolution.NumPointsScored = 0;
        MostRecentPlayResolution.Yardage = 0f;
        MostRecentPlayResolution.FinalSuccessProp = 0.5f;
        MostRecentPlayResolution.FinalCriticalProp = 0f;
    }

    public string GetDebugStateString()
    {
        if (CurrentState != SelectionState.SelectPlay)
            return CurrentState.ToString() + "\n";
        else
            return "SelectPlay:\n " + CurrentSubState.ToString();
    }

    public void SetNufHighlightOverride(bool forceOn, bool forceOff)
    {
        m_nufHighlightProbabilityOverride = forceOn ? 1f : (forceOff ? 0f : -1f);
    }

    public void SetNufOverrides(PlayResult nufOverridePlayResult, bool nufDoOverridePlayYardage, float nufOverridePlayYardage,
            float nufOverrideTimeTaken, DefensivePlayStyle nufOverrideDefensivePlay)
    {
        m_nufOverridePlayResult = nufOverridePlayResult;
        m_nufDoOverridePlayYardage = nufDoOverridePlayYardage;
        m_nufOverridePlayYardage = nufOverridePlayYardage;
        m_nufOverrideTimeTaken = nufOverrideTimeTaken;
        m_aiDefensiveStyle = nufOverrideDefensivePlay;

        Core.Log.Debug(string.Format("SetNufOverrides {0} {1} {2} {3} {4}", nufOverridePlayResult, nufDoOverridePlayYardage, nufOverridePlayYardage,
            nufOverrideTimeTaken, nufOverrideDefensivePlay));
    }

    public bool IsUserAllowedToOpenAthleteDetailsPopup()
    {
        if (CurrentState == SelectionState.SelectPlay)
        {
            if (CurrentSubState == PlaySelectionSubState.UserDefense_ChooseCard || CurrentSubState == PlaySelectionSubState.UserOffense_ConfirmOrChange)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAllAnimationComplete()
    {
        if (CodeAnimationStandardCurves.AnyAnimationsActive())
        {
            return false;
        }
        return true;
    }

    public bool IsAtRest()
    {
        if (IsAllAnimationComplete() == false)
        {
            return false;
        }
        return true;
    }

    public bool CanClickPlayCards()
    {
        if (CodeAnimationStandardCurves.AnyAnimationsActive())
        {
            Core.Log.Debug("CanClickPlayCards false - AnyAnimationsActive is true:" + CodeAnimationStandardCurves.NumActiveAnimations);
            return false;
        }
 
        if (m_currentState == SelectionState.SelectPlay)
        {
            switch (m_currentSubState)
            {
// PKPK3-2615170 (take into account user on offense)
                case PlaySelectionSubState.UserOffense_ShowBasePlay:
                case PlaySelectionSubState.UserOffense_ApplyClashAndSkillEffects:
                case PlaySelectionSubState.UserOffense_ConfirmOrChange:
                case PlaySelectionSubState.UserOffense_ApplyNewSkillEffect:
                case PlaySelectionSubState.UserDefense_ChooseCard:
                case PlaySelectionSubState.UserDefense_ApplyNewSkillEffect:
                    return true;
                default:
                    break;
            }
        }
        else if (m_currentState == SelectionState.PlaybookDeployed)
        {
            return true;
        }
// PKPK3-2615170
        Core.Log.Debug("CanClickPlayCards returns false - m_currentState = " + m_currentState + ", m_currentSubState = " + m_currentSubState);
        return false;
    }

    public bool IsOffscreen()
    {
        if (m_currentState == SelectionState.Offscreen)
            return true;

        if (m_currentState != SelectionState.GoingOffscreen)
            return false;

        if (IsAllAnimationComplete() == false)
            return false;

        if (m_delayBeforeGoingOffscreen > 0f)
        {
            Core.Log.Debug("IsOffscreen " + m_delayBeforeGoingOffscreen + " " + m_currentState);
            return false;
        }

        SetState(SelectionState.Offscreen);

        return false;
    }

    public void SetSelectionMode(bool userOnOffense)
    {
        m_userOnOffense=userOnOffense;
        m_ActiveTeamsPlayCard=userOnOffense?CurrentPlayCard:AiPlayCard;

        CurrentPlayCard.SetVisible(false);
        AiPlayCard.SetVisible(false);
        HideExecuteAndSideButtons();
        AiDefensivePlayCard.gameObject.SetActive(false);

        if (userOnOffense)
        {
            DefensivePlaybook.SetState(MatchDefensivePlaybook.DefPlaybookState.OffScreen);
        }
    }

    public void Reset(int DirectionIndex, bool ConversionPlay)
    {
        m_currentActiveTeam = (DirectionIndex > 0) ? 0 : 1;

        m_isConversionPlay = ConversionPlay;

        m_ActiveTeamsPlayCard.SetSpinnerAngle(-1f);

        MatchDebugMenu.PushDebug("> Reset " + DirectionIndex.ToString() + ", m_currentState = " + m_currentState);

        if (m_currentState != SelectionState.Initial )
        {
            InitPlayArrays(true);
            SetState(SelectionState.PopulatePlaybook);
        }

        RefreshTeamCards();
    }

    public void UpdateLogic()
    {
        switch (m_currentState)
        {
            case SelectionState.Initial:
                Initialise();
                InitPlayArrays(true);
                SetState(SelectionState.PopulatePlaybook);
                break;

            case SelectionState.PopulatePlaybook:
                break;

            case SelectionState.SelectPlay:
                // The outer SM will loop in this state until substate is OKToSpinArrow (once the player has made their selection)
                UpdateSubState();
                if (m_currentSubState == PlaySelectionSubState.OkayToSpinArrow)
                {
                    ExecutePlayPrivate();
                }
                break;

            case SelectionState.SpinningArrow:

                // Spinning for PKPK3-3421102
                m_spinnerTimer += MatchFlowManager.AnimDeltaTime;

                bool FinishedSpinning = false;
                float SpinnerAnimationResult = 1f;

                if (m_spinnerTimer > m_spinnerPeriod) // including at very start if zero period
                {
                    m_spinnerTimer = m_spinnerPeriod;
                    FinishedSpinning = true;
                }
                else
                {
                    SpinnerAnimationResult = SpinnerAnimationCurve.Evaluate(m_spinnerTimer / m_spinnerPeriod);
                    MatchSoundManager.Instance.SetPieSpinPitch(Mathf.Lerp(PieSpinPitchStart, PieSpinPitchEnd, SpinnerAnimationResult));
                }

                float theAngle = SpinnerAnimationResult * m_spinnerAngularTravel;
                m_ActiveTeamsPlayCard.SetSpinnerAngle(theAngle);

                if (FinishedSpinning)
                {
                    m_delayBeforeGoingOffscreen = MatchFlowManager.Instance.AutoPlayRestOfMatch ? 0.3f : 0.3f;
                    SetState(SelectionState.SelectionComplete);

                    MatchSoundManager.Instance.PieSpinResult(MostRecentPlayResolution.TheResult);

                    // Glow the segment the arrow landed on
                    m_ActiveTeamsPlayCard.PieChart.ShowGlowOnSegment(3 - (int)MostRecentPlayResolution.TheResult);
                }
                break;

            case SelectionState.ShowingHighlight:

                // PKPK3-2844856 / PKPK3-841124
                if (m_ActiveTeamsPlayCard.gameObject.activeInHierarchy)
                {
                    // If there is a modifier animation in flight, wait (i.e. remain here) while its complete
                    bool KeepWaiting =  (MatchModifierParticleManager.Instance.NumActiveParticles > 0)
                                        ||
                                        (m_ActiveTeamsPlayCard.PieChart.IsGlowAnimating());

                    if (KeepWaiting == false)   // Highlight animation "phase 1" - the modifier animation etc
                    {
                        HideCardsForHighlight();
                    }
                }
                else if (HighlightManager.Instance.IsPlaying == false) // Highlight animation "phase 2" - everything has happened. PKPK3-841124 
                {
                    m_delayBeforeGoingOffscreen = 0f; // PKPK3-2643392
                    SetState(SelectionState.SelectionComplete);
                }
                break;

            case SelectionState.SelectionComplete:
                break;

            case SelectionState.GoingOffscreen:
                break;

            case SelectionState.Offscreen:
                break;

            case SelectionState.PlaybookDeployed:
                if (m_waitForPlaybookToOpen && IsAllAnimationComplete())
                {
                    m_waitForPlaybookToOpen = false;
                    PlaybookFinishedDeploying();
                }
                break;

            default:
                break;
        }
    }

    // the actual field movement (catch) follows a glow and the arrow animation
    public void TriggerAudioForFieldMovement() 
    {
        if (m_isSpecialTeamsPlay)
        {
            if (CFUtilities.IsKickingPlay(MostRecentPlayResolution.PlayStyle))
            {
                MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.Kick);
                if (MostRecentPlayResolution.PlayStyle == AthleteStyle.Punt)
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }
        // else check for success or failure and play good / bad crowd audio appropriately
        
        // ** But careful - if the offense we see on the screen is actually the AI's, we must also reverse for the SOUND.
        if (WasMostRecentResolutionAnyKindOfSuccess() == m_userOnOffense)
        {
            MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.CrowdPositive, false, 1f, -1f);
        }
        else
        {
            MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.CrowdNegative, false, 1f, -1f);
        }
    }

    private void SetStateSilent(SelectionState newState)
    {
        m_currentState = newState;
    }

    public void SetState(SelectionState newState)
    {
        MatchDebugMenu.PushDebug(" > PSSM.SetState " + m_currentState + " to " + newState);
        m_currentState = newState;

        switch (m_currentState)
        {
            case SelectionState.Initial:
                break;

            case SelectionState.PopulatePlaybook:
                PopulatePlaybookData();
                SetState(SelectionState.SelectPlay);
                break;

            case SelectionState.SelectPlay:
                HideAllClashGlows();
                SetSubState((m_currentActiveTeam == 0) ? PlaySelectionSubState.UserOffense_RevealInitialChoices : PlaySelectionSubState.UserDefense_RevealInitialChoices);
                break;

            case SelectionState.SpinningArrow:
                MatchSoundManager.Instance.StartPieSpin(PieSpinPitchStart);
// PKPK3-2615170 (take into account user on offense)
                m_defensiveTeamPlayCard = m_userOnOffense ? AiDefensivePlayCard : UserDefensivePlayCardForAnim;
                break;

            case SelectionState.ShowingHighlight:
// PKPK3-2615170 (take into account user on offense)
                m_defensiveTeamPlayCard = m_userOnOffense ? AiDefensivePlayCard : UserDefensivePlayCardForAnim;
                break;

            case SelectionState.SelectionComplete:
// PKPK3-2615170 (take into account user on offense)
                m_defensiveTeamPlayCard = m_userOnOffense ? AiDefensivePlayCard : UserDefensivePlayCardForAnim;
                break;

            case SelectionState.GoingOffscreen:
                SendCardsOffscreenNow();
                if (m_teamFormationPopulator != null)
                {
                    m_teamFormationPopulator.HideFormation();
                }
                if (m_opponentFormationPopulator != null)
                {
                    m_opponentFormationPopulator.HideFormation();
                }
                break;

            case SelectionState.Offscreen:
                break;

            case SelectionState.PlaybookDeployed:
                break;

            default:
                break;
        }

        NufManagerMatch.Instance.CheckNufTrigger();
    }

    private void SendCardsOffscreenNow()
    {
        m_ActiveTeamsPlayCard.SetVisible(false);
        m_defensiveTeamPlayCard.SetCardVisible(false);
        MatchUiElements.Instance.SetAthleteArrangement(MatchUiElements.AthleteArrangementStates.CardsAtRest);
    }

    public void HideCardsForHighlight()
    {
        m_ActiveTeamsPlayCard.SetVisible(false);
        m_defensiveTeamPlayCard.SetCardVisible(false);
    }
    
    private void SetSubState(PlaySelectionSubState theState)
    {
        MatchDebugMenu.PushDebug("SetSubState from " + m_currentSubState + " to " + theState);
        m_currentSubState = theState;

// PKPK3-2615170 
        CurrentPlayCard.SetPopoutAllowedToBeDeployed(theState == PlaySelectionSubState.UserOffense_ConfirmOrChange);
        

        switch (m_currentSubState)
        {
            
            case PlaySelectionSubState.Initial:
            break;

            case PlaySelectionSubState.UserOffense_RevealInitialChoices:
            {
                SetPlayControlButtonsVisible(true);
                AiDefensivePlayCard.SetCardVisible(false);
                CodeAnimationStandardCurves.ClassicAnimation(AiPlayReadyObject, "OpponentReady_In");

                // PKPK3-2593654
                CodeAnimationStandardCurves.AnimateMoveableBasic(CurrentPlayCard.gameObject, "InvisibleOrigin", "*", 0.5f);
                break; 
            }

            case PlaySelectionSubState.UserOffense_ShowBasePlay:
            {
                MatchFlowManager.Instance.TheField.YardageText.Hide();
                m_currentMatchPlayInstance.LetAthletesKnowAboutClashes();
                MatchUiElements.Instance.SetAthleteArrangement(MatchUiElements.AthleteArrangementStates.CardsAtRest);
                break;
            }

            case PlaySelectionSubState.UserOffense_ApplyClashAndSkillEffects:
            {
// PKPK3-2640082
                MatchModifierParticleManager.Instance.RegisterPlayCardForLerpWhenComplete(m_ActiveTeamsPlayCard, 0.5f);

                MatchUiElements.Instance.AssignAiAthleteCardsRestPositionsToMatchClashes();
                MatchUiElements.Instance.SetAthleteArrangement(MatchUiElements.AthleteArrangementStates.ShowClashes);
                break;
            }

            case PlaySelectionSubState.UserOffense_ConfirmOrChange:
            {
                ExecuteButton.SetAvailable(true, true);
                CheckNufSkillCallout();
                break;
            }

            case PlaySelectionSubState.UserOffense_ApplyNewSkillEffect:
            {
                MatchCallout.PlayCallout("Match_Callout_SkillActivated", true, MatchCallout.AutoColor.AlwaysUser);
                break;
            }

            case PlaySelectionSubState.UserOffense_ShowPlaybook:
            break;

            case PlaySelectionSubState.UserDefense_RevealInitialChoices:
            {
                DefensivePlaybook.SetKickingDefense(m_aiUsingKickingPlay);
                DefensivePlaybook.SetState(MatchDefensivePlaybook.DefPlaybookState.Selectable);
                MatchUiElements.Instance.AssignAiAthleteCardsRestPositionsToMatchClashes();
                MatchUiElements.Instance.SetAthleteArrangement(MatchUiElements.AthleteArrangementStates.CardsAtRest);
                AiPlayCard.SetVisible(false);
                MatchUiElements.Instance.SetSpecialTeamsActive(false);
                CodeAnimationStandardCurves.ClassicAnimation(AiPlayReadyObject, "OpponentReady_In");
                break;
            }

            case PlaySelectionSubState.UserDefense_ChooseCard:
            {
                MatchFlowManager.Instance.TheField.YardageText.Hide();
                if (m_aiUsingKickingPlay)
                {
                    RevealAiOffensivePlay();
                }
                CheckNufSkillCallout();
                break;
            }

            case PlaySelectionSubState.UserDefense_ApplyNewSkillEffect:
            {
                MatchCallout.PlayCallout("Match_Callout_SkillActivated", true, MatchCallout.AutoColor.AlwaysUser);
                break;
            }

            case PlaySelectionSubState.AnimateGoButton:
            {
                MatchUiElements.Instance.UndeployAllianceBoostIcons();
                MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.GoButtonPressed);
                CodeAnimationStandardCurves.ClassicAnimation(CardMovementAnimationObject.gameObject, "ExecuteBtn_Pressed");
                break;
            }

            case PlaySelectionSubState.RevealAiChoice:
            {
                MatchUiElements.Instance.UndeployAllianceBoostIcons();
                if (m_userOnOffense)
                {
                    AiDefensivePlayCard.SetCardVisible(true);

                    if (m_isSpecialTeamsPlay)
                    {
                        if (m_ActiveTeamsPlayCard.MyMatchPlayInstance.MyPlayInstance.Definition.Category == AthleteStyle.Kneel)
                        {
                            m_aiDefensiveStyle = DefensivePlayStyle.Balance;
                        }
                        else
                        {
                            m_aiDefensiveStyle = m_defensiveKickingStyleSafe ? DefensivePlayStyle.KickReturnBalanced : DefensivePlayStyle.RiskyKickDefense;
                        }
                    }
                    AiDefensivePlayCard.SetDefensivePlayStyle(m_aiDefensiveStyle);
                    if (m_opponentFormationPopulator != null)
                    {
                        string defensiveFormation = GetDefensiveFormation(m_ActiveTeamsPlayCard.MyMatchPlayInstance.MyPlayInstance.Definition.Category, m_aiDefensiveStyle);
                        m_opponentFormationPopulator.SetOffenseDefenseMode(-1);
                        m_opponentFormationPopulator.SetFormation(defensiveFormation, true);
                    }
                    CodeAnimationStandardCurves.ClassicAnimation(CardMovementAnimationObject.gameObject, "Opponent_Reveal");
                }
                else if (m_aiUsingKickingPlay == false)
                {
                    RevealAiOffensivePlay();
                }
                break;
            }

            case PlaySelectionSubState.UserDefense_ApplyClashAndSkillEffects:
            {
                if (MatchFlowManager.Instance.AutoPlayRestOfMatch)
                {
                    MatchModifierParticleManager.Instance.RegisterPlayCardForLerpWhenComplete(m_ActiveTeamsPlayCard, 0.05f);
                }
                else
                {
// PKPK3-2640082
                    MatchModifierParticleManager.Instance.RegisterPlayCardForLerpWhenComplete(m_ActiveTeamsPlayCard, 0.5f);
                }
                MatchUiElements.Instance.AssignAiAthleteCardsRestPositionsToMatchClashes();
                MatchUiElements.Instance.SetAthleteArrangement(MatchUiElements.AthleteArrangementStates.ShowClashes);
                break;
            }

            case PlaySelectionSubState.BothCardsToMiddle:
            {
                m_riskyKickDefenseWasSuccessful = (Random.value < 0.5f);
                int defenseValue = GetDefensivePlaySuccessValue();
                MatchDebugMenu.PushDebug("BothCardsToMiddle - defensivePlaySuccess = " + defenseValue);

// PKPK3-2615170 (Take into account user on offense)
                if (m_userOnOffense)
                {
                    AiDefensivePlayCard.SetGlowVisible(defenseValue > 0);
                    CurrentPlayCard.SetGlowVisible(defenseValue < 0);
                }
                else
                {
                    UserDefensivePlayCardForAnim.SetGlowVisible(defenseValue > 0);
                    AiPlayCard.SetGlowVisible(defenseValue < 0);
                }

                CodeAnimationStandardCurves.ClassicAnimation(CardMovementAnimationObject.gameObject, "Clash");
                break;
            }

            case PlaySelectionSubState.ApplyDefenseToPlayCard:
            {
                if (ApplyDefensivePlay()) // Failure to apply at this stage may result in no DP applied at all
                {
                    // Applied; UpdateSubState moves on to spinning the arrow
                }
                else
                {
                    // There is no DP to be applied, therefore we can skip to next state
                    SetSubState(PlaySelectionSubState.OkayToSpinArrow);
                }
                break;
            }

            case PlaySelectionSubState.OkayToSpinArrow:
            break;

            case PlaySelectionSubState.END:
            break;

            default:
                break;
        }

        NufManagerMatch.Instance.CheckNufTrigger();
    }

    public void SetSubStateDelay(float theDelay)
    {
        m_subStateDelay = theDelay;
    }

    private void UpdateSubState()
    {
        // PKPK3-2772098 addendum
        if (MatchCallout.IsAnimating())
        {
            return;
        }

        // Might not be necessary, but TRYING TO AVOID TROUBLE WITH SKILLS HITTING GLOWS HERE
        if (IsAllAnimationComplete() == false)
            {
            return;
        }
        // PKPK3-2641348 -- need to have the interstitial checked on this visible card, now used for ALL clashes
        if ((m_ActiveTeamsPlayCard != null) && (m_ActiveTeamsPlayCard.IsPieChartAnimating()))
        {
            return;
        }


        if (MatchFlowManager.Instance.PauseTimeForNuf || MatchFlowManager.Instance.PauseTimeForPopups)
        {
            return;
        }

        if (m_subStateDelay > 0f)
        {
            m_subStateDelay -= MatchFlowManager.AnimDeltaTime;
            return;
        }

        switch (m_currentSubState)
        {
            case PlaySelectionSubState.Initial:
                break;

            case PlaySelectionSubState.UserOffense_RevealInitialChoices:
                SetSubState(PlaySelectionSubState.UserOffense_ShowBasePlay);
                break;

            case PlaySelectionSubState.UserOffense_ShowBasePlay:
                SetSubState(PlaySelectionSubState.UserOffense_ApplyClashAndSkillEffects);
                break;

            case PlaySelectionSubState.UserOffense_ApplyClashAndSkillEffects:
                SetSubState(PlaySelectionSubState.UserOffense_ConfirmOrChange);
                break;

            case PlaySelectionSubState.UserOffense_ConfirmOrChange:
                if (MatchFlowManager.Instance.AutoPlayRestOfMatch == true)
                {
                    ExecutePlay();
                }
                break;

            case PlaySelectionSubState.UserOffense_ApplyNewSkillEffect:
                SetSubState(PlaySelectionSubState.UserOffense_ApplyClashAndSkillEffects);
                break;

            case PlaySelectionSubState.UserOffense_ShowPlaybook:
                break;

            case PlaySelectionSubState.UserDefense_RevealInitialChoices:
                SetSubState(PlaySelectionSubState.UserDefense_ChooseCard);
                break;

            case PlaySelectionSubState.UserDefense_ChooseCard:
                if ((MatchFlowManager.Instance.AutoPlayRestOfMatch) && (DefensivePlaybook.CanClickCards()))
                {
                    if (m_isSpecialTeamsPlay)
                    {
                        m_aiDefensiveStyle = m_defensiveKickingStyleSafe ? DefensivePlayStyle.KickReturnBalanced : DefensivePlayStyle.RiskyKickDefense;
                    }
                    DefensivePlaybook.SelectPlayByDefensiveStyle(m_aiDefensiveStyle);
                }
                break;

            case PlaySelectionSubState.UserDefense_ApplyNewSkillEffect:
                break;

            case PlaySelectionSubState.AnimateGoButton:
                StartRevealAiChoice();
                break;

            case PlaySelectionSubState.RevealAiChoice:// Revealed AI choice anim
                SetSubState((m_currentActiveTeam == 0) ? PlaySelectionSubState.BothCardsToMiddle : PlaySelectionSubState.UserDefense_ApplyClashAndSkillEffects);
                break;

            case PlaySelectionSubState.UserDefense_ApplyClashAndSkillEffects:
                if (MatchModifierParticleManager.Instance.NumActiveParticles > 0)
                {
                    return;
                }
                SetSubState(PlaySelectionSubState.BothCardsToMiddle);
                break;

            case PlaySelectionSubState.BothCardsToMiddle:
                SetSubState(PlaySelectionSubState.ApplyDefenseToPlayCard);
                break;

            case PlaySelectionSubState.ApplyDefenseToPlayCard:
                SetSubState(PlaySelectionSubState.OkayToSpinArrow);
                break;

            case PlaySelectionSubState.OkayToSpinArrow:
                break;

            case PlaySelectionSubState.END:
                break;

            default:
                break;
        }
    }

    private void RevealAiOffensivePlay()
    {
        AiPlayCard.SetVisible(true);
        SetPlay(AiPlayCardIndex);
        m_currentMatchPlayInstance.LetAthletesKnowAboutClashes();
        CodeAnimationStandardCurves.ClassicAnimation(CardMovementAnimationObject.gameObject, "Opponent_Reveal");
    }

    public void GoOffscreen()
    {
        if ((m_currentState == SelectionState.GoingOffscreen) || (m_currentState == SelectionState.Offscreen))
        {
            return;
        }

        SetState(SelectionState.GoingOffscreen);
    }

    public MatchPlayInstance GetCurrentMatchPlayInstance()
    {
        return GetMatchPlayInstance(m_selectedPlayIndex);
    }

    public void OpenPlaybookButtonPressed()
    {
        if (OpenPlaybook() )
        {
            NufManagerMatch.ButtonPressed(OpenPlaybookButton.gameObject);
        }
    }

    public bool ExecutePlay()
    {
        if (MatchUiElements.Instance.AthleteDetailPopup.gameObject.activeSelf)
        {
            // PKPK3-2616522
            return false;
        }

        if (MatchFlowManager.Instance.AutoPlayRestOfMatch || (!m_userOnOffense) )
        {
            StartRevealAiChoice();
        }
        else
        {
            SetSubState(PlaySelectionSubState.AnimateGoButton);
        }
//PKPK3-3255830 teams are starting the play, so notify for overtime
        MatchFlowManager.Instance.LetTeamsKnowPlayBegins();
        return true;
    }

    private string GetDefensiveFormation(AthleteStyle offenseStyle, DefensivePlayStyle defenseStyle)
    {
        if (CFUtilities.IsSpecialTeamsPlay(offenseStyle))
        {
            // The DefensivePlayFormations array does not store special teams formations,
            // so grab them separately.
            if (offenseStyle == AthleteStyle.Kneel)
            {
                return this.DefensiveFormationKneel;
            }
            if (offenseStyle == AthleteStyle.Punt)
            {
                return this.DefensiveFormationPunt;
            }
            return this.DefensiveFormationFieldgoal;
        }

        // Make sure the defensive play style is within range of the array indices.
        if ((int)defenseStyle < this.DefensivePlayFormations.Length)
        {
            return this.DefensivePlayFormations[(int)defenseStyle];
        }

        return string.Empty;
    }

    private void StartRevealAiChoice()
    {
        this.HideExecuteAndSideButtons();

        // If the user is currently defense, reveal the defensive formation.
        // This code was added for PKPK3-3163903 (I think).
        if (this.m_currentSubState == PlaySelectionSubState.UserDefense_ChooseCard)
        {
            DefensivePlayStyle defenseStyle = this.DefensivePlaybook.GetSelectedPlay().GetPlayStyle();
            string defensiveFormation = this.GetDefensiveFormation(this.GetMatchPlayInstance(AiPlayCardIndex).MyPlayInstance.Definition.Category, defenseStyle);
            
            m_teamFormationPopulator.SetOffenseDefenseMode(-1);
            m_teamFormationPopulator.SetFormation(defensiveFormation, true);
        }

        if ((m_currentSubState == PlaySelectionSubState.UserOffense_ConfirmOrChange) ||
            (m_currentSubState == PlaySelectionSubState.UserDefense_ChooseCard) || 
            (m_currentSubState == PlaySelectionSubState.AnimateGoButton))
        {
            SetSubState(PlaySelectionSubState.RevealAiChoice);
        }
    }

    private void FillPool(List<float> thePool, int numEntries)
    {
	    thePool.Clear();

        float numEntriesAsFloat = numEntries;
        float totalAdded = 0f;
        for (int i = 0; i < numEntries; i++)
        {
            float theValue = Random.Range(0.001f, 0.999f);
            thePool.Add(theValue);
            totalAdded += theValue;
        }

        // Update PKPK3-2908570 - sliding average faciliated by config, permits avg. over more than 1 match
        float averageAdded = totalAdded / numEntriesAsFloat;

        // On average do we want high or low dice rolls?
        // Condition to have height of sliding average increased to ensure no bias if ever likely/configured to be sub 50%, which we might do for defense.
        // This is ok - we can still have optimal luck affecting our defense, so not at disadvantage.
        float averageRequired = 0.01f * ((thePool == UserDicePool) ? MatchFlowManager.Instance.UserDiceAverage : MatchFlowManager.Instance.OpponentDiceAverage);

        int numChanged = 0;
        float totalForChanged = 0f;
        for (int i = 0; i < numEntries; i++)
        {
            if ((thePool[i] > averageRequired) == (averageAdded > averageRequired))
            {
                ++numChanged;
                totalForChanged += thePool[i];
            }
        }

        if (numChanged > 0)
        {
            // We ideally want to adjust things by an amount needed to just nudge/"balance" the average to required level for dice rolls affected
            // [This should normally amount to balancing by... 0.1 / numEntriesAsFloat ...]
            float amountToAddPerEntry = (averageRequired * numEntriesAsFloat) - totalAdded;
            amountToAddPerEntry /= numChanged;

            if (Mathf.Abs(amountToAddPerEntry) > 0.001f)
            {
                for (int i = 0; i < numEntries; i++)
                {
                    if ((thePool[i] > averageRequired) == (averageAdded > averageRequired))
                    {
                        thePool[i] = Mathf.Clamp(thePool[i] + amountToAddPerEntry, 0.001f, 0.999f);
                    }
                }
            }
        }
    }

    private float GetDiceRollFromPool(List<float> thePool)
    {
        if (thePool.Count == 0)
        {
            FillPool(thePool, Random.Range(8, 12));
        }

        int theIndex = Random.Range(0, thePool.Count);
        float outValue = thePool[theIndex];
        thePool.RemoveAt(theIndex);

        // PKPK3-3058602 - apply optimal randomness via match params proportional to points difference
        float scoreDiffFactor = MatchFlowManager.Instance.TeamScores[1] - MatchFlowManager.Instance.TeamScores[0];
        scoreDiffFactor = Mathf.Clamp(scoreDiffFactor, -20f, 20f); // Might turn out unnecessary, leaving here for robustness
        float conditionalAdditionFactor;
        float proportionalAdvantageFactor = scoreDiffFactor > 0f ? m_userRollAdvantageFactor : m_opponentRollAdvantageFactor;
        if (thePool == UserDicePool)
        {
            conditionalAdditionFactor = scoreDiffFactor * proportionalAdvantageFactor;
        }
        else
        {
            conditionalAdditionFactor = -scoreDiffFactor * proportionalAdvantageFactor;
        }
        float retVal = Mathf.Clamp(outValue + Random.value * conditionalAdditionFactor, 0.001f, 0.999f);
        return retVal;
    }

    private float GetDiceRoll()
    {
        return GetDiceRollFromPool(m_userOnOffense?UserDicePool:AiDicePool);
    }

    public void ResetDicePools(int optionalPoolSize)
    {
        int poolSize = optionalPoolSize>0? optionalPoolSize : Random.Range(8, 12);
        FillPool(UserDicePool, poolSize);
        FillPool(AiDicePool,poolSize);
    }

    private void ExecutePlayPrivate()
    {
        if (m_currentState != SelectionState.SelectPlay)
        {
            return;
        }

        MatchPlayInstance TheMatchPlayInstance = GetCurrentMatchPlayInstance();

        // Made conditional during PKPK3-2673808
        if (!m_isConversionPlay)
        {
            MatchFlowManager.Instance.ReduceCooldowns();
        }
        TheMatchPlayInstance.MarkUsed();

        float spinValue = 1f - GetDiceRoll();

        PlayResult theResult;
        if (m_nufOverridePlayResult != PlayResult.MAX)
        {
            theResult = m_nufOverridePlayResult;
            m_nufOverridePlayResult = PlayResult.MAX;
            spinValue = -1f;
        }
        else
        {
            theResult = ValueToResult(spinValue);
        }
        spinValue = ResultToRandomValue(theResult, spinValue);
        bool wasSuccess = (theResult == PlayResult.Success || theResult == PlayResult.CriticalSuccess);

        m_spinnerPeriod = 1f;
        m_spinnerTimer = 0f;
        m_spinnerAngularTravel = 360f * (4f - spinValue);

        if (MatchFlowManager.Instance.AutoPlayRestOfMatch)
        {
            m_spinnerTimer = m_spinnerPeriod;
        }

        float minYardage;
        float maxYardage;
        TheMatchPlayInstance.GetYardageRangeForResultModified(theResult, out minYardage, out maxYardage);

        if (TheMatchPlayInstance.IsFieldGoalOrOnePointKick())
        {
            // PKPK3-2743598 Field goals gain in length the further away they get
            // PKPK3-2746618 Field goals and conversions are differentiated (the latter should gain ZERO or FIVE)
            float uprightsDistance = MatchFlowManager.Instance.GetDistanceToUprights();
            maxYardage = uprightsDistance + Mathf.Max(uprightsDistance, 20f);
            minYardage = maxYardage - 6f;
        }
        else if (m_isConversionPlay)
        {
            if (wasSuccess)
            {
                maxYardage = 5f;
            }
            else
            {
                minYardage = -10f;
                maxYardage = 2f;
            }
            Core.Log.Debug("Conversion play - constrained to " + minYardage + " " + maxYardage);
        }

        bool didSack = false;

        float yardsGained = UnityEngine.Random.Range(minYardage, maxYardage);

        // PKPK3-2847380
        if (TheMatchPlayInstance.IsRegularPlay())
        {
            if ((theResult == PlayResult.CriticalSuccess) || (theResult == PlayResult.Success))
            {
                yardsGained = Mathf.Max(1f, yardsGained);
            }
        }

        // ABOVE DEFINES WHAT THE YARDAGE WOULD BE OTHERWISE, BUT CHEAT DOWN HERE IF NUF REQUIRES
        if (m_nufDoOverridePlayYardage)
        {
            Core.Log.Debug("YardsGained overridden from " + yardsGained + " to " + m_nufOverridePlayYardage);
            yardsGained = m_nufOverridePlayYardage;
            m_nufDoOverridePlayYardage = false;
        }
        else if ((theResult == PlayResult.Failure) && 
            TheMatchPlayInstance.MyPlayInstance.Definition.IsPassingPlay() &&
            (UnityEngine.Random.value < MatchFlowManager.Instance.ChanceOfSackOnFailedPassingPlay))
        {
            yardsGained = 0f;
            didSack = true;
        }

        // Added 05Sep15 after PKPK3-2987034 to eliminate impact of PKPK3-2875774 (fortunately I can call us slightly inaccurate on yardsGained this way without breaking anything)
        // Condition ADDED 29OCT15 for PKPK3-3170162 (as above now applies check to see if 0 as it's reduced to -1 from there)
        if (yardsGained > 0f)
        {
            float RoundedDisplayedDistanceToFirstDown = Mathf.RoundToInt(MatchFlowManager.Instance.DisplayedDistanceToFirstDown);
            float RoundedYardsGained = Mathf.RoundToInt(yardsGained);

            if (RoundedYardsGained == RoundedDisplayedDistanceToFirstDown)
            {
                Core.Log.Debug("Rounded yardage dissonance!\n   yardsGained = " + yardsGained + ", DisplayedDistanceToFirstDown = " + MatchFlowManager.Instance.DisplayedDistanceToFirstDown);

                if (theResult == PlayResult.Success || theResult == PlayResult.CriticalSuccess)
                {
                    // if round >= need, element of down needs to take place. if exact match, increase by a little, e.g. 0.5 - just has to
                    // just needs to hit threshold exactly, i dunnowhy but it trips at xxx.50, or xxx.05. anyway .51 fixes it.
                    if (yardsGained < MatchFlowManager.Instance.DisplayedDistanceToFirstDown)
                    {
                        yardsGained = ((float)MatchFlowManager.Instance.DisplayedDistanceToFirstDown) + 0.01f;
                        Core.Log.Debug("** yardsGained increased to " + yardsGained + "\n--------------------------");
                    }
                }
                else
                {
                    // make sure down has not been gained - early out. set it to whole number - same, e.g. 0.5 - just has to
                    yardsGained = Mathf.Round(yardsGained) - 0.51f;
                    Core.Log.Debug("** yardsGained decreased to " + yardsGained + "\n--------------------------");
                }
            }
        }

        float timeTaken = GetMatchTimeByStyleResultAndYardage(TheMatchPlayInstance.MyPlayInstance.Definition.Category, yardsGained);


        float realTimeTaken = GetRealTimeByStyleResultAndYardage(TheMatchPlayInstance.MyPlayInstance.Definition.Category, yardsGained);

        if (didSack)
        {
            // The yardage is either from the option above, or set above (NUF) - whatever, we use this as THE yardage gained by the defending
            // team, but don't alter the record of it in MostRecentPlayResolution.Yardage as we also need the 0 yds that we're about to use for
            // OUR team
            float extraYardage = UnityEngine.Random.Range(0.5f, PieSpinPitchEnd) * TheMatchPlayInstance.MyPlayInstance.AverageYards;
            
            timeTaken = GetMatchTimeByStyleResultAndYardage(TheMatchPlayInstance.MyPlayInstance.Definition.Category, extraYardage);
        }

        if (m_nufOverrideTimeTaken >= 0f)
        {
            Core.Log.Debug("TimeTaken overridden from " + timeTaken + " to " + m_nufOverrideTimeTaken);
            timeTaken = m_nufOverrideTimeTaken;
            m_nufOverrideTimeTaken = -1f;
        }

        if (m_isConversionPlay)
        {
            timeTaken = 0f;
        }

        MostRecentPlayResolution.PlayStyle = TheMatchPlayInstance.MyPlayInstance.Definition.Category;
        MostRecentPlayResolution.DefensiveStyle = GetDefensivePlayStyle();
        MostRecentPlayResolution.TheResult = theResult;

        MostRecentPlayResolution.Yardage = yardsGained;

        MostRecentPlayResolution.TimeTaken = timeTaken;
        MostRecentPlayResolution.RealTimeTaken = realTimeTaken;
        MostRecentPlayResolution.PossessionTeam = MatchFlowManager.Instance.GetPossessionTeamIndex();

        MostRecentPlayResolution.NumPointsScored = 0;
        MostRecentPlayResolution.HasBeenPushedToRecords = false;
        MostRecentPlayResolution.IsConversionPlay = m_isConversionPlay;

        if (CFUtilities.IsKickingPlay(MostRecentPlayResolution.PlayStyle))
        {
            if (TheMatchPlayInstance.IsFieldGoalOrOnePointKick())
            {
                // any value will work for path, so pick something nearby
                if (WasMostRecentResolutionAnyKindOfSuccess())
                {
                    m_kickHorizontalShiftAtApogee = UnityEngine.Random.Range(-5f, 5f);
                }
                else
                {
                    m_kickHorizontalShiftAtApogee = UnityEngine.Random.Range(13f, 20f);
                    if (UnityEngine.Random.value < 0.5)
                    {
                        m_kickHorizontalShiftAtApogee = -m_kickHorizontalShiftAtApogee;
                    }
                }
            }
            else
            {
                RandomiseHorizontalShiftForKickoffOrPunt();
            }
        }

        m_currentPlayResultsInPoints = false;
        if (WasMostRecentResolutionAnyKindOfSuccess() == true)
        {
            if (yardsGained >= MatchFlowManager.Instance.GetDistanceToGoal())
            {
                m_currentPlayResultsInPoints = true;
            }
        }

        if (m_isConversionPlay)
        {

        }
        else if (MatchFlowManager.Instance.CanShowHighlights()) // Placed outside of PlayType condition 
        {
            float probOfHighlight = 0.05f;
            if (m_nufHighlightProbabilityOverride >= 0f)
            {
                probOfHighlight = m_nufHighlightProbabilityOverride;
            }
            else if ((MatchDebugMenu.Instance != null) && (MatchDebugMenu.Instance.ShouldAlwaysShowHighlight()))
            {
                probOfHighlight = 1f;
            }
            else if (m_isSpecialTeamsPlay)
            {
                probOfHighlight = 0f;
            }
            else if ((theResult == PlayResult.CriticalFailure) || (theResult == PlayResult.CriticalSuccess))
            {
                probOfHighlight = PieSpinPitchEnd;
            }
            else if (m_currentPlayResultsInPoints)
            {
                probOfHighlight = 0.8f;
            }

            MostRecentPlayResolution.HighlightSequence = TheMatchPlayInstance.GetHighlightForResult(theResult, m_currentPlayResultsInPoints);

            if (didSack)
            {
                MostRecentPlayResolution.HighlightSequence = null;
            }

            if ((UnityEngine.Random.value < probOfHighlight) && (MostRecentPlayResolution.HighlightSequence != null))
            {
                MatchFlowManager.Instance.StartHighlightSequence();
                SetState(SelectionState.ShowingHighlight);
                return;
            }
        }

        MostRecentPlayResolution.HighlightSequence = null;

        // Previous condition for each play type, now broken out separately PKPK3-2723088
        if (TheMatchPlayInstance.MyPlayInstance.Definition.IsGuaranteedPlay())
        {
            m_delayBeforeGoingOffscreen = 0.5f;
            SetState(SelectionState.SelectionComplete);
        }
        else
        {
            SetState(SelectionState.SpinningArrow);
        }
    }

    public void RandomiseHorizontalShiftForKickoffOrPunt() 
    {
        m_kickHorizontalShiftAtApogee = Random.Range(-10f, 10f);
    }

    // Reworked for PKPK3-2908570 - matchParams, multipliers -> superceded by arbitrary inc/dec - which I'm calling sliding averages now
    // This supercession is configured by MoraleIncPerPlayAutoSlide,Decaption,CascadesFromManualPlays,SurvivesHalftime
    public void DoMoraleUpdate()
    {
        // No morale changing on punts or kneels
        if ((MostRecentPlayResolution.PlayStyle == AthleteStyle.Punt) || (MostRecentPlayResolution.PlayStyle == AthleteStyle.Kneel))
        {
            return;
        }

        // Else do it for all other cases
        bool wasSuccess = ((MostRecentPlayResolution.TheResult == PlayResult.Success) || (MostRecentPlayResolution.TheResult == PlayResult.CriticalSuccess));
        bool wasCritical = ((MostRecentPlayResolution.TheResult == PlayResult.CriticalFailure) || (MostRecentPlayResolution.TheResult == PlayResult.CriticalSuccess));

        for (int i = 0; i < 2; ++i)
        {
            bool OnPlatterer = (i == MostRecentPlayResolution.PossessionTeam);
            MatchTeam TheTeam = MatchFlowManager.Instance.TheTeams[i];
            TheTeam.MoraleGainAuto(OnPlatterer == wasSuccess, wasCritical);
        }
    }

    public void CheckResetMorale()
    {
        // Reworked for PKPK3-2908570 - matchParams, multipliers -> superceded by arbitrary inc/dec - which I'm calling sliding averages now
        // Much simpler now (kind of)
        // NOw found in GameConstants.json as "MoraleMultiplierAtEndOfHalf"x"
        float multiplier = AppManager.DatabaseManager.MatchParams.MoraleMultiplierAtEndOfHalf;

        // Ignoring this configuration if it's 1f or greater
        if (multiplier >= 1f)
            return;

        for (int i = 0; i < 2; ++i)
        {
            // Straight multiplication now!
            MatchTeam TheTeam = MatchFlowManager.Instance.TheTeams[i];
            TheTeam.SetMoraleLevel(TheTeam.GetMoraleLevel() * multiplier);
        }
    }

    public bool WasMostRecentResolutionAnyKindOfSuccess()
    {
        return (MostRecentPlayResolution.TheResult == PlayResult.Success) || (MostRecentPlayResolution.TheResult == PlayResult.CriticalSuccess);
    }





    // For PKPK3-2719726 (doubling up to fix PKPK3-2717690)

    public void SetTimeAndPointsInHighPosition(bool setHigh)
    {
        MatchUiElements.Instance.SetTimeAndPointsState(setHigh? MatchUiElements.TimeAndPointsPosition.HighPositionWithPlaybookDeployed : MatchUiElements.TimeAndPointsPosition.HighPosition, false);
    }

    // For PKPK3-2719501

    public bool OpenPlaybook()
    {
        if (m_currentState != SelectionState.SelectPlay)
        {
            return false;
        }

        if (MatchUiElements.Instance.AthleteDetailPopup.gameObject.activeSelf)
        {
            return false;
        }

        MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.PlaybookSwipeOn, false, 0.6f);
        SetState(SelectionState.PlaybookDeployed);
        m_waitForPlaybookToOpen = true;
        CodeAnimationStandardCurves.AnimateMoveableBasic(ThePlayBook.gameObject, "PbOffscreen", "*", 0.5f);

        // For PKPK3-2719726
        SetTimeAndPointsInHighPosition(true);

        // Have to hilight current play on the playbook
        UpdatePlaybookSelection();
        // Executing has to be disabled when we have the Playbook Deployed
        ExecuteButton.SetAvailable(false, true);
        MatchUiElements.Instance.TimeAndPointsDarkinator.SetShouldBeActive(true);
        return true;
    }

    // Boring convenience wrapper for POD options from UI interface
    public void ClosePlaybook()
    {
        ClosePlaybook(false);
    }

    public void ClosePlaybook(bool newPlaySelected)
    {
        if (m_currentState != SelectionState.PlaybookDeployed)
        {
            return;
        }

        if (newPlaySelected == false)
        {
            ExecuteButton.SetAvailable(true, false);
        }
        
        MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.PlaybookSwipeOff, false, 0.6f);

        CodeAnimationStandardCurves.AnimateMoveableBasic(ThePlayBook.gameObject, "*", "PbOffscreen", 0.5f);

        // For PKPK3-2719725
        SetTimeAndPointsInHighPosition(false);
        MatchUiElements.Instance.TimeAndPointsDarkinator.SetShouldBeActive(false);

        // PKPK3-2715942
        SetStateSilent(SelectionState.SelectPlay);
    }

    public void SetPlayFromPlaybook(int playIndex)
    {
        if (m_currentState != SelectionState.PlaybookDeployed)
        {
            return;
        }

        ClosePlaybook(true);
        SetPlay(playIndex);

        SetSubState(PlaySelectionSubState.UserOffense_ShowBasePlay);
    }

    public void TabButtonPressed(int tabIndex)
    {
    }

    private void UpdatePlaybookSelection()
    {
        for (int i = 0; i < ThePlayBook.PlayCards.Length; ++i)
        {
            MatchPlayCard TheCard = ThePlayBook.PlayCards[i];
            if (TheCard.gameObject.activeSelf)
            {
                TheCard.MarkSelected(TheCard.MyMatchPlayInstance.PlaybookIndex == m_selectedPlayIndex);
                TheCard.ShowBasePieChart();
            }
        }
    }

    private void PlaybookFinishedDeploying()
    {
        for (int i = 0; i < ThePlayBook.PlayCards.Length; ++i)
        {
            MatchPlayCard TheCard = ThePlayBook.PlayCards[i];
            if (TheCard.gameObject.activeSelf)
            {
                TheCard.LerpToFinalValues();
            }
        }
    }




    private void AutoSetPlay(int playIndex)
    {
        if (m_userOnOffense)
        {
            SetPlay(playIndex);
        }
        else
        {
            AiPlayCardIndex = playIndex;
            m_aiUsingKickingPlay = GetMatchPlayInstance(AiPlayCardIndex).MyPlayInstance.Definition.IsKickingPlay();

            SetActivePlayPlusClashesEtc(null, false);
            // silent --  no need for GUI

            SetCardToPlay(m_ActiveTeamsPlayCard, -1);
        }
    }

    private void SetPlay(int playIndex)
    {
        m_selectedPlayIndex = playIndex;
        
        SetActivePlayPlusClashesEtc(GetMatchPlayInstance(playIndex), false);
        SetCardToPlay(m_ActiveTeamsPlayCard, playIndex);

        if (m_userOnOffense)
        {
            // Activate the play buttons because we can (also means the pause behaviours will change if we've just gone back from the playbook)
            ExecuteButton.gameObject.SetActive(!m_currentMatchPlayInstance.CurrentlyDisabled);
            ExecuteButton.SetAvailable(false, true);
        }
        else
        {
            HideExecuteAndSideButtons();
        }
    }

    private void SetPlayControlButtonsVisible(bool makeVisible)
    {
        if (m_playControlsVisible == makeVisible)
        {
            return;
        }
// PKPK3-2615170 seems to work nicer
        m_playControlsVisible = makeVisible;

        if (makeVisible)
        {
            CodeAnimationStandardCurves.AnimateMoveableBasic(OpenPlaybookButton.gameObject, "But_PlaybookOffscreen", "*", 0.5f);
            CodeAnimationStandardCurves.AnimateMoveableBasic(ExecuteButton.gameObject, "But_ExecuteOffscreen", "*", 0.5f);
        }
        else
        {
            CodeAnimationStandardCurves.AnimateMoveableBasic(OpenPlaybookButton.gameObject, "*", "But_PlaybookOffscreen", 0.5f);
            CodeAnimationStandardCurves.AnimateMoveableBasic(ExecuteButton.gameObject, "*", "But_ExecuteOffscreen", 0.5f);
        }

        // Disabled executing - need to have it disabled if we go to PlaybookDeployed
        ExecuteButton.SetAvailable(false, true);
    }

    private void HideExecuteAndSideButtons()
    {
        SetPlayControlButtonsVisible(false);
    }

    private void SetGameObjectActiveIfItExists(GameObject theGameObject, bool setActive)
    {
        if (theGameObject == null)
        {
            return;
        }

        theGameObject.SetActive(setActive);
    }

    private void SetSpecialTeamsPlay(bool isKickingPlay)
    {
        m_isSpecialTeamsPlay = isKickingPlay;
        MatchFlowManager.Instance.ChangeToSpecialTeamsPlay(m_isSpecialTeamsPlay);
    }

    private void SetCardToPlay(MatchPlayCard theCard, int playIndex)
    {
        MatchPlayInstance TheMatchPlayInstance = GetMatchPlayInstance(playIndex);
        if ((TheMatchPlayInstance == null) || (TheMatchPlayInstance.MyPlayInstance == null) || (TheMatchPlayInstance.MyPlayInstance.Definition == null))
        {
            theCard.SetToMatchPlayInstance(null);
        }
        else
        {
            theCard.SetToMatchPlayInstance(TheMatchPlayInstance);
            theCard.SetEnabled(!TheMatchPlayInstance.CurrentlyDisabled);
        }
    }

    private void Initialise()
    {
        // Anything worth setting up?
    }
    
    // used after skill abilities change athletes etc
    public void RefreshTeamCards()
    {
        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                MatchAthleteCard TheCard = MatchFlowManager.Instance.MatchElements.GetMatchAthleteCard(i, j);
                TheCard.RefreshCard();
            }
        }
    }

    public void UserSkillActivated()
    {
        // PKPK3-2572294 // PKPK3-2615170 (contribute to PKPK3-2572294 too) - now matches functionality of AI
        if (m_userOnOffense)
        {    
            int TmpBackupSelPlayIndex = m_selectedPlayIndex;

            InitPlayArrays(false);
            PopulatePlaybookData();
            SetPlay(TmpBackupSelPlayIndex);     // the problem is that skills affect the percent probs - not that they kill cards
        }

        FlushPendingAthleteModifiers(m_currentMatchPlayInstance);
        RefreshTeamCards();

        ClosePlaybook(true);
        MatchUiElements.Instance.AthleteDetailPopup.VisuallyClosePopup();

        SetSubState(m_userOnOffense ? PlaySelectionSubState.UserOffense_RevealInitialChoices : PlaySelectionSubState.UserDefense_RevealInitialChoices);
    }

    private void PopulatePlaybookData()
    {
        int numTotalPlays = RegularPlays.Length + SpecialPlays.Length;

        for (int i = 0; i < ThePlayBook.PlayCards.Length; ++i)
        {
            MatchPlayCard TheCard = ThePlayBook.PlayCards[i];
            if (i < numTotalPlays)
            {
                TheCard.SetVisible(true);
                SetCardToPlay(TheCard, i);
            }
            else
            {
                TheCard.SetVisible(false);
            }
        }

		if (m_userOnOffense == true)
		{
			if (m_selectedPlayIndex < 0) 
			{	
				SetPlay (0);
			} 
			else 
			{
				SetPlay (m_selectedPlayIndex);
			}
		}

		if (CurrentState == SelectionState.PlaybookDeployed)
		{
	        UpdatePlaybookSelection();
	        PlaybookFinishedDeploying();
		}

    }

    private MatchPlayInstance GetMatchPlayInstance(int playIndex)
    {
        if (playIndex < 0)
        {
            return null;
        }

        if (playIndex < m_numRegularPlays)
        {
            return RegularPlays[playIndex];
        }

        int tmpIndex = playIndex - m_numRegularPlays;
        if (tmpIndex < SpecialPlays.Length)
        {
            return SpecialPlays[tmpIndex];
        }

        return null;
    }

    private void ClearPendingAthleteModifiersAndClashes()
    {
        ClearPendingAthleteModifiersOrClashes(true);
        ClearPendingAthleteModifiersOrClashes(false);
    }

    private void ClearPendingAthleteModifiersOrClashes(bool clearModifiers)
    {
        for (int i = 0; i < 2; ++i)
        {
            MatchTeam TheTeam = MatchFlowManager.Instance.TheTeams[i];
            for (int j = 0; j < 10; ++j)
            {
                MatchAthlete TheAthlete = TheTeam.GetMatchAthlete(j);
                if (clearModifiers)
                {
                    TheAthlete.ClearModifiers();
                }
                else
                {
                    TheAthlete.ClearClashes();
                }
            }
        }
    } 

    private void FlushPendingAthleteModifiers(MatchPlayInstance matchPlayInstance)
    {

        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                MatchAthleteCard TheCard = MatchFlowManager.Instance.MatchElements.GetMatchAthleteCard(i, j);

// PKPK3-2616522 or PKPK3-2646226
                if (matchPlayInstance != null && matchPlayInstance.MyPlayInstance != null)
                {
                    TheCard.UpdateStatValue(matchPlayInstance.MyPlayInstance.Definition.Category);
                }
            }
        }
    }

    private void SetActivePlayPlusClashesEtc(MatchPlayInstance thePlayInstance, bool silent)
    {
        m_currentMatchPlayInstance = thePlayInstance;
        if (thePlayInstance == null)
        {
            if (m_teamFormationPopulator != null)
            {
                m_teamFormationPopulator.HideFormation();
            }
            if (m_opponentFormationPopulator != null)
            {
                m_opponentFormationPopulator.HideFormation();
            }
            SetSpecialTeamsPlay(false);

            if (silent)
            {
                ClearPendingAthleteModifiersAndClashes();
            }
            else
            {
                MatchSkillManager.Instance.ResetAllSkillActivations();
                ApplySkillsAndClashesToPlay(m_currentMatchPlayInstance, silent);
            }
        }
        else
        {
            if (silent == false)
            {
                if (m_userOnOffense && m_teamFormationPopulator != null)
                {
                    m_teamFormationPopulator.SetOffenseDefenseMode(1);
                    m_teamFormationPopulator.SetFormation(thePlayInstance.Formation, true);
                }
                else if (m_userOnOffense == false && m_opponentFormationPopulator != null)
                {
                    m_opponentFormationPopulator.SetOffenseDefenseMode(1);
                    m_opponentFormationPopulator.SetFormation(thePlayInstance.Formation, true);
                }
            }

            AthleteStyle kickingPlayStyle = thePlayInstance.MyPlayInstance.Definition.Category;
            bool isSpecialTeamsPlay = CFUtilities.IsSpecialTeamsPlay(kickingPlayStyle);
            SetSpecialTeamsPlay(isSpecialTeamsPlay);

            ClearPendingAthleteModifiersAndClashes();
            MatchSkillManager.Instance.ResetAllSkillActivations();
            ApplySkillsAndClashesToPlay(m_currentMatchPlayInstance, silent);

            if (silent == false)
            {
                MatchUiElements.Instance.SetSpecialTeamsActive(isSpecialTeamsPlay);
                m_currentMatchPlayInstance.UpdateProbabilities();   // CHECKED FOR PKPK3-2573810
                m_currentMatchPlayInstance.LetAthletesKnowAboutClashes();
            }
        }
    }

    private void ApplySkillsAndClashesToPlay(MatchPlayInstance thePlayInstance, bool silent)
    {
        if (thePlayInstance != null)
        {
            thePlayInstance.LetAthletesKnowAboutClashes();
        }

        ClearPendingAthleteModifiersOrClashes(true); // clear modifiers once clashes established
        MatchSkillManager.Instance.CheckAndActivateSkills(AthleteSkillConditionCheck.ClashesAssigned, 0, silent);

        if (thePlayInstance != null)
        {
            FlushPendingAthleteModifiers(thePlayInstance);
            thePlayInstance.ResetModifiers();
            thePlayInstance.ResolveClashes();
        }

        ClearPendingAthleteModifiersOrClashes(true); // clear modifiers once clashes resolved
        MatchSkillManager.Instance.CheckAndActivateSkills(AthleteSkillConditionCheck.ClashesResolved, 0, silent);


        if (thePlayInstance != null)
        {
            FlushPendingAthleteModifiers(thePlayInstance);
            thePlayInstance.AssignMoraleModifier();
            thePlayInstance.UpdateProbabilities();  // CHECKED FOR PKPK3-2573810
        }   

        if (silent == false)
        {
            MatchUiElements.Instance.UpdateSkillIndicators();
        }
    }

    public DefensivePlayStyle GetDefensivePlayStyle()
    {
        MatchDefensivePlayCard thePlay = (m_currentActiveTeam == 0) ? AiDefensivePlayCard : DefensivePlaybook.GetSelectedPlay();
        return thePlay.GetPlayStyle();
    }

    // PKPK3-3157175
    // Returns:
    //      1 if the defense read the play correctly
    //      -1 if it did not
    //      0 if no value required
    private int GetDefensivePlaySuccessValue()
    {
        DefensivePlayStyle defensePlayStyle = GetDefensivePlayStyle();

        if (defensePlayStyle == DefensivePlayStyle.RiskyKickDefense)
        {
            return m_riskyKickDefenseWasSuccessful ? 1 : -1;
        }

        // Kicks / balance / blitzes return 0
        if (m_isSpecialTeamsPlay || defensePlayStyle == DefensivePlayStyle.Balance || defensePlayStyle == DefensivePlayStyle.Blitz)
        {
            return 0;
        }

        AthleteStyle offensePlayStyle = m_currentMatchPlayInstance.MyPlayInstance.Definition.Category;
        bool runningPlayVsDefense = IsRunningPlay(offensePlayStyle) == (defensePlayStyle == DefensivePlayStyle.RunDefense);

        return runningPlayVsDefense ? 1 : -1;
    }

    private bool ApplyDefensivePlay()
    {
        MatchDefensivePlayCard defensivePlayCard = m_currentActiveTeam == 0 ? AiDefensivePlayCard : DefensivePlaybook.GetSelectedPlay();
        DefensivePlayStyle defensivePlayStyle = defensivePlayCard.GetPlayStyle();

        // PKPK3-894824: a balanced defense applies nothing, so go straight on to spinning the arrow
        if (defensivePlayStyle == DefensivePlayStyle.Balance)
        {
            return false;
        }

        // We need to determine these and will pass them into the matchplayinstance.
        float mainDefsenseAdditionalProbability = 0f;
        float mainDefsenseBalanceFactor = 1f;
        float defenseYardageModifier = 0f;

        if (m_isSpecialTeamsPlay)
        {
            if (m_currentMatchPlayInstance.MyPlayInstance.Definition.IsKickingPlay() == false)
            {
                return false;
            }

            if (defensivePlayStyle == DefensivePlayStyle.RiskyKickDefense)
            {
                if (m_currentMatchPlayInstance.MyPlayInstance.Definition.Category == AthleteStyle.Punt)
                {
                    defenseYardageModifier = m_riskyKickDefenseWasSuccessful ? -15f : 15f;
                }
                else
                {
                    mainDefsenseAdditionalProbability = m_riskyKickDefenseWasSuccessful ? -0.1f : 0.1f;
                }
            }
        }
        else
        {
            switch (defensivePlayStyle)
            {
                case DefensivePlayStyle.Balance:
                    break;

                case DefensivePlayStyle.RunDefense:
                case DefensivePlayStyle.PassDefense:
                    AthleteStyle offensePlayStyle = m_currentMatchPlayInstance.MyPlayInstance.Definition.Category;
                    bool runningPlayVsDefense = IsRunningPlay(offensePlayStyle) == (defensivePlayStyle == DefensivePlayStyle.RunDefense);
                    if (runningPlayVsDefense)
                    {
                        mainDefsenseAdditionalProbability = -AppManager.DatabaseManager.MatchParams.DefensePredictionCorrectPenaltyPct * 0.01f;
                    }
                    else
                    {
                        mainDefsenseAdditionalProbability = AppManager.DatabaseManager.MatchParams.DefensePredictionWrongBonusPct * 0.01f;
                    }
                    break;

                case DefensivePlayStyle.Blitz:
                    mainDefsenseBalanceFactor = 2f;
                    break;
            }
        }

        bool didApply = false;
        if (mainDefsenseAdditionalProbability != 0f || mainDefsenseBalanceFactor != 0f)
        {
            m_currentMatchPlayInstance.SetDefensivePlayModifiersAndUpdate(mainDefsenseAdditionalProbability, mainDefsenseBalanceFactor);
            didApply = true;
        }

        if (defenseYardageModifier != 0f)
        {
            m_currentMatchPlayInstance.AddYardageModifier(MatchPlayInstance.ProbModifierEnum.Yardage_DefensivePlay, defenseYardageModifier);
            didApply = true;
        }

        // Update the card if something has applied a DP
        if (didApply == true)
        {
            m_ActiveTeamsPlayCard.Refresh();
        }

        return true;
    }

    private void InitPlayArrays(bool autoSelectRandom)
    {
        MatchDebugMenu.PushDebug("  INIT PLAY ARRAYS, m_currentActiveTeam = " + m_currentActiveTeam.ToString());

        if (autoSelectRandom)
        {
            MatchSkillManager.Instance.ActivateAnyAiUserSkills(1);   // 1 is teams perspective
            if (MatchFlowManager.Instance.AutoPlayRestOfMatch == true && AppManager.User.MyAiControlValues.AutoUseSkills == true)
            {
                MatchSkillManager.Instance.ActivateAnyAiUserSkills(0); //Always PlayerA when on AutoPlay
            }
        }

        MatchTeam thisTeam = MatchFlowManager.Instance.TheTeams[m_currentActiveTeam];

        m_numRegularPlays = thisTeam.GetNumRegularPlays();
        m_numSpecialPlays = thisTeam.GetNumSpecialPlays();



        // Giving each option it's own array, rather than a pointer back into teams
        // this may prove useless in activating, and may itself be overkill for  previous point
        // but the hypothesis here is that playPositions of playInstances may get mafia'ed
        // when you mix complex playcards in from teams (see GetMatchPlayInstance)
        // (again, this is useful for previous point only, as well)

        int regularsIndex = 0;
        int specialsIndex = 0;
        MatchDebugMenu.PushDebug("  #1 " + m_numRegularPlays.ToString() + " " + m_numSpecialPlays.ToString());

        RegularPlays = new MatchPlayInstance[m_numRegularPlays];
        SpecialPlays = new MatchPlayInstance[m_numSpecialPlays];



        // Reset modifiers first so we can set-in and apply these as we go (bad name!)
        ClearPendingAthleteModifiersAndClashes();

        for (int x = 0; x < 2; ++x)
        {
            AiScores[x].RandomiserBestScore = 0f;
            AiScores[x].RandomiserTotalScore = 0f;
            AiScores[x].RandomiserNumNonZero = 0;
        }

        float distanceToGoal = MatchFlowManager.Instance.GetDistanceToGoal();
        float distanceToFirstDown = MatchFlowManager.Instance.GetDistanceToFirstDown();
        float timeLeftInHalf = MatchFlowManager.Instance.GetSecondsRemainingInHalf();
        int differenceInScore = MatchFlowManager.Instance.TeamScores[0] - MatchFlowManager.Instance.TeamScores[1];

        if (m_currentActiveTeam > 0)
        {
            differenceInScore = -differenceInScore;
        }

        CF.UserData.AIControlValues aiControlValues = GetOwningPlayer().MyAiControlValues;

        MatchDebugMenu.PushDebug("  #2 " + thisTeam.GetNumTotalPlays().ToString());


        // Init basic data and cache away the relevant bits
        for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
        {
            MatchPlayInstance tmpMatchPlayinstance = thisTeam.ThisTeamsPlays[i];

            SetActivePlayPlusClashesEtc(tmpMatchPlayinstance, true);

            if (tmpMatchPlayinstance.IsRegularPlay())
            {
                tmpMatchPlayinstance.PlaybookIndex = regularsIndex;
                RegularPlays[regularsIndex] = tmpMatchPlayinstance;
                ++regularsIndex;
            }
            else
            {
                tmpMatchPlayinstance.PlaybookIndex = m_numRegularPlays + specialsIndex;
                SpecialPlays[specialsIndex] = tmpMatchPlayinstance;
                ++specialsIndex;
            }

            bool setCurrentlyDisabled = (tmpMatchPlayinstance.CooldownTimeRemaining > 0);

            if (tmpMatchPlayinstance.MyPlayInstance.Definition.Category == AthleteStyle.Punt)
            {
                setCurrentlyDisabled = m_isConversionPlay || MatchFlowManager.Instance.IsOvertime;
            }

            if (tmpMatchPlayinstance.MyPlayInstance.Definition.Category == AthleteStyle.FieldGoal)
            {
                setCurrentlyDisabled = m_isConversionPlay || (distanceToGoal > m_fieldGoalMaxRange);
            }

            if (tmpMatchPlayinstance.MyPlayInstance.Definition.Category == AthleteStyle.OnePointKick)
            {
                setCurrentlyDisabled = m_isConversionPlay == false;
            }

            tmpMatchPlayinstance.CurrentlyDisabled = setCurrentlyDisabled;

            tmpMatchPlayinstance.CalculateScore(distanceToGoal, distanceToFirstDown, timeLeftInHalf, differenceInScore);
            for ( int x = 0; x < 2; ++x )
            {
				float aiScore = tmpMatchPlayinstance.GetAiScore(x == 0);

                if (tmpMatchPlayinstance.MyPlayInstance.Definition.Category != AthleteStyle.OnePointKick)
                {
                    AiScores[x].RandomiserBestScore = Mathf.Max(AiScores[x].RandomiserBestScore, aiScore);
                }
                if (aiScore > 0f)
                {
                    AiScores[x].RandomiserTotalScore += aiScore;
                    AiScores[x].RandomiserNumNonZero += 1;
                }
            }

        } // end of i loop
        MatchDebugMenu.PushDebug("  #3 skills applied");

        float theBestAiScore = AiScores[0].RandomiserBestScore;
        float theOtherBestAiScore = AiScores[1].RandomiserBestScore;

        // Correct any UNKNOWN ai scores to make them proportional to best known score
        for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
        {
            MatchPlayInstance tmpMatchPlayinstance = thisTeam.ThisTeamsPlays[i];
            for ( int ai = 0; ai < 2; ++ai )
            {
                float aiScore = tmpMatchPlayinstance.GetAiScore(ai == 0);
                if (aiScore < 0f)
                {
                    float theBestFloat = -aiScore * ((ai == 0) ? theBestAiScore : theOtherBestAiScore);
                    tmpMatchPlayinstance.OverrideAiScore(ai == 0, theBestFloat);
                
				    AiScores[ai].RandomiserBestScore = Mathf.Max(AiScores[ai].RandomiserBestScore, theBestFloat);
                }
            }
        }

        if (autoSelectRandom == false)
        {
            return;
        }

        for (int i = 0; i < 2; ++i)
        {
            if (AiScores[i].RandomiserNumNonZero > 0)
            {
                AiScores[i].RandomiserTotalScore = AiScores[i].RandomiserTotalScore / AiScores[i].RandomiserNumNonZero;
            }
		}
        
        MatchDebugMenu.PushDebug("  #4 ready to randomise " + AiScores[0].RandomiserTotalScore.ToString() + ":" + AiScores[1].RandomiserTotalScore.ToString());

        // and select one of them
        for ( int ai = 0; ai < 2; ++ai )
        {
            AiScores[ai].CumulativeAboveThreshold = 0.0f;
            float RandomiserMinScore = IsConversionPlay ? AiScores[ai].RandomiserBestScore * 0.9f : AiScores[ai].RandomiserTotalScore;
            MatchDebugMenu.PushDebug("Randomise plays " + ai + ", randomiserBestScore = " + AiScores[ai].RandomiserBestScore + ", scoreCutoff = " + RandomiserMinScore);
            for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
            {
                MatchPlayInstance tmpMatchPlayinstance = thisTeam.ThisTeamsPlays[i];

                // Plays scoring below the cutoff are excluded from the random choice
                float aiScore = tmpMatchPlayinstance.GetAiScore(ai == 0);
                if (aiScore < RandomiserMinScore)
                {
                    tmpMatchPlayinstance.OverrideAiScore(ai == 0, 0.0f);
                }
                else
                {
                    AiScores[ai].CumulativeAboveThreshold += aiScore;
                }
            }
        }

        MatchDebugMenu.PushDebug("  #5 autoSetPlay");
        // Find & Auto select first play randomly
        AutoSetPlay(GetRandomRecommendedPlay(true));

        // PKPK3-894824
        if (AnyKnownPlaysAvailable() == false)
        {
            m_aiDefensiveStyle = PickDefenseWhenNoKnownPlays();

            MatchDebugMenu.PushDebug("  #6 no known plays available - random selection = " + m_aiDefensiveStyle.ToString());
        }
        else
        {   // Pick a not unreasonable defense against the likely offensive play
            MatchPlayInstance TheMatchPlayInstance = GetMatchPlayInstance(GetRandomRecommendedPlay(false));

            bool downsRunningOut = (timeLeftInHalf < 30f);

            if ((UnityEngine.Random.Range(0f, aiControlValues.DefenseRiskiness) > TheMatchPlayInstance.CurrentSuccessProp) &&
                (!downsRunningOut || MatchFlowManager.Instance.IsOvertime)) // PKPK3-3255245
            {
                m_aiDefensiveStyle = DefensivePlayStyle.Blitz;
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1.0f) < 0.1f)
                {
                    m_aiDefensiveStyle = DefensivePlayStyle.Balance;
                }
                else
                {
                    bool playRunningPlay = IsRunningPlay(TheMatchPlayInstance.MyPlayInstance.Definition.Category);
                    if (UnityEngine.Random.Range(0f, 1.0f) < 0.1f)
                    {
                        playRunningPlay = !playRunningPlay;
                    }

                    m_aiDefensiveStyle = playRunningPlay ? DefensivePlayStyle.RunDefense : DefensivePlayStyle.PassDefense;
                }
            }

            Core.Log.Debug("AI guesses that user will use " + TheMatchPlayInstance.MyPlayInstance.Definition.Name + " " + TheMatchPlayInstance.MyPlayInstance.Definition.Category  + "\n   -> Chooses " + m_aiDefensiveStyle.ToString());

            MatchDebugMenu.PushDebug("  #6 ai guesses " + TheMatchPlayInstance.MyPlayInstance.Definition.Name);
        }

        // PKPK3-3426247
        int TmpSelIndex = m_userOnOffense ? 0 : 1;
        int TmpDiff = MatchFlowManager.Instance.TeamScores[TmpSelIndex] - MatchFlowManager.Instance.TeamScores[1 - TmpSelIndex];

// PKPK3-3426247 Play safe when leading comfortably, or when leading at all in the second half (or overtime)
        m_defensiveKickingStyleSafe = ((TmpDiff > 5) || ((TmpDiff > 0) && (MatchFlowManager.Instance.QuarterIndex >= 3)));

        // 5% chance of not following logic
        if (UnityEngine.Random.value < 0.05f)
        {
            m_defensiveKickingStyleSafe = ! m_defensiveKickingStyleSafe;
        }
    }

    private bool AnyKnownPlaysAvailable()
    {
        MatchTeam thisTeam = MatchFlowManager.Instance.TheTeams[m_currentActiveTeam];

        for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
        {
            MatchPlayInstance tmpMatchPlayinstance = GetMatchPlayInstance(i);
            if (tmpMatchPlayinstance.IsRegularPlay() && tmpMatchPlayinstance.CooldownTimeRemaining <= 0 && tmpMatchPlayinstance.EverBeenUsed)
            {
                return true;
            }
        }
        return false;
    }

    // PKPK3-31157175
    private DefensivePlayStyle PickDefenseWhenNoKnownPlays()
    {
        // x% of the time do a random thing - first value is of when there are 3 downs remaining
        float chanceOfPickingRandomDefense = 1f - 0.2f * MatchFlowManager.Instance.DownsCount;

        if (UnityEngine.Random.value < chanceOfPickingRandomDefense)
        {
            return DefensivePlayStyle.Balance;
        }
        
        bool pickPassingDefense;
        float distanceToGo = MatchFlowManager.Instance.GetDistanceToFirstDown();
        if (distanceToGo < 4)
        {
            // If on last down, it's safest to bring it down to around 50-50
            if (MatchFlowManager.Instance.DownsCount == 1)
            {
                pickPassingDefense = 0.2f > UnityEngine.Random.value;
            }
            else
            {
                // At 3rd down - 90 chance, at 2nd - 60% chance
                pickPassingDefense = 1.2f - 0.3f * MatchFlowManager.Instance.DownsCount > UnityEngine.Random.value;
            }
        }
        else
        {
            // Ok, guess far off
            pickPassingDefense = 0.2f + 0.2f * MatchFlowManager.Instance.DownsCount > UnityEngine.Random.value;
        }

        return pickPassingDefense ? DefensivePlayStyle.PassDefense : DefensivePlayStyle.RunDefense;
    }

    private bool IsRunningPlay(AthleteStyle theStyle)
    {
        return ((theStyle == AthleteStyle.InsideRun) || (theStyle == AthleteStyle.OutsideRun));
    }

    private int GetRandomRecommendedPlay(bool forOffensiveChoice = true)
    {
        MatchTeam thisTeam = MatchFlowManager.Instance.TheTeams[m_currentActiveTeam];
        
        float maxValue = 0f;

        if (forOffensiveChoice)
        {
            maxValue = AiScores[0].CumulativeAboveThreshold;
        }
        else
        {
			// add up total of known plays for use with defensive plays
			for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
	        {
	            MatchPlayInstance tmpMatchPlayinstance = GetMatchPlayInstance(i);
				float RandomiserMinScore = tmpMatchPlayinstance.GetAiScore(false);
				if (tmpMatchPlayinstance.EverBeenUsed && RandomiserMinScore >= 0.0f)
				{
            		maxValue += RandomiserMinScore;
					}
	        }
        }

        float randomValue = UnityEngine.Random.Range(0f, maxValue);

        for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
        {
            MatchPlayInstance tmpMatchPlayinstance = GetMatchPlayInstance(i);

            if (forOffensiveChoice || tmpMatchPlayinstance.EverBeenUsed)
            {
                float factor = tmpMatchPlayinstance.GetAiScore(forOffensiveChoice);
                if (factor > 0f && randomValue < factor)
                {
                    return i;
                }
                else
                {
                    randomValue -= factor;
                }
            }
        }

        // shouldn't get here, but if we do, pick the regular play with the best critical success yardage
        // PKPK3-2317482, logger spamming
        Core.Log.Debug("****** REACHED END OF PLAY LIST! ******");
        float bestAverageYardage = -1f;
        int bestPlayIndex = 0;
        for (int i = 0; i < thisTeam.GetNumTotalPlays(); ++i)
        {
            MatchPlayInstance tmpMatchPlayinstance = GetMatchPlayInstance(i);
            if (tmpMatchPlayinstance.IsRegularPlay() && (tmpMatchPlayinstance.CurrentlyDisabled == false))
            {
                float averageYardageForCritSuccess = tmpMatchPlayinstance.GetAverageYardageForResult(PlayResult.CriticalSuccess);
                if ((bestAverageYardage < 0) || (averageYardageForCritSuccess > bestAverageYardage))
                {
                    bestAverageYardage = averageYardageForCritSuccess;
                    bestPlayIndex = i;
                }
            }
        }

        return bestPlayIndex;
    }

    // subfunction used both for linear and binary rand now
    private float ResultToRandomValue(PlayResult theResult, float valueIn)
    {
        float minValue = 0f;
        float valueRange = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentCritSuccessProp;

        if (theResult != PlayResult.CriticalSuccess)
        {
            minValue += valueRange;
            valueRange = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentSuccessProp;

            if (theResult != PlayResult.Success)
            {
                minValue += valueRange;
                valueRange = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentFailProp;
                if (theResult != PlayResult.Failure)
                {
                    minValue += valueRange;
                    valueRange = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentCritFailProp;
                }
            }
        }

        float DeadZoneDelta = 0.02f;

        // If this range is too tiny pick a values for middle of range, rather than entering a working...but useless range
        if (valueRange <= DeadZoneDelta * 2f)
        {
            MatchDebugMenu.PushDebug("[Pie] minValue/valueRange " + minValue + "," + valueRange + " less than DeadZone - picking middle");
            return minValue + (valueRange * 0.5f);
        }

        // Otherwise carry on - first we have a situation where we are "forcing" the probability choice as decided in dice roll previously
        if (valueIn >= 0f)
        {
            return Mathf.Clamp(valueIn, minValue + DeadZoneDelta, minValue + valueRange - DeadZoneDelta);
        }

        // This is case 2, where we roll the dice this time
        float retVal = Random.Range(minValue + DeadZoneDelta, minValue + valueRange - DeadZoneDelta);
        MatchDebugMenu.PushDebug("[Pie] minValue/valueRange " + minValue + "," + valueRange + " -> reroll " + retVal);
        return retVal;
    }

    private PlayResult ValueToResult(float theValue)
    {
        MostRecentPlayResolution.FinalCriticalProp = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentCritSuccessProp;
        MostRecentPlayResolution.FinalSuccessProp = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentSuccessProp + MostRecentPlayResolution.FinalCriticalProp;

        float tmpValue = theValue;

        if (IsLessThanNonTinyValue(tmpValue, m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentCritSuccessProp))
        {
            return PlayResult.CriticalSuccess;
        }
        tmpValue -= m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentCritSuccessProp;

        if (IsLessThanNonTinyValue(tmpValue, m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentSuccessProp))
        {
            return PlayResult.Success;
        }
        tmpValue -= m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentSuccessProp;
        MostRecentPlayResolution.FinalCriticalProp = m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentCritFailProp;

        if (IsLessThanNonTinyValue(tmpValue, m_ActiveTeamsPlayCard.MyMatchPlayInstance.CurrentFailProp))
        {
            return PlayResult.Failure;
        }

        return PlayResult.CriticalFailure;
    }

    private bool IsLessThanNonTinyValue(float testValue, float testAgainst)
    {
        // Let's not go whole hog substituting testAgainst in now
        if (testAgainst < 0.001f)
        {
            return false;
        }

        return testValue <= testAgainst;
    }


    public float GetMatchTimeByStyleResultAndYardage(AthleteStyle category, float yardsGained)
    {
        float valueUsed = 2f;
        if ((yardsGained <= 0f) && (category != AthleteStyle.Kneel))
        {
            // VERY APPROXIMATE AVERAGE FOR NEGATIVES
            valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_InsideRun;
        }
        else
        {
            switch (category)
            {
                case AthleteStyle.InsideRun:
                    valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_InsideRun;
                    break;
                case AthleteStyle.OutsideRun:
                    valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_OutsideRun;
                    break;
                case AthleteStyle.ShortPass:
                    valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_ShortPass;
                    break;
                case AthleteStyle.LongPass:
                    valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_LongPass;
                    break;
                case AthleteStyle.Punt:
                    valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_Punt;
                    break;
                case AthleteStyle.FieldGoal:
                case AthleteStyle.OnePointKick:
                    valueUsed = MatchFlowManager.Instance.PlayDurationMatchTimePerYard_FieldGoal;
                    break;
                case AthleteStyle.Kneel:
                    return MatchFlowManager.Instance.PlayDurationMatchTimePerPlay_Kneel;
            }
        }

        return MatchFlowManager.Instance.PlayDurationMatchTimeBase + (Mathf.Abs(yardsGained) * valueUsed);
    }

    public float GetRealTimeByStyleResultAndYardage(AthleteStyle category, float yardsGained)
    {
        float valueUsed = 2f;
        if (yardsGained <= 0f)
        {
            valueUsed = MatchFlowManager.Instance.PlayDurationRealTimePerYard_Run;
        }
        else
        {
            switch (category)
            {
                case AthleteStyle.InsideRun:
                case AthleteStyle.OutsideRun:
                case AthleteStyle.Kneel:
                    valueUsed = MatchFlowManager.Instance.PlayDurationRealTimePerYard_Run;
                    break;
                case AthleteStyle.ShortPass:
                case AthleteStyle.LongPass:
                    valueUsed = MatchFlowManager.Instance.PlayDurationRealTimePerYard_Pass;
                    break;
                case AthleteStyle.Punt:
                case AthleteStyle.FieldGoal:
                case AthleteStyle.OnePointKick:
                    valueUsed = MatchFlowManager.Instance.PlayDurationRealTimePerYard_Kick;
                    break;
            }
        }

        return MatchFlowManager.Instance.PlayDurationRealTimeBase + (Mathf.Abs(yardsGained) * valueUsed);
    }

    public void HideFormations()
    {
        if (m_teamFormationPopulator != null)
        {
            m_teamFormationPopulator.HideFormation();
        }

        if (m_opponentFormationPopulator != null)
        {
            m_opponentFormationPopulator.HideFormation();
        }
    }


    // Having this be responsible for turning off the defensive cards also handles all eventualities
    private void HideAllClashGlows()
    {
        CurrentPlayCard.SetGlowVisible(false);
        AiPlayCard.SetGlowVisible(false);

        DefensivePlaybook.SetGlowVisible(false);
        UserDefensivePlayCardForAnim.SetGlowVisible(false);
        AiDefensivePlayCard.SetGlowVisible(false);

        UserDefensivePlayCardForAnim.SetCardVisible(false);
    }

    private void CheckNufSkillCallout()
    {
        // PKPK3-3158876
        if (m_isSpecialTeamsPlay)
        {
            return;
        }

        // i) Check user athlete cards for at least one Active Skill
        for (int i = 0; i < 5; ++i)
        {
            MatchAthleteCard theCard = MatchFlowManager.Instance.MatchElements.GetMatchAthleteCard(0, i);
            
            if (theCard.AnyActiveSkillsAvailable())
            {
                // Checking on user offense not currently supported; screen rips to center immediately (I think)
                if ((m_userOnOffense == false) || (theCard.ClashIndex >= 0))
                {
                    // NUF calculates the bool for us based on looking at the card object passed (for both Active/Passive)
                    NufManagerMatch.Instance.CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent.ActiveAthleteSkillAvailable, theCard);
                }

            }
        }

        // ii) Check for at least one passive skill
        // PKPK3-3037937 - breaking out from i) as a NUF hook, which should not require a clash
        for (int i = 0; i < 5; ++i)
        {
            MatchAthleteCard theCard = MatchFlowManager.Instance.MatchElements.GetMatchAthleteCard(0, i);

            if (theCard.AnyPassiveSkillsAvailable())
            {
                // Checking on user offense not currently supported; screen rips to center immediately
                if ((m_userOnOffense == false) || (theCard.ClashIndex >= 0))
                {
                    // NUF calculates the bool for us based on looking at the card object passed (for both Active/Passive)
                    NufManagerMatch.Instance.CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent.PassiveAthleteSkillEnabled, theCard);
                }
            }
        }

        // iii) Trigger the NUF callout when at least one skill affects the user's offensive play
        if (m_userOnOffense && (AppManager.User.ContextNUF[ContextNUF.Match_AtLeastOneSkillAffectingPlay] == false))
        {
            // PKPK3-3130995 - only when the popout has not been requested by the user
            if (CurrentPlayCard.InfoPopout.RequestedByUser == false)
            {
                // PKPK3-2959770
                if (CurrentPlayCard.MyMatchPlayInstance.AtLeastOneSkillAffectingOffense())
                {
                    // PKPK3-3130995 - when at least one skill is exposed we should reset this flag first, allowing NUF skill callout to work on this SM
                    NufManagerMatch.Instance.ContextualNufNewPlayBegins();
                    // LAST statement in check, to give time for the flag to work
                    NufManagerMatch.Instance.CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent.AtLeastOneSkillAffectingUserOffense);
                }
            }
        }
    }

    private CFPlayer GetOwningPlayer()
    {
        return AppManager.User;
    }
}
