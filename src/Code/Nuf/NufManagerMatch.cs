/*
 * Coordinates the running Nuf script and its current step during a match, acting as a scene
 * singleton assigned in Awake. Trigger checks from other components reach the current script only
 * while no step is running. A completed step ends on the next Update, which ends the step,
 * advances the script and re-checks triggers, then blocks new steps for the following two frames.
 * A contextual script can take the current-script slot only when it is empty, and it is
 * deactivated when a regular script is set. While a step highlights one control, every other
 * enabled Touchable under the same root is disabled and remembered, so
 * ReenableButtonsAndTurnOffFinger can restore exactly those.
 */
using UnityEngine;
using MelriLor.Core;
using System.Collections.Generic;

public class NufManagerMatch : MonoBehaviour
{
	public DarkinatorInstance NufDarkinator;
	public NufTalkingHeadMatch TalkingHead;
	public GameObject NufFinger;
	
	private static NufManagerMatch ms_instance = null;
    /// <summary>
    /// Logs an error but still returns null if no instance has run Awake yet, so callers get null
    /// in that case.
    /// </summary>
    public static NufManagerMatch Instance { get
		{ 
			if (ms_instance == null)
			{
                Log.Error("NufManagerMatch.Instance called before instance set!");
			}
			return ms_instance;
		}
	}
	
	private NufScriptMatch m_currentScript = null;
    private NufScriptMatch m_contextualScriptContainer = null;  // Used for contextual prompts so that the prompt can be deactivated once the contextual script finishes
    public NufScriptMatch CurrentScript { get{ return m_currentScript; } }
	
	private NufStepMatch m_currentStep = null;
	public NufStepMatch CurrentStep { get{ return m_currentStep; } }

    /// <summary>
    /// Holds only the Touchables this class disabled itself; null means none are currently
    /// disabled.
    /// </summary>
    private List<Touchable> m_disabledTouchables = null;
    private bool m_endStepOnNextFrame = false;
    /// <summary>
    /// Counts down the frames after a step ends during which IsInControl still reports true.
    /// </summary>
    private int m_frameCountdownForOverlapPrevention = 0;

    private bool m_contextualNufWasUpdated = false; // If a contextual Nuf wants to be activated, it uses this flag to auto-update UI
    public bool ContextualNufWasUpdated { get { return m_contextualNufWasUpdated; } }

	// Use this for initialization
	void Awake ()
	{
		ms_instance = this;
		TalkingHead.gameObject.SetActive(false);
		NufFinger.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Ending a step takes priority over the countdown; the value 2 set by EndCurrentStep is
        // first decremented on the next frame, so prevention lasts through the next two Updates.
        if (m_endStepOnNextFrame)
        {
            m_endStepOnNextFrame = false;
            EndCurrentStep();
        }
        else if (m_frameCountdownForOverlapPrevention > 0)
        {
            m_frameCountdownForOverlapPrevention--;
        }
	}

	public static void ButtonPressed( GameObject theButtonObject )
    {
		if (ms_instance != null && ms_instance.m_currentStep != null)
		{
			ms_instance.m_currentStep.AnyButtonClicked( theButtonObject );
		}
	}
	
	/// <summary>
	/// True while a step runs or during the overlap-prevention frames after one ends.
	/// </summary>
	public static bool IsInControl()
    {
		return ((ms_instance.m_currentStep != null) || ms_instance.IsOverlapPreventionActive());
	}

    public bool IsOverlapPreventionActive()
    {
        return m_frameCountdownForOverlapPrevention > 0;
    }

    public bool ShouldEndMatchOnPointsScored()
    {
        if (m_currentScript != null && m_currentScript.EndMatchWhenPointsScored)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The three overloads share the same guard and pass NONE or a null athlete for the arguments
    /// they omit.
    /// </summary>
    public void CheckNufTrigger()
    {
        if (m_currentStep != null || CurrentScript == null)
        {
            return; // Ignore trigger events when a tutorial is already running
        }

        CurrentScript.CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent.NONE, null);
    }
    public void CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent specialEvent)
    {
        if (m_currentStep != null || CurrentScript == null)
        {
            return; // Ignore trigger events when a tutorial is already running
        }

        CurrentScript.CheckNufTrigger(specialEvent, null);
    }
    public void CheckNufTrigger( NufScriptMatch.MatchNufSpecialEvent specialEvent, MatchAthleteCard targetAthlete )
    {
        if (m_currentStep != null || CurrentScript == null)
        {
            return; // Ignore trigger events when a tutorial is already running
        }

        CurrentScript.CheckNufTrigger(specialEvent, targetAthlete);
    }
    
    public void ContextualNufNewPlayBegins()
    {
        if (m_contextualScriptContainer != null)
        {
            m_contextualScriptContainer.ContextualNufNewPlayBegins();
        }
    }
    
    public void NoteContextualNufUpdated()
    {
        m_contextualNufWasUpdated = true;
    }

	/// <summary>
	/// Setting a non-null script discards any contextual script and deactivates its object; setting
	/// null leaves the contextual container in place.
	/// </summary>
	public void SetCurrentScript(NufScriptMatch theScript)
    {
		Log.Debug( "SetCurrentScript " + theScript );
		m_currentScript = theScript;

        if (m_currentScript != null && m_contextualScriptContainer != null)
        {
            m_contextualScriptContainer.gameObject.SetActive(false);
            m_contextualScriptContainer = null;
        }
	}
	
	public void SetCurrentStep(NufStepMatch theStep)
    {
		m_currentStep = theStep;

		// A null step always unpauses match time; otherwise the step's FreezeTimeWhileActive flag
		// decides.
		MatchFlowManager.Instance.SetTimePausedForNuf( theStep == null ? false : theStep.FreezeTimeWhileActive );
	}

    /// <summary>
    /// Any previous contextual object is deactivated first, but the new script is adopted only when
    /// no current script exists; otherwise the call only deactivates the previous one.
    /// </summary>
    public void SetContextualNufScript(NufScriptMatch theScript)
    {
        Log.Debug("SetContextualNufScript " + theScript);

        if (m_contextualScriptContainer != null)
        {
            m_contextualScriptContainer.gameObject.SetActive(false);
        }

        if (m_currentScript == null)
        {
		    m_currentScript = theScript;
            m_contextualScriptContainer = theScript;
            m_contextualScriptContainer.gameObject.SetActive(true);
        }
    }

	public void SetupMatchForNufScript()
    {
        if (CurrentScript == null)
        {
            return;
        }
	}
	
	// Call this any time you want a step to be completed from another component.
	public void CompleteCurrentStep()
    {
        // NextOnClick is evaluated first, so it runs even when no script or step exists; the step
        // ends only if it returns true.
        if (TalkingHead.NextOnClick() && CurrentScript != null && CurrentStep != null)
        {
            m_endStepOnNextFrame = true;
        }
	}

    void EndCurrentStep()
    {
        m_frameCountdownForOverlapPrevention = 2; // Next two frames will not allow the next Nuf step to start since their buttons are otherwise setup to fire in the same frame
        CurrentStep.EndStep();
        // The step ends before the script advances, and the trigger check with
        // PreviousNufStepJustFinished runs only after advancing.
        CurrentScript.MoveOntoNextStep();
        CurrentScript.CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent.PreviousNufStepJustFinished, null);
    }

    /// <summary>
    /// An earlier exclusion is undone first, which also hides the finger, so this leaves just one
    /// Touchable enabled. The search covers every Touchable under this object's root, and
    /// already-disabled ones are skipped so re-enabling later won't turn on controls disabled
    /// elsewhere.
    /// </summary>
    public void DisableAllTouchablesExcept(Touchable theTouchable)
    {
        if (m_disabledTouchables != null)
        {
            ReenableButtonsAndTurnOffFinger();
        }
        if (m_disabledTouchables == null)
        {
            m_disabledTouchables = new List<Touchable>();

            Touchable[] allTouchables = gameObject.transform.root.gameObject.GetComponentsInChildren<Touchable>();
            foreach (Touchable theTouchable2 in allTouchables)
            {
                if (theTouchable2.enabled && theTouchable2 != theTouchable)
                {
                    m_disabledTouchables.Add(theTouchable2);
                    theTouchable2.enabled = false;
                }
            }
        }
    }

    public void SetFingerLocation(GameObject FingerLocation)
    {
        // A null location hides the finger; otherwise the finger copies the target's world
        // position and rotation.
        NufFinger.SetActive(FingerLocation != null);
        if (FingerLocation != null)
        {
            NufFinger.transform.position = FingerLocation.transform.position;
            NufFinger.transform.eulerAngles = FingerLocation.transform.eulerAngles;
        }
    }

    public void ReenableButtonsAndTurnOffFinger()
    {
        // An empty list is treated like no list: it is reset to null and the finger is left as it
        // is.
        if (m_disabledTouchables == null || m_disabledTouchables.Count == 0)
        {
            m_disabledTouchables = null;
            return;
        }
        for (int theIndex = 0; theIndex < m_disabledTouchables.Count; theIndex++)
        {
            m_disabledTouchables[theIndex].enabled = true;
        }
        m_disabledTouchables.Clear();
        m_disabledTouchables = null;

        if (NufFinger.activeSelf)
        {
            SetFingerLocation(null);
        }
    }
}
