/*
 * Alliance hub with chat, members and rewards tabs. Start caches the UINotify badges under the
 * chat and rewards tabs, updates them, and subscribes to swipes. It then chooses a tab: chat after
 * a match against a friendly opponent (resetting the match meta first), otherwise the tab stored
 * in AppState. With no stored tab it picks rewards when results are ready, else members. Each tab
 * handler marks its tab selected, shows only its screen, stores the choice in AppState and calls
 * Refresh. Refresh sets the badges from ready results and new chat messages and updates the HUD
 * navigation badges. While the component is enabled, result refreshes and received messages also
 * trigger Refresh.
 */
using CF.Online;
using MelriLor;
using UnityEngine;

public class UiAllianceOverviewManager : MonoBehaviour
{
    public UiChangeSceneButton InfoSceneChangeButton;

    public UITab ChatTab;
    public UITab MembersTab;
    public UITab RewardsTab;

    public GameObject ChatScreen;
    public UiAllianceProfileManager MembersScreen;
    public GameObject RewardsScreen;

    /// <summary>
    /// Badge components cached in Start; they are null when the matching tab is not assigned.
    /// </summary>
    private UINotify[] RewardsTabNotifications;
    private UINotify[] ChatTabNotifications;

    void Start()
    {
        AppManager.AudioManager.PlayMusic("UI_office_ambiance_loop", true);
        if (RewardsTab != null)
        {
            // Including inactive children finds badges that are currently hidden.
            RewardsTabNotifications = RewardsTab.GetComponentsInChildren<UINotify>(/*include inactive*/true);
        }
        if (ChatTab != null)
        {
            ChatTabNotifications = ChatTab.GetComponentsInChildren<UINotify>(true);
        }

        Refresh();

        SwipeDetector.OnSwipeDetected += OnSwipeDetected;

        if(AppManager.CurrentMatchMeta.IsFriendlyOpponent)
        {
            AppManager.CurrentMatchMeta.Reset();
            OnChatTabPressed();
        }
        else
        {
            switch (AppManager.AppState.AllianceHubTab)
            {
                case AppState.AllianceHubTabs.Members:
                    {
                        OnMembersTabPressed();
                    }
                    break;
                case AppState.AllianceHubTabs.Chat:
                    {
                        OnChatTabPressed();
                    }
                    break;
                case AppState.AllianceHubTabs.Rewards:
                    {
                        OnRewardTabPressed();
                    }
                    break;
                // Any stored value other than the three named tabs falls through to here.
                default:
                    {
                        if (AppManager.AllianceMultiplayerManager.ResultReady)
                        {
                            OnRewardTabPressed();

                        }
                        else
                        {
                            OnMembersTabPressed();
                        }
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// Subscribing in OnEnable and removing in OnDisable keeps Refresh off these events while the
    /// hub is disabled.
    /// </summary>
    void OnEnable()
    {
        AppManager.AllianceMultiplayerManager.OnResultsRefreshed += Refresh;
        ChatManager.MessagesReceivedEvent += Refresh;
    }

    void OnDisable()
    {
        AppManager.AllianceMultiplayerManager.OnResultsRefreshed -= Refresh;
        ChatManager.MessagesReceivedEvent -= Refresh;
    }

    void OnDestroy()
    {
        SwipeDetector.OnSwipeDetected -= OnSwipeDetected;
    }

    /// <summary>
    /// true calls ShowAlert on every badge in the array, false hides every badge.
    /// </summary>
    void ShowNotifications(UINotify[] toShow, bool shouldShow)
    {
        foreach(UINotify not in toShow)
        {
            if(shouldShow)
            {
                not.ShowAlert();
            }
            else
            {
                not.Hide();
            }
        }
    }

    void Refresh()
    {
        ShowNotifications(RewardsTabNotifications, AppManager.AllianceMultiplayerManager.ResultReady);
        ShowNotifications(ChatTabNotifications, AppManager.ChatManager.HasNewMessage);

        AppManager.HUD.NavigationTabs.RefreshNotifications();
    }

    /// <summary>
    /// Same mapping as the join screen: left goes to Campus, right goes to RecruitScreen, and the
    /// handler unsubscribes first so one swipe changes scene only once.
    /// </summary>
    void OnSwipeDetected(SwipeDetector.SwipeDirection swipe)
    {
        if (swipe == SwipeDetector.SwipeDirection.Left)
        {
            SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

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

    void OnSceneRegainedFocus()
    {
        // Only a visible members screen is told to refresh; the badges are refreshed in every
        // case.
        if(MembersScreen.isActiveAndEnabled)
        {
            MembersScreen.OnSceneRegainedFocus();
        }
        Refresh();
    }

    public void OnInfoPressed()
    {
        // The info scene is pointed at the user's own alliance before it opens.
        AppManager.AllianceManager.SelectedAlliance = AppManager.AllianceManager.Alliance;
        InfoSceneChangeButton.ButtonPressed();
    }

    public void OnMembersTabPressed()
    {
        MembersTab.Selected = true;
        ChatTab.Selected = false;
        RewardsTab.Selected = false;
        ChatScreen.SetVisible(false);
        RewardsScreen.SetVisible(false);
        MembersScreen.SetVisible(true);

        AppManager.AppState.AllianceHubTab = AppState.AllianceHubTabs.Members;
        Refresh();
    }

    public void OnChatTabPressed()
    {
        MembersTab.Selected = false;
        ChatTab.Selected = true;
        RewardsTab.Selected = false;
        MembersScreen.SetVisible(false);
        RewardsScreen.SetVisible(false);
        ChatScreen.SetVisible(true);
        ShowNotifications(ChatTabNotifications, AppManager.ChatManager.HasNewMessage);

        AppManager.AppState.AllianceHubTab = AppState.AllianceHubTabs.Chat;
        Refresh();
    }

    public void OnRewardTabPressed()
    {
        MembersTab.Selected = false;
        ChatTab.Selected = false;
        RewardsTab.Selected = true;
        MembersScreen.SetVisible(false);
        ChatScreen.SetVisible(false);
        RewardsScreen.SetVisible(true);

        AppManager.AppState.AllianceHubTab = AppState.AllianceHubTabs.Rewards;
        Refresh();
    }
}
