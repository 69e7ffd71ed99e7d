using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class NufScriptMatch : MonoBehaviour
{
    // numbered for convenience of checking game saving and progress
    public enum MatchNufSpecialEvent
    {
        NONE = 0,
        PreviousNufStepJustFinished = 1,
        FieldMovementComplete = 2,
        PauseMenuClosed = 3,
        PassiveAthleteSkillEnabled = 4,
        ActiveAthleteSkillAvailable = 5,
        AtLeastOneSkillAffectingUserOffense = 6,
    }

    public NufStep MyNufStep;
    private NufStepMatch[] m_myNufSteps;

    private int m_currentNufStepIndex;
    private NufStepMatch m_pendingNufStep;

    // Customisation options for Nuf
    public int StartScoreUser;
    public int StartScoreOpponent;
    public float StartFieldPositionRelativeToCentre;

    /// <summary>
    /// This can be used for steps that need to come in a particular order and require individual NUFs, rather than abusing CanActivateImmediatelyAfterAnotherStep
    /// </summary>
    public bool BlockInputBetweenSteps = false;

    /// <summary>
    /// it's important this can be turned off in instances such as sandbox:
    /// syndicate opponent, rocks, and blowout NUF can all be done in successive matches
    /// </summary>
    public bool EndMatchWhenPointsScored;

    // Debug
    public bool ForceNufForDebug;

    /// <summary>
    /// for situations where the NUF container should become active only in response to some event elsewhere in the game
    /// </summary>
    public bool ContextualNufContainer;
    private int m_numIncompleteContextualNufSteps;

    /// <summary>
    /// Only 1 contextual nuf step per play is allowed in most cases.
    /// This will be reset throughout the match on a play start event.
    /// </summary>
    private bool m_alreadyDoneContextualNufStepThisPlay;

    // lots about the way the text plays out depends on how close the result is to expectations, so it can be handy
    // to force those expectations during NUF only, particularly in situations where we force play results.
    // these will be checked in MatchEngine.SetupPlay, will not affect actual skill values, and will only be recognised
    // in NUF environments
    public bool OverrideDiceRollAdvantage;  // MUST be set to true to apply the advantage below
    public float DiceRollAdvantage;

    public float MinutesLeftInMatch = -1f;
    public int InitialPossessionTeam = -1;

    private void Start()
    {
        if (ContextualNufContainer) {
            Log.Debug("Contextual NUF!");
            GetChildSteps();
            CheckContextualStepCompletion();
            if (m_numIncompleteContextualNufSteps > 0) {
                NufManagerMatch.Instance.SetContextualNufScript(this);
            } else {
                gameObject.SetActive(false);
            }
            return;
        }

        if (AppManager.User.NufStep == (int)MyNufStep) {
            NufManagerMatch.Instance.SetCurrentScript(this);

            GetChildSteps();
            if (m_myNufSteps.Length > 0) {
                m_pendingNufStep = m_myNufSteps[0];
            }
            Log.Debug("******************************************************\n Starting NufScriptMatch " + MyNufStep + " " + m_myNufSteps.Length);
        } else {
            gameObject.SetActive(false);
        }
    }

    private void GetChildSteps()
    {
        m_myNufSteps = GetComponentsInChildren<NufStepMatch>();

        // turning off children, starting on the first one is done via script
        for (int iStep = 0; iStep < m_myNufSteps.Length; iStep++) {
            m_myNufSteps[iStep].gameObject.SetActive(false);
        }
    }

    private void CheckContextualStepCompletion()
    {
        for (int iStep = 0; iStep < m_myNufSteps.Length; iStep++) {
            NufStepMatch step = m_myNufSteps[iStep];
            step.CheckContextualStepCompletion();

            // inform steps their script
            if (!step.ContextNufStepComplete) {
                step.ParentScript = this;
                m_numIncompleteContextualNufSteps++;
            }

            step.gameObject.SetActive(false);
        }
    }

    public void ContextualNufNewPlayBegins()
    {
        m_alreadyDoneContextualNufStepThisPlay = false;
    }

    //do we want to trigger this nuf step now?
    // Also used for situations in which nothing changes on steps end - the nuf system ends and enables UI
    // so we can get rid of the nuf script and any nuf-related objects - important as the nuf manager lives the whole match
    public void CheckNufTrigger(MatchNufSpecialEvent specialEvent, MatchAthleteCard targetAthlete=null)
    {
        if (MatchFlowManager.Instance.DoesForfeitSuppressNuf()) {
            return;
        }

        if (ContextualNufContainer) {
            if (m_numIncompleteContextualNufSteps == 0) {
                return; // no incomplete contextual NUF steps
            }
            if (m_alreadyDoneContextualNufStepThisPlay) {
                return;
            }

            for (int iStep = 0; iStep < m_myNufSteps.Length; iStep++) {
                NufStepMatch step = m_myNufSteps[iStep];
                if (step.ContextNufStepComplete) {
                    continue;
                }
                if (IsStepTriggered(step, specialEvent)) {
                    step.SetTargetAthleteCard(targetAthlete);
                    step.StartStep();
                    m_alreadyDoneContextualNufStepThisPlay = true;
                    break;
                }
            }

            return;
        }

        if (m_pendingNufStep == null) {
            return;
        }

        if (IsStepTriggered(m_pendingNufStep, specialEvent)) {
            m_pendingNufStep.ParentScript = this;
            m_pendingNufStep.StartStep();
        }
    }

    private bool IsStepTriggered(NufStepMatch theStep, MatchNufSpecialEvent specialEvent)
    {
        //CONTROL TO PREVENT OVERLAPPING NUF
        if (theStep.CanActivateImmediatelyAfterAnotherStep == false) {
            if (NufManagerMatch.Instance.IsOverlapPreventionActive()) {
                // no more than one of these steps can be active at once, and then
                // * we should not activate immediately after another step - we have to wait for it to complete or our current UI state to switch first
                // * if the previous step has just been completed we can activate immediately
                return false;
            }
        }
        if (theStep.SpecialEventTrigger != MatchNufSpecialEvent.NONE) {
            if (theStep.SpecialEventTrigger != specialEvent) {
                return false;
            }
        }
        if (theStep.MatchStateTrigger != MatchFlowManager.MatchState.NONSTATE_forNuf) {
            if (theStep.MatchStateTrigger != MatchFlowManager.Instance.CurrentMatchState) {
                return false;
            }
        }
        if (theStep.SelectionStateTrigger != PlaySelectionSubManager.SelectionState.NONSTATE_forNuf) {
            if (theStep.SelectionStateTrigger != PlaySelectionSubManager.Instance.CurrentState) {
                return false;
            }
        }
        if (theStep.SelectionSubStateTrigger != PlaySelectionSubManager.PlaySelectionSubState.NONSTATE_forNuf) {
            if (theStep.SelectionSubStateTrigger != PlaySelectionSubManager.Instance.CurrentSubState) {
                return false;
            }
        }
        if (theStep.ClashResolutionStepTrigger != MatchUiElements.AthleteArrangementStates.NONE) {
            if (theStep.ClashResolutionStepTrigger != MatchUiElements.Instance.CurrentAthleteArrangement) {
                return false;
            }
        }
        if (theStep.WaitForCodeAnimsToComplete &&
            CodeAnimationStandardCurves.AnyAnimationsActive())
        {
            return false;
        }
        return true;
    }
	
    public void MoveOntoNextStep()
    {
        if (ContextualNufContainer) {
            m_numIncompleteContextualNufSteps--;
            return;
        }

        m_currentNufStepIndex++;
        if (m_currentNufStepIndex < m_myNufSteps.Length) {
            m_pendingNufStep = m_myNufSteps[m_currentNufStepIndex];
        } else {
            m_pendingNufStep = null;
            MarkScriptComplete();
        }
    }

    private void MarkScriptComplete()
    {
        if (ForceNufForDebug) {
            Log.Debug("MarkScriptComplete aborts because Nuf is being forced for debug");
            return;
        }

        Log.Debug("******************************************************\n Marking NufScriptMatch Complete " + MyNufStep + " " + m_myNufSteps.Length);
    }
}
