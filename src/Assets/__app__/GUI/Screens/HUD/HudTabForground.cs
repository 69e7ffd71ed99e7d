/*
 * Drives the five HUD navigation tabs: which tab shows its selected graphic, which buttons can be
 * pressed and which notification badges appear. Awake copies each tab's default and selected
 * transforms into two five-slot arrays in the order Play, Manage, Recruit, Alliance, Campus;
 * SetTab later loops over these arrays. OnEnable applies the configured tab. RefreshNotifications
 * rebuilds every badge from the app's managers. The button and badge toggles come in pairs: a
 * disable or hide call is undone by EnableFrameButtons or RestoreFrameNotifications.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HudTabForground : MonoBehaviour
{
    #region Nested Data

    /// <summary>
    /// One tab's button, its two graphics and the badge on each graphic; every method here gives
    /// both badges the same state.
    /// </summary>
    [Serializable]
    public struct HUDTabConfig
    {
        public Button Button;
        public Transform DefaultTab;
        public Transform SelectedTab;
        public UINotify DefaultNotification;
        public UINotify SelectedNotification;
    }

    #endregion

    #region Public Attributes
    public HudTabForground.HUDTabConfig Play;
    public HudTabForground.HUDTabConfig Manage;
    public HudTabForground.HUDTabConfig Recruit;
    public HudTabForground.HUDTabConfig Alliance;
    public HudTabForground.HUDTabConfig Campus;

    /// <summary>
    /// Tab applied on each enable; None leaves the tabs as they are.
    /// </summary>
    public UiHUDManager.ForgroundTab ForgroundOnEnable = UiHUDManager.ForgroundTab.None;

    private Transform[] m_selectedTabs;
    private Transform[] m_defaultTabs;

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        // The arrays are filled here because Awake runs before OnEnable, which calls SetTab and
        // needs all five entries.
        m_selectedTabs = new Transform[5];
        m_defaultTabs = new Transform[5];

        m_defaultTabs[0] = Play.DefaultTab;
        m_selectedTabs[0] = Play.SelectedTab;

        m_defaultTabs[1] = Manage.DefaultTab;
        m_selectedTabs[1] = Manage.SelectedTab;

        m_defaultTabs[2] = Recruit.DefaultTab;
        m_selectedTabs[2] = Recruit.SelectedTab;

        m_defaultTabs[3] = Alliance.DefaultTab;
        m_selectedTabs[3] = Alliance.SelectedTab;

        m_defaultTabs[4] = Campus.DefaultTab;
        m_selectedTabs[4] = Campus.SelectedTab;
    }

    void OnEnable()
    {
        SetTab( ForgroundOnEnable );
    }

    #endregion

     #region Public Methods
    /// <summary>
    /// The parameter shadows the field of the same name, so callers choose the tab and the field is
    /// used only by OnEnable. None returns before anything changes.
    /// </summary>
    public void SetTab( UiHUDManager.ForgroundTab ForgroundOnEnable )
    {
        if ( ForgroundOnEnable == UiHUDManager.ForgroundTab.None )
            return;

        // Every tab is reset to its default graphic, then the requested tab gets its selected
        // graphic. A value that matches none of the five cases leaves every tab unselected.
        for ( int i = 0; i < 5; i++ )
        {
            m_defaultTabs[i].Show();
            m_selectedTabs[i].Hide();
        }

        switch ( ForgroundOnEnable )
        {
            case UiHUDManager.ForgroundTab.Campus: 
                Campus.DefaultTab.Hide();
                Campus.SelectedTab.Show();
                break;

            case UiHUDManager.ForgroundTab.Alliance: 
                Alliance.DefaultTab.Hide();
                Alliance.SelectedTab.Show();
                break;

            case UiHUDManager.ForgroundTab.Recruit: 
                Recruit.DefaultTab.Hide();
                Recruit.SelectedTab.Show();
                break;

            case UiHUDManager.ForgroundTab.Manage: 
                Manage.DefaultTab.Hide();
                Manage.SelectedTab.Show();
                break;

            case UiHUDManager.ForgroundTab.Play: 
                Play.DefaultTab.Hide();
                Play.SelectedTab.Show();
                break;
        }

        // Badges are rebuilt after each tab change.
        RefreshNotifications();
    }

    public void PlayButtonClickSound()
    {
        // Randomise sfx between buttons
        AppManager.SFXPool.PlayRandomSound( new SFXAudioKey[] { SFXAudioKey.UI_Nav_Menu_Tab_1, SFXAudioKey.UI_Nav_Menu_Tab_2, SFXAudioKey.UI_Nav_Menu_Tab_3 } );
    }

    private void ToggleFrameButtons(bool enable)
    {
        string currentScreenName = AppManager.TransitionManager.CurrentScreenName;

        // A tab's button stays disabled while its own screen is shown, even when enable is true.
        // Alliance covers both its join screen and its overview screen.
        Play.Button.interactable = enable && currentScreenName != "PlayHub";
        Manage.Button.interactable = enable && currentScreenName != "ManageScreen";
        Recruit.Button.interactable = enable && currentScreenName != "RecruitScreen";
        Alliance.Button.interactable = enable && currentScreenName != "AllianceJoin" && currentScreenName != "AllianceOverview";
        Campus.Button.interactable = enable && currentScreenName != "Campus";
    }

    public void EnableFrameButtons()
    {
        ToggleFrameButtons(true);
    }

    public void DisableFrameButtons(List<UiHUDManager.ForgroundTab> allowedButtons)
    {
        ToggleFrameButtons(false);

        // Listed tabs are re-enabled even if their screen is the current one, because this loop
        // skips the screen-name check. A null list leaves every button disabled, and duplicate
        // entries just set true twice.
        if (allowedButtons != null)
        {
            for (int i = 0; i < allowedButtons.Count; i++)
            {
                switch (allowedButtons[i])
                {
                    case UiHUDManager.ForgroundTab.Campus:
                        Campus.Button.interactable = true;
                        break;

                    case UiHUDManager.ForgroundTab.Alliance:
                        Alliance.Button.interactable = true;
                        break;

                    case UiHUDManager.ForgroundTab.Recruit:
                        Recruit.Button.interactable = true;
                        break;

                    case UiHUDManager.ForgroundTab.Manage:
                        Manage.Button.interactable = true;
                        break;

                    case UiHUDManager.ForgroundTab.Play:
                        Play.Button.interactable = true;
                        break;
                }
            }
        }
    }

    public void RefreshNotifications()
    {
        // Clear all notifications first
        Play.DefaultNotification.Hide();
        // Clearing first is needed because the code below only ever turns badges on, so a badge
        // whose condition is now false would otherwise stay visible.
        Play.SelectedNotification.Hide();

        Manage.DefaultNotification.Hide();
        Manage.SelectedNotification.Hide();

        Recruit.DefaultNotification.Hide();
        Recruit.SelectedNotification.Hide();

        Alliance.DefaultNotification.Hide();
        Alliance.SelectedNotification.Hide();

        Campus.DefaultNotification.Hide();
        Campus.SelectedNotification.Hide();


        // Play, has a game or a new daily bracket
        bool showAlert = false;
        // Each check is skipped when its manager is null, so a missing manager adds no badge.
        if (AppManager.MultiplayerManager != null)
        {
            showAlert |= AppManager.MultiplayerManager.HasResult;
        }

        if (showAlert)
        {
            Play.DefaultNotification.ShowAlert();
            Play.SelectedNotification.ShowAlert();
        }


        bool showNew = false;
        if (AppManager.DailyBracketManager != null)
        {
            // A new bracket counts as available when none is running and the countdown to the next
            // one has reached zero or below.
            showNew |= !AppManager.DailyBracketManager.IsTournamentRunning && AppManager.DailyBracketManager.TimeToNextTournament <= 0;
        }

        if (AppManager.MultiplayerManager != null)
        {
            // The multiplayer tournament counts only once NufStep is negative.
            showNew |= !AppManager.MultiplayerManager.IsInTournament && AppManager.MultiplayerManager.TournamentAvailable && AppManager.User.NufStep < 0;
        }

        if (showNew)
        {
            // Unlike Manage and Campus, Play has no else here, so both the alert call and the new
            // call can reach the same badge.
            Play.DefaultNotification.ShowNew();
            Play.SelectedNotification.ShowNew();
        }


        // Manage, has new athletes added to their collection to view
        showNew = false;
        bool showRibbon = false;

        if (AppManager.User != null)
        {
            showNew |= AppManager.User.AthleteCollection.HasUnseenAthleteOnSelectionScene;
            showNew |= AppManager.User.PlayCollection.HasNew;

            showRibbon |= AppManager.User.AthleteCollection.HasAthleteReadyForLegend;
        }

        // New takes priority: the alert style is used only when nothing is new but an athlete is
        // ready for legend.
        if (showNew)
        {
            Manage.DefaultNotification.ShowNew();
            Manage.SelectedNotification.ShowNew();
        }
        else if (showRibbon)
        {
            Manage.DefaultNotification.ShowAlert();
            Manage.SelectedNotification.ShowAlert();
        }



        // Recruit, has a new scout or a new scout token
        showAlert = false;
        if (AppManager.RecruitmentManager != null)
        {
            // Recruit alerts when the scout timer has run out, or when the wallet holds any
            // premium scout tickets or new talent tokens.
            showAlert |= AppManager.RecruitmentManager.ScoutTimeRemaining() <= 0;
        }

        if (AppManager.User != null)
        {
            showAlert |= AppManager.User.Wallet.PremiumScoutTickets > 0;

            showAlert |= AppManager.User.Wallet.NewTalentTokens > 0;
        }

        if (showAlert)
        {
            Recruit.DefaultNotification.ShowAlert();
            Recruit.SelectedNotification.ShowAlert();
        }


        // Alliance, has new chat, alliance to investigate or a game
        showAlert = false;
        if (AppManager.ChatManager != null)
        {
            showAlert |= AppManager.ChatManager.HasNewMessage;
        }

        // Applicants count only for users who are allowed to respond to them.
        if(AppManager.AllianceManager != null && AppManager.AllianceManager.UserCanRespondToApplicants())
        {
            showAlert |= AppManager.AllianceManager.Alliance.Applicants.Count > 0;
        }

		if (AppManager.AllianceMultiplayerManager != null)
		{
			showAlert |= AppManager.AllianceMultiplayerManager.ResultReady;
		}

        if (showAlert)
        {
            Alliance.DefaultNotification.ShowAlert();
            Alliance.SelectedNotification.ShowAlert();
        }


        showNew = false;
        showRibbon = false;
        // Campus, has Notification, Daily Gift, Room to Upgrade or achievement
        if (AppManager.InboxManager != null)
        {
            showRibbon |= AppManager.InboxManager.NewMessageCount > 0;
        }

        if (AppManager.DailyGiftManager != null)
        {
            // The daily gift counts while no prize has been claimed.
            showRibbon |= AppManager.DailyGiftManager.NumPrizesClaimed() == 0;
        }

        if (AppManager.User != null)
        {
            // Either the next training upgrade or the next stadium upgrade being purchasable is
            // enough; a null upgrade adds nothing.
            CampusUpgradeDefinition cud = AppManager.User.NextTrainingUpgrade;
            if (cud != null)
            {
                showRibbon |= cud.CanPurchase();
            }

            cud = AppManager.User.NextStadiumUpgrade;
            if (cud != null)
            {
                showRibbon |= cud.CanPurchase();
            }

            showNew |= AppManager.User.HasNewUniformUnlocks;
        }

        if (AppManager.AchievementManager != null)
        {
            showRibbon |= AppManager.AchievementManager.HasCompleteAchievement;
        }

        // New uniform unlocks take priority over all the ribbon reasons gathered above.
        if (showNew)
        {
            Campus.DefaultNotification.ShowNew();
            Campus.SelectedNotification.ShowNew();
        }
        else if (showRibbon)
        {
            Campus.DefaultNotification.ShowAlert();
            Campus.SelectedNotification.ShowAlert();
        }
    }

    /// <summary>
    /// Hides every badge, then un-hides the badges for the listed tabs; a null list keeps them all
    /// hidden.
    /// </summary>
    public void HideFrameNotifications(List<UiHUDManager.ForgroundTab> allowedNotifications)
    {
        ToggleFrameNotifications(true);

        if (allowedNotifications != null)
        {
            for (int i = 0; i < allowedNotifications.Count; i++)
            {
                switch (allowedNotifications[i])
                {
                    case UiHUDManager.ForgroundTab.Campus:
                        Campus.DefaultNotification.SetHiddenForNUF(false);
                        Campus.SelectedNotification.SetHiddenForNUF(false);
                        break;

                    case UiHUDManager.ForgroundTab.Alliance:
                        Alliance.DefaultNotification.SetHiddenForNUF(false);
                        Alliance.SelectedNotification.SetHiddenForNUF(false);
                        break;

                    case UiHUDManager.ForgroundTab.Recruit:
                        Recruit.DefaultNotification.SetHiddenForNUF(false);
                        Recruit.SelectedNotification.SetHiddenForNUF(false);
                        break;

                    case UiHUDManager.ForgroundTab.Manage:
                        Manage.DefaultNotification.SetHiddenForNUF(false);
                        Manage.SelectedNotification.SetHiddenForNUF(false);
                        break;

                    case UiHUDManager.ForgroundTab.Play:
                        Play.DefaultNotification.SetHiddenForNUF(false);
                        Play.SelectedNotification.SetHiddenForNUF(false);
                        break;
                }
            }
        }
    }

    public void RestoreFrameNotifications()
    {
        // Badges stay hidden unless NufStep is exactly -1, whereas the Play tournament check above
        // accepts any negative step.
        ToggleFrameNotifications(AppManager.User.NufStep != -1);
    }

    /// <summary>
    /// Passes the same flag to all ten badges, the default one and the selected one of each tab.
    /// </summary>
    private void ToggleFrameNotifications(bool hide)
    {
        Play.DefaultNotification.SetHiddenForNUF(hide);
        Play.SelectedNotification.SetHiddenForNUF(hide);
        Manage.DefaultNotification.SetHiddenForNUF(hide);
        Manage.SelectedNotification.SetHiddenForNUF(hide);
        Recruit.DefaultNotification.SetHiddenForNUF(hide);
        Recruit.SelectedNotification.SetHiddenForNUF(hide);
        Alliance.DefaultNotification.SetHiddenForNUF(hide);
        Alliance.SelectedNotification.SetHiddenForNUF(hide);
        Campus.DefaultNotification.SetHiddenForNUF(hide);
        Campus.SelectedNotification.SetHiddenForNUF(hide);
    }
    #endregion
}
