/*
 * Tracks which app area the user is in and carries selections such as the athlete, the play and
 * each hub's tab between scenes. Before a scene loads, NotifySceneChangePending maps the scene
 * name to an area. When the area changes, it sends the server updates for the area being left and
 * resets the sub-state. Screens call NotifyDataChanged after an edit, so that leaving the area
 * sends the update and the service refresh is skipped. CancelDataChanged clears that flag.
 * RefreshAthleteGachaVersion finds the highest gacha version among the leading athlete
 * definitions.
 */
using System;
using System.Collections;
using MelriLor.Core;

public class AppState
{
  private AppStates m_currentState = AppStates.Title;
  /// <summary>
  /// DataChanged marks edits not yet sent for the current area. It returns to Normal on every area
  /// change.
  /// </summary>
  private AppSubStates m_currentSubState = AppSubStates.Normal;

  private AthleteInstance m_selectedAthlete = null;
  private bool m_selectedAthleteIsUsers;

  private PlayInstance m_selectedPlay = null;
  private PlayInstance m_equippedPlay = null;

  private TournamentInfoLaunchTabs m_tournamentInfoLaunchTab = TournamentInfoLaunchTabs.Divisions;
  private AllianceTournamentInfoLaunchTabs m_allianceTournamentInfoLaunchTab = AllianceTournamentInfoLaunchTabs.Ranks;
  private AllianceHubTabs m_allianceTab = AllianceHubTabs.None;
  private RecruitHubTabs m_recruitTab = RecruitHubTabs.None;
  private ManageHubTabs m_manageTab = ManageHubTabs.None;
  private PlayHubTabs m_playTab = PlayHubTabs.None;
  private LockerRoomTabs m_lockerRoomTab = LockerRoomTabs.Colors;
  private StoreTabs m_storeTab = StoreTabs.Store;
  private RecordAchievementTabs m_recordTab = RecordAchievementTabs.Records;

  private TalentTakeoverCauses m_talentCause = TalentTakeoverCauses.Recruiting;

  /// <summary>
  /// Both setters write the same field, and the flag records which setter was used last. Reading
  /// SelectedAthlete after setting SelectedOpponentAthlete returns the opponent, with
  /// SelectedAthleteIsUsers false.
  /// </summary>
  public AthleteInstance SelectedAthlete { get { return m_selectedAthlete; } set { m_selectedAthlete = value; m_selectedAthleteIsUsers = true; } }
  public AthleteInstance SelectedOpponentAthlete { get { return m_selectedAthlete; } set { m_selectedAthlete = value; m_selectedAthleteIsUsers = false; } }
  public bool SelectedAthleteIsUsers { get { return m_selectedAthleteIsUsers; } }

  public PlayInstance SelectedPlay { get { return m_selectedPlay; } set { m_selectedPlay = value; } }
  public PlayInstance EquippedPlay { get { return m_equippedPlay; } set { m_equippedPlay = value; } }
  public TournamentInfoLaunchTabs TournamentInfoLaunchTab { get { return m_tournamentInfoLaunchTab; } set { m_tournamentInfoLaunchTab = value; } }
  public AllianceTournamentInfoLaunchTabs AllianceTournamentInfoLaunchTab { get { return m_allianceTournamentInfoLaunchTab; } set { m_allianceTournamentInfoLaunchTab = value; } }
  public AllianceHubTabs AllianceHubTab { get { return m_allianceTab; } set { m_allianceTab = value; } }
  public RecruitHubTabs RecruitHubTab { get { return m_recruitTab; } set { m_recruitTab = value; } }
  public ManageHubTabs ManageHubTab { get { return m_manageTab; } set { m_manageTab = value; } }
  public PlayHubTabs PlayHubTab { get { return m_playTab; } set { m_playTab = value; } }
  public LockerRoomTabs LockerRoomTab { get { return m_lockerRoomTab; } set { m_lockerRoomTab = value; } }
  public StoreTabs StoreTab { get { return m_storeTab; } set { m_storeTab = value; } }
  public RecordAchievementTabs RecordAchievementTab { get { return m_recordTab; } set { m_recordTab = value; } }
  public TalentTakeoverCauses TalentTakeoverCause { get { return m_talentCause; } set { m_talentCause = value; } }

  /// <summary>
  /// Starts at 0 and is only raised by RefreshAthleteGachaVersion. It is never lowered.
  /// </summary>
  public int AthleteGachaVersion { get; private set; }
  public int PreviousLevel { get; set; }
  public ErrorContext CurrentErrorContext { get; set; }
  public bool FreeScoutUsed { get; set; }
  public bool RequestInProgress { get; set; }
  public DateTime LastAppLoadTime { get; set; }

  /// <summary>
  /// Coroutine that does all its work on the first step and then yields once. The caller must run
  /// it, for example with StartCoroutine, or nothing happens.
  /// </summary>
  public IEnumerator NotifySceneChangePending(string newScene)
  {
    Log.Debug("NotifySceneChangePending " + newScene + " " + m_currentState + " " + m_currentSubState);

    // Every branch below overwrites this value, so any scene name not listed ends as Unknown.
    AppStates newState = m_currentState;

    if (newScene == "RecruitScreen")
    {
      newState = AppStates.Recruiting;
    }
    else if (newScene == "Collect")
    {
      newState = AppStates.Collecting;
    }
    else if (newScene == "AthleteSelection" || newScene == "PlaySelection" || newScene == "ManageScreen")
    {
      newState = AppStates.TeamManagement;
    }
    else if (newScene == "AllianceSettings")
    {
      newState = AppStates.AllianceSettings;
    }
    else if (newScene == "LockerRoom")
    {
      newState = AppStates.TeamDesign;
    }
    else if (newScene == "Match")
    {
      // Entering Match clears the equipped play and all selections, even when the current area is
      // already Match.
      newState = AppStates.Match;
      m_equippedPlay = null;
      m_selectedAthlete = null;
      m_selectedPlay = null;
    }
    else if (newScene == "InboxSettings")
    {
      newState = AppStates.Settings;
    }
    else
    {
      // No branch ever sets Title, so once the user leaves Title, this method never returns to it.
      newState = AppStates.Unknown;
    }

    // A refresh brings the server's team, which would undo the changes not saved yet
    if (AppManager.Instance.DebugMode == false && m_currentSubState != AppSubStates.DataChanged)
    {
      // Runs on every call made while the sub-state is Normal, whether or not the area changes.
      AppManager.OnlineServiceManager.RefreshServices(true);
    }

    // Moving between AthleteSelection, PlaySelection and ManageScreen stays inside TeamManagement,
    // so no leaving actions or saves run for those moves.
    if (newState != m_currentState)
    {
      // Actions on stuff we're leaving
      if (AppManager.Instance.DebugMode == false)
      {
        if (m_currentState == AppStates.TeamManagement)
        {
          // Seen-state and notification badges update on every exit from TeamManagement, whether
          // or not anything was edited.
          AppManager.User.AthleteCollection.UpdateSeenAthletes();
          AppManager.User.PlayCollection.UpdateSeenPlays();
          AppManager.HUD.NavigationTabs.RefreshNotifications();
          if (m_currentSubState == AppSubStates.DataChanged)
          {
            // Requests start as coroutines on AppManager and are not awaited. The state below
            // changes before they finish.
            CF.Online.UpdateTeamRequest updateTeamRequest = new CF.Online.UpdateTeamRequest();
            AppManager.Instance.StartCoroutine(updateTeamRequest.Run());

            AppManager.Instance.StorePrivateUserState();

            // Back up user's deck arrays
            AppManager.User.SaveDeckArrays();
          }
        }

        if (m_currentState == AppStates.AllianceSettings && m_currentSubState == AppSubStates.DataChanged)
        {
          // Only a user with the Leader role sends the alliance update.
          if (AppManager.AllianceManager.UserRole == AllianceRole.Leader)
          {
            CF.Online.UpdateAllianceRequest request = new CF.Online.UpdateAllianceRequest();
            AppManager.Instance.StartCoroutine(request.Run());
          }
        }


        if (m_currentState == AppStates.TeamDesign)
        {
          // Sent on every exit from TeamDesign, whatever the sub-state.
          CF.Online.UpdateTeamDesignRequest request = new CF.Online.UpdateTeamDesignRequest();
          AppManager.Instance.StartCoroutine(request.Run());
        }
      }

      // Update state for what we are entering
      m_currentSubState = AppSubStates.Normal;
      // The reset means edits flagged in the old area do not trigger saves when the user leaves
      // the new one.
      m_currentState = newState;
    }

    yield return null;
  }


  /// <summary>
  /// Also suppresses the service refresh in NotifySceneChangePending until the area changes.
  /// </summary>
  public void NotifyDataChanged()
  {
    m_currentSubState = AppSubStates.DataChanged;
  }

  public void CancelDataChanged()
  {
    m_currentSubState = AppSubStates.Normal;
  }

  /// <summary>
  /// Checks only indices below both counts. For example, with 10 athletes and 8 appearances, it
  /// scans definitions 0 to 7. Because the result is a running maximum, repeated calls can only
  /// raise it.
  /// </summary>
  public void RefreshAthleteGachaVersion()
  {
    AthleteDatabase db = AppManager.DatabaseManager.AthleteDatabase;
    int count = AppManager.DatabaseManager.AthleteAppearanceDatabase.Count;
    for (int i = 0; i < db.Count && i < count; i++)
    {
      AthleteDefinition def = db.GetDefinitionByIndex(i);
      AthleteGachaVersion = UnityEngine.Mathf.Max(AthleteGachaVersion, def.GachaVersion);
    }
  }

  /// <summary>
  /// None is the starting value of the alliance, recruit, manage and play hub tab fields.
  /// </summary>
  public enum AllianceHubTabs
  {
    None,
    Members,
    Chat,
    Rewards
  }
  public enum AllianceTournamentInfoLaunchTabs
  {
    Ranks,
    Prizes,
  }
  enum AppStates
  {
    Title,
    Recruiting,
    Collecting,
    TeamManagement,
    AllianceSettings,
    TeamDesign,
    Unknown,
    Settings,
    Match,
  }

  enum AppSubStates
  {
    Normal,
    DataChanged,
  }

  public enum LockerRoomTabs
  {
    Colors,
    Styles,
    Logos,
  }

  public enum ManageHubTabs
  {
    None,
    Attackers,
    Defenders,
    Playbook,
  }

  public enum PlayHubTabs
  {
    None,
    Knockout,
    Tournament,
    Campaign,
  }

  public enum RecordAchievementTabs
  {
    Records,
    Achievements,
  }

  public enum RecruitHubTabs
  {
    None,
    TalentSearch,
    DirectOffers,
    RecruitPoints
  }

  public enum StoreTabs
  {
    Store,
    Gift,
    Offers,
  }

  public enum TalentTakeoverCauses
  {
    Recruiting,
    CampaignReward,
    TournamentReward,
    AllianceReward,
    MissedGacha
  }

  public enum TournamentInfoLaunchTabs
  {
    Divisions,
    Prizes,
    Rankings
  }
}
