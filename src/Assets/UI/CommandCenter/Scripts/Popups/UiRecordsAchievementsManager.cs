/*
 * Switches a popup between a records panel and an achievements panel, and keeps the achievement
 * alert badges in step with the achievement manager. On enable it subscribes to tier-completion
 * events, refreshes the badges and reopens the tab last saved in the shared app state. Each tab
 * handler deselects and hides the other side before showing its own, then saves the choice back to
 * that state.
 */
using UnityEngine;

public class UiRecordsAchievementsManager : MonoBehaviour
{
    public UITab RecordsTab;
    public UITab AchievementsTab;

    public GameObject Records;
    public GameObject Achievements;

    public UINotify DefaultAchievementNotification;
    public UINotify SelectedAchievementNotification;

    void OnEnable()
    {
        // Subscribing while enabled means any tier completed during that time re-runs the badge
        // refresh.
        AppManager.AchievementManager.AchievementTierCompleted += RefreshAchievementNotification;
        RefreshAchievementNotification();
        if (AppManager.AppState.RecordAchievementTab == AppState.RecordAchievementTabs.Achievements)
        {
            OnAchievementsTabPressed();
        }
        else
        {
            OnRecordsTabPressed();
        }
    }

    void OnDisable()
    {
        // Mirrors the subscription in OnEnable so that a disabled popup gets no refresh calls.
        AppManager.AchievementManager.AchievementTierCompleted -= RefreshAchievementNotification;
    }

    public void OnRecordsTabPressed()
    {
        AchievementsTab.Selected = false;
        Achievements.Hide();

        RecordsTab.Selected = true;
        Records.Show();

        AppManager.AppState.RecordAchievementTab = AppState.RecordAchievementTabs.Records;
    }

    public void OnAchievementsTabPressed()
    {
        RecordsTab.Selected = false;
        Records.Hide();

        AchievementsTab.Selected = true;
        Achievements.Show();

        AppManager.AppState.RecordAchievementTab = AppState.RecordAchievementTabs.Achievements;
    }

    void RefreshAchievementNotification()
    {
        if (AppManager.AchievementManager.HasCompleteAchievement)
        {
            DefaultAchievementNotification.ShowAlert();
            SelectedAchievementNotification.ShowAlert();
        }
        else
        {
            DefaultAchievementNotification.Hide();
            SelectedAchievementNotification.Hide();

            // The navigation tabs are asked to refresh their notifications only on this clearing
            // path.
            AppManager.HUD.NavigationTabs.RefreshNotifications();
        }
    }
}
