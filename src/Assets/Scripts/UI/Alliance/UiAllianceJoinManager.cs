/*
 * Drives the alliance join screen. On start it plays the office ambiance music, fills the
 * pending-applications label, starts a coroutine that fetches the user's alliance message when
 * none is cached, and subscribes to swipes for navigation. That coroutine waits until no scene
 * load is in progress before it opens the status popup. QuickJoinPressed logs a funnel event and
 * runs the quick-join request. On success it moves to the joined popup and connects chat, or, if
 * the user is still not in an alliance, records the attempt and moves to the none-found popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CF.Online;
using MelriLor;
using System.Collections.Generic;

public class UiAllianceJoinManager : MonoBehaviour
{
    public LocaliseText ApplicationsPendingText;

    void Start()
    {
        AppManager.AudioManager.PlayMusic("UI_office_ambiance_loop", true);
        if (ApplicationsPendingText != null)
        {
            // The listener formats the label again whenever localisation changes, and the direct
            // call fills it now instead of waiting for the first event.
            ApplicationsPendingText.OnLocalise.AddListener(OnApplicationsPendingLocalised);
            OnApplicationsPendingLocalised();
        }

        this.StartCoroutine(SyncAllianceState());

        // The swipe event is reached through the type, so this subscription outlives the object
        // unless OnDestroy removes it.
        SwipeDetector.OnSwipeDetected += OnSwipeDetected;
    }

    void OnDestroy()
    {
        SwipeDetector.OnSwipeDetected -= OnSwipeDetected;
    }

    /// <summary>
    /// A left swipe goes to Campus and a right swipe goes to RecruitScreen; any other direction is
    /// ignored. The handler unsubscribes before changing scene so further swipes during the
    /// transition cannot start a second change.
    /// </summary>
    void OnSwipeDetected(SwipeDetector.SwipeDirection swipe)
    {
        if(swipe == SwipeDetector.SwipeDirection.Left)
        {
            SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

            // A UiChangeSceneButton is added at runtime so the swipe reuses the same scene-change
            // path as a pressed button.
            UiChangeSceneButton sceneChanger = gameObject.AddComponent<UiChangeSceneButton>();
            sceneChanger.TargetScene = "Campus";
            sceneChanger.ButtonPressed();
            return;
        }

        if (swipe == SwipeDetector.SwipeDirection.Right)
        {
            SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

            UiChangeSceneButton sceneChanger = gameObject.AddComponent<UiChangeSceneButton>();
            sceneChanger.TargetScene = "RecruitScreen";
            sceneChanger.ButtonPressed();
            return;
        }
    }

    IEnumerator SyncAllianceState()
    {
        // Waits one frame before reading alliance state.
        yield return 0;

        // try quickly finding out if player has a pending alliance message, and if so, show it
        if (AppManager.AllianceManager.CurrentAllianceMessage == null)
        {
            // The request is sent only when no message is cached. The check below reads the
            // manager again rather than anything returned by the request.
            AutoRetryRequestHandler getMessage = new AutoRetryRequestHandler(new GetUserAllianceMessageRequest());
            yield return getMessage.Run();
        }

        if (AppManager.AllianceManager.CurrentAllianceMessage != null)
        {
            UiTransitionManager tm = AppManager.TransitionManager;
            // Polls once per frame until the current transition load finishes, so the popup is not
            // opened during a load.
            while (tm.LoadInProgress)
            {
                yield return 0;
            }
            AppManager.TransitionManager.ShowPopup("AllianceStatusPopup");
        }
    }

    public void QuickJoinPressed()
    {
        AppManager.TrackingManager.LogAllianceJoinFunnelEvent(AllianceJoinFunnelStep.JoinAllianceAttempt);
        this.StartCoroutine(QuickJoinFlow());
    }

    IEnumerator QuickJoinFlow()
    {
        AllianceQuickJoinRequest joinRequest = new AllianceQuickJoinRequest();
        AutoRetryRequestHandler request = new AutoRetryRequestHandler(joinRequest);
        yield return this.StartCoroutine(request.Run());
        // If the request fails, nothing else happens and the screen stays as it is.
        if (request.IsSuccessful)
        {
            UiChangeSceneButton changeSceneButton = gameObject.AddComponent<UiChangeSceneButton>();

            // UserInAlliance is read after the request completes, so it decides whether a match
            // was found.
            if (AppManager.AllianceManager.UserInAlliance)
            {
                changeSceneButton.TargetScene = "AllianceJoinedPopup";
                AppManager.ChatManager.Connect();
            }
            else
            {
                AppManager.AllianceManager.QuickJoinAttempted = true;
                changeSceneButton.TargetScene = "AllianceNoneFoundPopup";
            }

            changeSceneButton.ButtonPressed();
        }
    }

    void OnApplicationsPendingLocalised()
    {
        if (ApplicationsPendingText != null)
        {
            // The localised string is used as a format pattern with NumApplications as argument
            // {0}, so a pattern "{0} pending" with 3 applications shows "3 pending".
            ApplicationsPendingText.OverrideText = string.Format(ApplicationsPendingText.LocalisedText, AppManager.AllianceManager.NumApplications);
        }
    }
}
