using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class NufStepMatch : MonoBehaviour
{
    public NufScriptMatch.MatchNufSpecialEvent SpecialEventTrigger;
    public MatchUiElements.AthleteArrangementStates ClashResolutionStepTrigger;
    public MatchFlowManager.MatchState MatchStateTrigger = MatchFlowManager.MatchState.NONSTATE_forNuf;
    public PlaySelectionSubManager.SelectionState SelectionStateTrigger = PlaySelectionSubManager.SelectionState.NONSTATE_forNuf;
    public PlaySelectionSubManager.PlaySelectionSubState SelectionSubStateTrigger = PlaySelectionSubManager.PlaySelectionSubState.NONSTATE_forNuf;
    public ContextNUF ContextNufStorageId = ContextNUF.NONE;

    public string ConversationDatabaseKey = "PurchaseTrainingUpgrade";

    public bool BlockInputWhileActive = true;
    public bool WaitForCodeAnimsToComplete;
    public bool CanActivateImmediatelyAfterAnotherStep = true;

    private bool m_contextNufStepComplete = false;
    public bool ContextNufStepComplete
    {
        get
        {
            return m_contextNufStepComplete;
        }
    }

    // no user input possible from script without an active button...
    public Button ButtonToClick;

    // these are for situations where we need control over which NUF settings are displayed while it is running,
    // but want to respect functionality in that state - e.g. scouting highlight in play selection
    public PlayResult OverridePlayResult = PlayResult.MAX;      // 'MAX' indicates no override
    public float OverrideYardage = -10000;            // Some NUF situations, eg strategy, need to control yardage, but can't if it is calculated first and forced into calculation. So do this little by little.
    public float OverrideTimeTaken = -1;              // Some NUF situations, eg strategy, need to control a big change in time taken. So do this little by little.
    public DefensivePlayStyle OverrideDefensivePlay = DefensivePlayStyle.END;       // 'END' indicates no override
    public DarkinatorInstance CustomDarkinator;
    public GameObject TargetAthleteUndarkinator;

    public bool FreezeTimeWhileActive = false;    // NOTE: It is quite possible that this bool will not behave how you imagine.

    public enum TriStateBool
    {
        NoEffect=0,
        ForceOn=1,
        ForceOff=2,
        Reset=3,  // For the final step of the highlight tutorial NUF, overriding the script created variable back to default. 
    }

    public TriStateBool FastforwardMode;                // Quick Animation Mode during NUF?  ForceOnForDuration thereafter
    public TriStateBool InputBlockingAfterDismissed;    // block input to the match after this step - overriding whatever the nufscript says
    public TriStateBool HighlightPlays;                 // Controls highlight/scouting specifically during NUF

    public enum TalkingHeadPosition
    {
        Middle,
        Top,
        Bottom,
        MAX
    }
    public TalkingHeadPosition MentorLocation;

    // Event reporting
    public MatchFunnelStep FunnelEvent;
    public bool FireFunnelEventOnStart = true;

    // Finalise State
    [HideInInspector]
    public NufScriptMatch ParentScript;
    private DarkinatorInstance m_activatedDarkinator;
    private Button m_activatedButton;
    private MatchAthleteCard m_targetAthlete;

    public void CheckContextualStepCompletion()
    {
        if (ContextNufStorageId == ContextNUF.NONE) {
            // no storage id: treated as complete
            m_contextNufStepComplete = true;
            return;
        }

        if (AppManager.User.ContextNUF[ContextNufStorageId]) {
            m_contextNufStepComplete = true;
        }
        Log.Debug("Contextual NUF... " + ContextNufStorageId + " " + m_contextNufStepComplete);
    }

    public void MarkContextualStepComplete()
    {
        if (ContextNufStorageId == ContextNUF.NONE) {
            return;
        }

        m_contextNufStepComplete = true;
        AppManager.User.ContextNUF[ContextNufStorageId] = true;
        NufManagerMatch.Instance.NoteContextualNufUpdated();
    }

    public void SetTargetAthleteCard(MatchAthleteCard theAthleteCard)
    {
        m_targetAthlete = theAthleteCard;
    }

    public string GetTargetAthleteName()
    {
        if (m_targetAthlete == null || m_targetAthlete.CurrentMatchAthlete == null) {
            return "NO NAME";
        }

        return m_targetAthlete.CurrentMatchAthlete.MyAthleteInstance.Definition.Name.FullName;
    }

    public void StartStep()
    {
        gameObject.SetActive(true);

        // Set as current step
        NufManagerMatch.Instance.SetCurrentStep(this);

        // Determine if click is recorded on our behalf
        bool autoClickNuf = false;

        // Debug
        MatchDebugMenu.PushDebug("[Nuf]StartStep " + this.gameObject.name);
        if (FunnelEvent != MatchFunnelStep.NONE && FireFunnelEventOnStart) {
            MatchDebugMenu.PushDebug("[Nuf]Funnel.Start  <<" + (int)FunnelEvent + ">>" + FunnelEvent.ToString());
            AppManager.TrackingManager.LogMatchFunnelEvent(FunnelEvent);
        }

        // Setup input blocking & fingers
        if ((BlockInputWhileActive) && (ButtonToClick == null))
        {
            m_activatedDarkinator = CustomDarkinator == null ? NufManagerMatch.Instance.NufDarkinator : CustomDarkinator;
            m_activatedDarkinator.SetButtonEnabled(true);
            NufManagerMatch.Instance.DisableAllTouchablesExcept(m_activatedDarkinator.ButtonComponent.GetComponent<Touchable>());
        }
        else if (ButtonToClick == null)
        {
            autoClickNuf = true;
            m_activatedDarkinator = null;
        }
        else
        {
            NufManagerMatch.Instance.DisableAllTouchablesExcept(ButtonToClick.GetComponent<Touchable>());
            if (CustomDarkinator != null)
            {
                m_activatedDarkinator = CustomDarkinator;
                m_activatedDarkinator.SetButtonEnabled(true);
            }
            else
            {
                m_activatedDarkinator = NufManagerMatch.Instance.NufDarkinator;
                m_activatedDarkinator.SetButtonEnabled(false);
            }
        }

        // Animation Speed management
        if (FastforwardMode == TriStateBool.ForceOn)
        {
            MatchSettingsSingleton.Instance.UsingQuickAnimations = true;
        }
        else if (FastforwardMode == TriStateBool.ForceOff)
        {
            MatchSettingsSingleton.Instance.UsingQuickAnimations = false;
        }

        // Highlight Management
        if (HighlightPlays != TriStateBool.NoEffect)
        {
            PlaySelectionSubManager.Instance.SetNufHighlightOverride(HighlightPlays == TriStateBool.ForceOn, HighlightPlays == TriStateBool.ForceOff);
        }

        // Show Finger
        NufManagerMatch.Instance.SetFingerLocation(ButtonToClick == null ? null : this.gameObject);

        // Establish button to click
        if (ButtonToClick != null)
        {
            m_activatedButton = ButtonToClick;
        } else if (m_activatedDarkinator != null)
        {
            m_activatedButton = m_activatedDarkinator.ButtonComponent.GetComponent<UnityEngine.UI.Button>();
            Log.Debug("GetComponentInChildren finds " + m_activatedButton);
        }

        Log.Debug(Time.frameCount + ": NufStep - StartStep *************************************************\n  " + this.ConversationDatabaseKey +
            " m_activatedButton = " + m_activatedButton);

        // Show Dakinator
        if (m_activatedDarkinator != null)
        {
            m_activatedDarkinator.SetShouldBeActive(true, 100);
        }

        // Start Conversation
        if (string.IsNullOrEmpty(ConversationDatabaseKey))
        {
            NufManagerMatch.Instance.TalkingHead.gameObject.SetActive(false);
        }
        else
        {
            // for situations where nothing will happen on step end, it is still important for notes and tutorials etc to respect
            // the toggling of things that NUF can control - pausing, fastforwarding, annotations
            if (MatchFlowManager.Instance.AutoPlayRestOfMatch && !autoClickNuf)
            {
                SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
            }

            NufManagerMatch.Instance.TalkingHead.gameObject.SetActive(true);
            ConversationResource conversation = AppManager.DatabaseManager.ConversationDatabase.GetConversation(ConversationDatabaseKey);
            if (conversation == null)
            {
                conversation = new ConversationResource();
                conversation.PlaceholderInitialise(ConversationDatabaseKey);
            }

            NufManagerMatch.Instance.TalkingHead.SetTalkingHeadPosition(MentorLocation);
            NufManagerMatch.Instance.TalkingHead.Initialise(conversation);
            NufManagerMatch.Instance.TalkingHead.TapToContinue.SetActive(ButtonToClick == null);
        }

        // Play Selection Overrides (must be active)
        if (OverridePlayResult != PlayResult.MAX)
        {
            PlaySelectionSubManager.Instance.SetNufOverrides(OverridePlayResult, 
                OverrideYardage >= -100, OverrideYardage, OverrideTimeTaken, OverrideDefensivePlay);
        }

        if (autoClickNuf) {
            NufManagerMatch.Instance.CompleteCurrentStep();
        }

        // an indicator that the player has interacted with a NUF, making it available in the future
        if (TargetAthleteUndarkinator != null)
        {
            if (m_targetAthlete == null)
            {
                TargetAthleteUndarkinator.SetActive(false);
            }
            else
            {
                TargetAthleteUndarkinator.SetActive(true);
                TargetAthleteUndarkinator.transform.position = m_targetAthlete.gameObject.transform.position;
            }
        }
    }

    public void AnyButtonClicked(GameObject theButtonObject)
    {
        if (theButtonObject == m_activatedButton.gameObject) {
            ButtonClicked();
        }
    }

    public void ButtonClicked()
    {
        if (!gameObject.activeSelf) {
            // some continues can throw more than one event- just ignore these extra ones 
            return;
        }
        NufManagerMatch.Instance.CompleteCurrentStep();
    }

    public void EndStep()
    {
        gameObject.SetActive(false);

        // Debug
        if (FunnelEvent != MatchFunnelStep.NONE && !FireFunnelEventOnStart) {
            MatchDebugMenu.PushDebug("[Nuf]Funnel.End  <<" + (int)FunnelEvent + ">>" + FunnelEvent.ToString());
            AppManager.TrackingManager.LogMatchFunnelEvent(FunnelEvent);
        }

        // Unwind State
        if (NufManagerMatch.Instance.CurrentStep == this)
        {
            NufManagerMatch.Instance.SetCurrentStep(null);
        }

        // Cleanup references
        if (m_activatedButton != null)
        {
            m_activatedButton = null;
        }
        if (m_activatedDarkinator != null)
        {
            m_activatedDarkinator.SetShouldBeActive(false);
            m_activatedDarkinator = null;
        }

        // Unwind Input blocking
        if (InputBlockingAfterDismissed == TriStateBool.ForceOn)
        {
            ParentScript.BlockInputBetweenSteps = true;
        }
        else if (InputBlockingAfterDismissed == TriStateBool.ForceOff)
        {
            ParentScript.BlockInputBetweenSteps = false;
        }

        if (ParentScript.BlockInputBetweenSteps)
        {
            NufManagerMatch.Instance.DisableAllTouchablesExcept(null);
        }
        else
        {
            NufManagerMatch.Instance.ReenableButtonsAndTurnOffFinger();
        }

        MarkContextualStepComplete();
    }
}
