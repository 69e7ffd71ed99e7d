/*
 * Play hub screen with three tabs: campaign, knockout and tournament. Start records itself as the
 * static instance and picks a tab from NUF progress, the last match's type and the previous
 * screen, with later rules winning. It then plays that tab's intro and starts listening for
 * swipes, which leave for the manage screen or the campus. Each Intro method stores the tab, locks
 * all three tab buttons, marks only its own tab populator as selected and sets the animator flags.
 * The matching Show...Content method shows that tab's content and unlocks the other two buttons.
 * The Show...Tab methods run both steps and fire the ChangeTab trigger.
 */
using MelriLor.PikPikData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UiPlayHubManager : MonoBehaviour, IAndroidBackButtonListener
{
    // Instance variables
    public Animator Animator = null;

    [Header("Campaign")]
    public Button           CampaignTabButton           = null;
    public UiCampaignPopulator  CampaignUI                  = null;

    [Header("Knockout")]
    public Button           KnockoutTabButton           = null;
    public UiDailyBracketManager    DailyBracketUI              = null;
    public GameObject       DailyKnockoutParent         = null;

    [Header("Tournament")]
    public Button           TournamentTabButton         = null;
    public UiStadiumManager StadiumUI                   = null;
    public GameObject       TournamentParent            = null;

    [Header("NUF")]
    public DailyKnockoutContextualNuf DailyKnockoutNufStep;
    public UiSecondMatchNufGuider SecondMatchNufGuider;
    public UiMakeLegendNufGuider MakeLegendNufGuider;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so Instance is null before the hub has started and
    /// after it is destroyed.
    /// </summary>
    private static UiPlayHubManager ms_instance                 = null;

    //--------------------------------------------------------------------------------------
    public static UiPlayHubManager Instance
    {
        get { return ms_instance; }
    }

    //--------------------------------------------------------------------------------------
    void Start()
    {
        ms_instance = this;
        AppManager.SFXPool.PlayBandPractiseSFX(false);

        // Any NUF step other than -1, up to 8, forces the campaign tab, though the match and
        // previous-screen checks below can still override it.
        if (AppManager.User.NufStep != -1 && AppManager.User.NufStep <= 8)
        {
            AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Campaign;
        }

        if (AppManager.User.NufStep == 1)
        {
            AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.PlayMenuForFirstCampaignMatch);
        }
        else if (AppManager.User.NufStep == 8)
        {
            AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.PlayMenuForSecondBracketMatch);
        }

        // What the user missed while away (a recruit whose answer never reached the app) is told on the hub
        AppManager.GenericAlertManager.ShowPendingAlerts();

        // Returning from a match reopens the tab of that match's type; other match types leave the
        // stored tab unchanged.
        if (AppManager.CurrentMatchMeta != null)
        {
            switch (AppManager.CurrentMatchMeta.MatchType)
            {
                case MatchType.Campaign:
                    AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Campaign;
                    break;
                case MatchType.Knockout:
                    AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Knockout;
                    break;
                case MatchType.Tournament:
                    AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Tournament;
                    break;
            }
        }

        // Coming back from the ChallengeRivals screen overrides every earlier choice and opens the
        // tournament tab.
        if (AppManager.TransitionManager.PreviousScreen == "ChallengeRivals")
        {
            AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Tournament;
        }

        switch (AppManager.AppState.PlayHubTab)
        {
            case AppState.PlayHubTabs.Campaign:
                IntroCampaignTab();
                break;
            case AppState.PlayHubTabs.Knockout:
                IntroDailyKnockoutTab();
                break;
            case AppState.PlayHubTabs.Tournament:
                IntroTournamentTab();
                break;
            // A tab value that matches no case falls back to the tournament intro.
            default:
                IntroTournamentTab();
                break;
        }
        // OnDestroy removes this subscription, so a destroyed hub no longer receives swipes.
        SwipeDetector.OnSwipeDetected += OnSwipeDetected;
    }

    private void OnDestroy()
    {
        ms_instance = null;
        SwipeDetector.OnSwipeDetected -= OnSwipeDetected;
    }

    //--------------------------------------------------------------------------------------
    private void OnSwipeDetected(SwipeDetector.SwipeDirection swipe)
    {
        if (swipe == SwipeDetector.SwipeDirection.Left)
        {
            // The handler unsubscribes before changing scene, so further swipes during the
            // transition cannot start a second change.
            SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

            // A scene-change button component is added at runtime and pressed, so the swipe reuses
            // the same scene change as a button press.
            UiChangeSceneButton button = gameObject.AddComponent<UiChangeSceneButton>();
            button.TargetScene = "ManageScreen";
            button.ButtonPressed();
        }
        else if (swipe == SwipeDetector.SwipeDirection.Right)
        {
            SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

            UiChangeSceneButton button = gameObject.AddComponent<UiChangeSceneButton>();
            button.TargetScene = "Campus";
            button.ButtonPressed();
        }
    }

    //--------------------------------------------------------------------------------------
    // BUTTON CALLBACKS
    //--------------------------------------------------------------------------------------
    public void IntroDailyKnockoutTab()
    {
        AppManager.AppState.PlayHubTab       = AppState.PlayHubTabs.Knockout;

        // All three buttons stay locked until ShowKnockoutContent unlocks campaign and tournament,
        // which leaves the active tab's button disabled.
        KnockoutTabButton.interactable          = false;
        TournamentTabButton.interactable        = false;
        CampaignTabButton.interactable          = false;

        CampaignUI.TabPopulator.Selected        = false;
        StadiumUI.TabPopulator.Selected         = false;
        DailyBracketUI.TabPopulator.Selected    = true;
        DailyBracketUI.OnEnter();

        DailyKnockoutNufStep.Show();

        // The four animator bools are set together so that only one tab flag is true at a time.
        Animator.SetBool("Exit", false);
        Animator.SetBool("CampaignTab", false);
        Animator.SetBool("TournamentTab", false);
        Animator.SetBool("KnockoutTab", true);

        AppManager.AudioManager.PlayMusic("Menu_2_Winefred", true);
    }

    public void ShowDailyKnockoutTab()
    {
        // Switching to knockout works only after the NUF is finished (step below 0); during the
        // NUF the call does nothing.
        if (AppManager.User.NufStep < 0)
        {
            IntroDailyKnockoutTab();
            ShowKnockoutContent();
            Animator.SetTrigger("ChangeTab");
        }
    }

    public void IntroTournamentTab()
    {
        AppManager.TrackingManager.LogTournamentJoinFunnelEvent(TournamentJoinFunnelStep.GoneToTournamentTab);

        AppManager.AppState.PlayHubTab       = AppState.PlayHubTabs.Tournament;

        KnockoutTabButton.interactable          = false;
        TournamentTabButton.interactable        = false;
        CampaignTabButton.interactable          = false;

        CampaignUI.TabPopulator.Selected        = false;
        DailyBracketUI.TabPopulator.Selected    = false;
        StadiumUI.TabPopulator.Selected         = true;
        StadiumUI.OnEnter();

        Animator.SetBool("Exit", false);
        Animator.SetBool("CampaignTab", false);
        Animator.SetBool("KnockoutTab", false);
        Animator.SetBool("TournamentTab", true);

        AppManager.AudioManager.PlayMusic("Menu_2_Winefred", true);
    }

    public void ShowTournamentTab()
    {
        // The same NUF gate as the knockout tab applies: before the NUF ends, the tournament tab
        // cannot be opened from here.
        if (AppManager.User.NufStep < 0)
        {
            IntroTournamentTab();
            ShowTournamentContent();
            Animator.SetTrigger("ChangeTab");
        }
    }

    public void IntroCampaignTab()
    {
        AppManager.AppState.PlayHubTab       = AppState.PlayHubTabs.Campaign;

        KnockoutTabButton.interactable          = false;
        TournamentTabButton.interactable        = false;
        CampaignTabButton.interactable          = false;

        DailyBracketUI.TabPopulator.Selected    = false;
        StadiumUI.TabPopulator.Selected         = false;
        CampaignUI.TabPopulator.Selected        = true;
        CampaignUI.OnEnter();

        if (Animator != null)
        {
            Animator.SetBool("Exit", false);
            Animator.SetBool("KnockoutTab", false);
            Animator.SetBool("TournamentTab", false);
            Animator.SetBool("CampaignTab", true);
        }

        // Campaign music is queued through the campaign UI, while the other two intros play the
        // menu track directly.
        CampaignUI.QueueCampaignMusicLogic(true);
    }

    /// <summary>
    /// Unlike the knockout and tournament versions, this has no NUF check, so the campaign tab can
    /// always be reopened.
    /// </summary>
    public void ShowCampaignTab()
    {
        IntroCampaignTab();
        ShowCampaignContent();
        Animator.SetTrigger("ChangeTab");
    }

    //--------------------------------------------------------------------------------------
    public void ShowKnockoutContent()
    {
        // The campaign UI is told it is inactive before the knockout and tournament parents
        // switch.
        CampaignUI.OnTabBecomesActive(false);

        DailyKnockoutParent.Show();
        TournamentParent.Hide();

        CampaignTabButton.interactable      = true;
        TournamentTabButton.interactable    = true;

        // Only the knockout content asks its bracket UI to refresh its display state.
        DailyBracketUI.ShowState();
    }

    public void ShowTournamentContent()
    {
        CampaignUI.OnTabBecomesActive(false);

        TournamentParent.Show();
        DailyKnockoutParent.Hide();

        CampaignTabButton.interactable     = true;
        KnockoutTabButton.interactable     = true;
    }

    public void ShowCampaignContent()
    {
        CampaignUI.OnTabBecomesActive(true);

        DailyKnockoutParent.Hide();
        TournamentParent.Hide();

        KnockoutTabButton.interactable     = true;
        TournamentTabButton.interactable   = true;
    }

    //--------------------------------------------------------------------------------------

    public void OnBackButtonPressed()
    {
        // Back moves from tournament to knockout, from knockout to campaign, and from campaign or
        // any other tab to the campus. During the NUF, back on the tournament tab does nothing,
        // because ShowDailyKnockoutTab is gated.
        switch (AppManager.AppState.PlayHubTab)
        {
            case AppState.PlayHubTabs.Tournament:
                ShowDailyKnockoutTab();
                break;
            case AppState.PlayHubTabs.Knockout:
                ShowCampaignTab();
                break;
            default:
                StartCoroutine(UiAndroidBackButtonManager.BackToScene("Campus"));
                break;
        }
    }
}
