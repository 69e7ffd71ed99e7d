/*
 * Runs a one-time tutorial step on the athlete selection screen that points the player to an
 * athlete who beats the equipped one in every stat. After waiting a frame, it compares the athlete
 * at the current position with the whole collection for that position. When a strictly better one
 * exists, SetHooks disables swiping and routes the back button and HUD cover to StartNuf. StartNuf
 * moves that athlete to the top of the list and locks scrolling. Tapping the first allowed button
 * runs OnFinished, which sets context flag 15, sends a PushContextualNufRequest and removes every
 * hook.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using CF.Online;

public class UiBetterUnequippedAthleteNufStep : UiNufStepController {
    [SerializeField]
    private Touchable m_hudCoverButton;
    [SerializeField]
    private UiAthleteSelectionManager m_uiAthleteSelectionManager;
    [SerializeField]
    private Button m_backButton;

    private ScrollRect m_athleteScroll;
    
    private bool m_isNufInProgress = false;
    private AthleteInstance m_allStatsBetterOne;

    private void Start() {
        // The step starts only when flag 15 is unset and NufStep is negative; otherwise no handler
        // is registered and the step stays dormant.
        if(!AppManager.User.ContextNUF[15] && AppManager.User.NufStep < 0) {
            SwipeDetector.OnSwipeDetected += OnSwipeDetected;
            StartCoroutine(InitAfterOneFrame());
        }
    }

    private void OnDestroy() {
        m_uiAthleteSelectionManager.OnAthleteSwapped -= AthleteSwapped;
        m_uiAthleteSelectionManager.EnableSwipe = true;
        // Unsubscribing from the static swipe event stops it from calling into this destroyed
        // component.
        SwipeDetector.OnSwipeDetected -= OnSwipeDetected;
    }

    private void StartNuf() {
        if (m_isNufInProgress || m_allStatsBetterOne == null)
            return;

        var button = allowedButtons[0].GetComponent<Button>();
        button.onClick.AddListener(OnFinished);

        int index = m_uiAthleteSelectionManager.GetAthleteIndexInList(m_allStatsBetterOne);
        // An athlete missing from the displayed list leaves the step unstarted and not in
        // progress.
        if (index < 0)
            return;

        m_uiAthleteSelectionManager.SwapIndexInList(0, index);
        m_uiAthleteSelectionManager.AthleteListParent.JumpToIndex(0);
        m_athleteScroll.enabled = false;

        m_isNufInProgress = true;
        Activate();
    }

    private void OnFinished() {
        HideNufFinger();
        EnableButtons();
        m_athleteScroll.enabled = true;
        m_isNufInProgress = false;
        // Setting flag 15 makes Start skip the step next time.
        AppManager.User.ContextNUF[15] = true;

        PushContextualNufRequest request = new PushContextualNufRequest();
        StartCoroutine(request.Run());
        SwipeDetector.OnSwipeDetected -= OnSwipeDetected;
        m_uiAthleteSelectionManager.OnAthleteSwapped -= AthleteSwapped;
        FreeHooks();
    }

    private void AthleteSwapped(AthleteInstance newEquippedAthlete) {
        if (IsThereAnAthleteWithAllStatsBetter(newEquippedAthlete, out m_allStatsBetterOne)) {
            SetHooks();
        }
        else {
            FreeHooks();
        }
    }

    private void SetHooks() {
        m_hudCoverButton.enabled = true;
        m_uiAthleteSelectionManager.EnableSwipe = false;

        // Only inspector-assigned listeners are switched off, so while hooked the back button's
        // persistent actions are suppressed and StartNuf runs instead; FreeHooks sets them back to
        // RuntimeOnly.
        for (int i = 0; i < m_backButton.onClick.GetPersistentEventCount(); i++) {
            m_backButton.onClick.SetPersistentListenerState(i, UnityEventCallState.Off);
        }

        m_backButton.onClick.AddListener(StartNuf);
    }

    private void FreeHooks() {
        m_hudCoverButton.enabled = false;
        m_uiAthleteSelectionManager.EnableSwipe = true;
        m_backButton.onClick.RemoveListener(StartNuf);

        for (int i = 0; i < m_backButton.onClick.GetPersistentEventCount(); i++) {
            m_backButton.onClick.SetPersistentListenerState(i, UnityEventCallState.RuntimeOnly);
        }
    }

    private void OnSwipeDetected(SwipeDetector.SwipeDirection direction) {
        if (direction == SwipeDetector.SwipeDirection.Right || direction == SwipeDetector.SwipeDirection.Left) {
            // If swipe is still enabled, no hooks are set, so the new selection is rechecked a
            // frame later; with hooks set, a swipe attempt starts the step instead.
            if (m_uiAthleteSelectionManager.EnableSwipe) {
                StartCoroutine(InitAfterOneFrame());
            }
            else if (!m_isNufInProgress) {
                StartNuf();
            }
        }
    }

    private IEnumerator InitAfterOneFrame() {
        yield return null;
        // Removing before adding keeps a single subscription even when this coroutine reruns after
        // each horizontal swipe; the cover button's StartNuf listener is handled the same way.
        m_uiAthleteSelectionManager.OnAthleteSwapped -= AthleteSwapped;
        m_uiAthleteSelectionManager.OnAthleteSwapped += AthleteSwapped;
        m_athleteScroll = m_uiAthleteSelectionManager.AthleteListParent.GetComponentInParent<ScrollRect>();
        m_hudCoverButton.GetComponent<Button>().onClick.RemoveListener(StartNuf);
        m_hudCoverButton.GetComponent<Button>().onClick.AddListener(StartNuf);

        m_hudCoverButton.enabled = false;

        var currentSelectedAthlete = AppManager.User.Team.GetAthlete(m_uiAthleteSelectionManager.CurrentPosition);

        if (IsThereAnAthleteWithAllStatsBetter(currentSelectedAthlete, out m_allStatsBetterOne)) {
            SetHooks();
        }
    }

    private bool IsThereAnAthleteWithAllStatsBetter(AthleteInstance comparedTo, out AthleteInstance allStatsBetterOne) {
        allStatsBetterOne = null;
        var allAthletes = AppManager.User.AthleteCollection;
        List<AthleteInstance> athletes = new List<AthleteInstance>();
        allAthletes.GetAthletesByPosition(ref athletes, m_uiAthleteSelectionManager.CurrentPosition, -1);

        for (int i = 0; i < athletes.Count; i++) {
            // All four stats must be strictly greater, so ties fail. Against 50/60/40/70, a
            // candidate at 51/61/41/70 is rejected on LongPass, and comparedTo can never match
            // itself. The first match in list order wins.
            if (athletes[i].OutsideRun > comparedTo.OutsideRun &&
                athletes[i].InsideRun > comparedTo.InsideRun &&
                athletes[i].ShortPass > comparedTo.ShortPass &&
                athletes[i].LongPass > comparedTo.LongPass) {
                allStatsBetterOne = athletes[i];
                return true;
            }
        }

        return false;
    }
}
