using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;

/// <summary>
/// The logged-in user as the CF server holds him: the team (athletes, playbook and the plays
/// he owns), the wallet, prestige, campus, the tutorial (NUF) progress, the saved decks, the
/// uniform and the match statistics.
///
/// LoadFromData reads the server's user data. Its keys: id, name (or team_name), nuf,
/// context_nuf (the flags' bits), cost_row, prestige_level, prestige_points, prestige_next, fans,
/// stadium_level, training_level, team_design, team_color, team_logo, designs, vip_designs,
/// team_rating, alliance_icon, alliance_color, alliance_boost, alliance_boost_level, ai_control,
/// wallet, athletes, team, plays, playbook, stats and monthly_stats. The athletes and plays need
/// the databases: when they are not loaded yet the user keeps the data and reads it in
/// RefreshFromDatabases.
/// </summary>
public class CFUser : CFPlayer
{
    #region Types
    /// <summary>
    /// The three kinds of saved decks: the attackers, the defenders and the playbook.
    /// </summary>
    public enum DeckTypes
    {
        Offense,
        Defense,
        Playbook,
    }
    #endregion Types

    #region Constants
    /// <summary>
    /// The number of saved decks of each kind (A, B, C).
    /// </summary>
    public const int NumDecks = 3;
    public static readonly string DecksStorageKey = "u:decks";
    private const int NumTeamSlotsPerSide = 5;
    #endregion Constants

    #region Fields
    private CFWallet m_wallet = new CFWallet();
    private PlayCollection m_playCollection = new PlayCollection();
    private ContextNufFlags m_contextNuf = new ContextNufFlags();
    private TeamAndPlaysRatingManager m_teamRatingManager = new TeamAndPlaysRatingManager();
    private UserStatsRecord m_allTimeStats = new UserStatsRecord();
    private UserStatsRecord m_monthlyStats = new UserStatsRecord();

    private int m_nufStep;
    private int m_costRowId = -1;
    private int m_prestigePoints;
    private int m_prestigePointsForNextLevel;
    private int m_fans;
    private int m_stadiumLevel;
    private int m_trainingLevel;

    private List<int> m_unlockedDesigns = new List<int>();
    private List<int> m_vipDesigns = new List<int>();
    private bool m_vipUniformsEnabled;
    private bool m_hasNewUniformUnlocks;

    // Data that waits for the databases
    private IList<object> m_pendingAthletes;
    private IList<object> m_pendingTeam;
    private IList<object> m_pendingPlays;
    private IList<object> m_pendingPlaybook;

    // Saved decks: [deck type][deck index] = definition ids
    private int[][][] m_decks;
    private int[] m_currentDecks = new int[3];
    private bool m_decksInitialised;
    #endregion Fields

    #region Properties
    public CFWallet Wallet { get { return m_wallet; } }

    public override AthleteCollection AthleteCollection { get { ResolvePendingData(); return m_athleteCollection; } }
    public override AthleteTeam Team { get { ResolvePendingData(); return m_team; } }
    public override PlayBook PlayBook { get { ResolvePendingData(); return m_playBook; } }
    public PlayCollection PlayCollection { get { ResolvePendingData(); return m_playCollection; } }

    /// <summary>
    /// The step of the tutorial (NUF) the user is on; -1 once it is done.
    /// </summary>
    public int NufStep
    {
        get { return m_nufStep; }
        set { m_nufStep = value; }
    }

    /// <summary>
    /// The contextual tutorial messages the user has already been shown.
    /// </summary>
    public ContextNufFlags ContextNUF { get { return m_contextNuf; } }

    /// <summary>
    /// The row of the price database that this user gets (-1: the first row).
    /// </summary>
    public int CostRowId { get { return m_costRowId; } }

    public int PrestigePoints { get { return m_prestigePoints; } }
    public int PrestigePointsForNextLevel { get { return m_prestigePointsForNextLevel; } }

    /// <summary>
    /// Fans fill the stadium (up to its capacity) and pay soft currency.
    /// </summary>
    public int Fans { get { return m_fans; } }

    public CampusUpgradeDefinition CurrentStadiumUpgrade { get { return GetCampusUpgrade(CampusUpgradeType.Stadium, m_stadiumLevel); } }
    public CampusUpgradeDefinition NextStadiumUpgrade { get { return GetCampusUpgrade(CampusUpgradeType.Stadium, m_stadiumLevel + 1); } }
    public CampusUpgradeDefinition CurrentTrainingUpgrade { get { return GetCampusUpgrade(CampusUpgradeType.Training, m_trainingLevel); } }
    public CampusUpgradeDefinition NextTrainingUpgrade { get { return GetCampusUpgrade(CampusUpgradeType.Training, m_trainingLevel + 1); } }

    /// <summary>
    /// Works out the rating of the team and playbook (TeamRating).
    /// </summary>
    public TeamAndPlaysRatingManager TeamRatingManager { get { return m_teamRatingManager; } }

    public UserStatsRecord AllTimeStats { get { return m_allTimeStats; } }
    public UserStatsRecord MonthlyStats { get { return m_monthlyStats; } }

    /// <summary>
    /// True when uniform designs were unlocked that the user has not picked from yet.
    /// </summary>
    public bool HasNewUniformUnlocks { get { return m_hasNewUniformUnlocks; } }
    #endregion Properties

    #region Loading
    /// <summary>
    /// Reads the user from the server's user data (see the class comment for the keys). Only the
    /// keys in the data change, so a response that carries part of the user updates that part.
    /// </summary>
    public void LoadFromData(IDictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }

        LoadCommonFromData(data, true);

        CFUtilities.TryGetNumericValue(data, "nuf", ref m_nufStep);
        CFUtilities.TryGetNumericValue(data, "cost_row", ref m_costRowId);
        CFUtilities.TryGetNumericValue(data, "prestige_points", ref m_prestigePoints);
        CFUtilities.TryGetNumericValue(data, "prestige_next", ref m_prestigePointsForNextLevel);
        CFUtilities.TryGetNumericValue(data, "fans", ref m_fans);
        CFUtilities.TryGetNumericValue(data, "stadium_level", ref m_stadiumLevel);
        CFUtilities.TryGetNumericValue(data, "training_level", ref m_trainingLevel);

        long contextNuf = 0;
        if (ReadLong(data, "context_nuf", ref contextNuf))
        {
            m_contextNuf.LoadFromData(contextNuf);
        }

        List<object> list;
        if (Helpers.TryGetTypedValue(data, "designs", out list))
        {
            ReadIds(list, m_unlockedDesigns);
        }
        if (Helpers.TryGetTypedValue(data, "vip_designs", out list))
        {
            ReadIds(list, m_vipDesigns);
        }
        // The subscribers' designs stay unlocked while the subscription runs
        for (int i = 0; m_vipUniformsEnabled && i < m_vipDesigns.Count; i++)
        {
            if (!m_unlockedDesigns.Contains(m_vipDesigns[i]))
            {
                m_unlockedDesigns.Add(m_vipDesigns[i]);
            }
        }

        IDictionary<string, object> walletData;
        if (Helpers.TryGetTypedValue(data, "wallet", out walletData))
        {
            m_wallet.LoadFromData(walletData, true);
        }

        LoadStats(data, "stats", m_allTimeStats);
        LoadStats(data, "monthly_stats", m_monthlyStats);

        if (Helpers.TryGetTypedValue(data, "athletes", out list))
        {
            m_pendingAthletes = list;
        }
        if (Helpers.TryGetTypedValue(data, "team", out list))
        {
            m_pendingTeam = list;
        }
        if (Helpers.TryGetTypedValue(data, "plays", out list))
        {
            m_pendingPlays = list;
        }
        if (Helpers.TryGetTypedValue(data, "playbook", out list))
        {
            m_pendingPlaybook = list;
        }

        ResolvePendingData();
    }

    /// <summary>
    /// Reads the athletes and plays that waited for the databases; DatabaseManager calls this once they are loaded.
    /// </summary>
    public void RefreshFromDatabases()
    {
        ResolvePendingData();
        AppManager.DatabaseManager.CostDatabase.RefreshUserCostRow();
    }

    private bool HasPendingData
    {
        get { return m_pendingAthletes != null || m_pendingTeam != null || m_pendingPlays != null || m_pendingPlaybook != null; }
    }

    /// <summary>
    /// Athletes and plays are read once the databases are loaded and this is the app's user
    /// (the collections report to AppManager.User while they load).
    /// </summary>
    private void ResolvePendingData()
    {
        if (!HasPendingData || AppManager.DatabaseManager == null || !AppManager.DatabaseManager.ResourcesLoaded || AppManager.User != this)
        {
            return;
        }

        IList<object> athletes = m_pendingAthletes;
        IList<object> team = m_pendingTeam;
        IList<object> plays = m_pendingPlays;
        IList<object> playbook = m_pendingPlaybook;
        m_pendingAthletes = null;
        m_pendingTeam = null;
        m_pendingPlays = null;
        m_pendingPlaybook = null;

        if (athletes != null)
        {
            m_athleteCollection.LoadFromData(athletes);
            if (team == null)
            {
                m_team.Refresh(m_athleteCollection);
            }
        }

        if (team != null)
        {
            m_team = new AthleteTeam();
            m_team.LoadFromData(team, m_athleteCollection);
        }

        if (plays != null)
        {
            m_playCollection.LoadFromData(plays, true);
            if (playbook == null)
            {
                playbook = m_playBook.GetPlayIds();
            }
        }

        if (playbook != null)
        {
            m_playBook.LoadFromData(playbook, m_playCollection);
        }

        UpdateLegendBonuses();
        UpdateTeamAndPlaysRating();
    }

    private static void LoadStats(IDictionary<string, object> data, string key, UserStatsRecord record)
    {
        object raw;
        if (!data.TryGetValue(key, out raw) || raw == null)
        {
            return;
        }

        string serialised = raw as string;
        if (serialised == null)
        {
            serialised = JSON.Serialise(raw, false, false);
        }

        record.Deserialize(serialised);
        if (record.MyDictionary == null)
        {
            record.Deserialize("{}");
        }
        record.UpdateCachedRecords();
    }

    private static void ReadIds(IList<object> source, List<int> target)
    {
        target.Clear();
        if (source == null)
        {
            return;
        }

        for (int i = 0; i < source.Count; i++)
        {
            target.Add(Convert.ToInt32(source[i]));
        }
    }
    #endregion Loading

    #region Team
    /// <summary>
    /// Renames the team (the server is told by ChangeNameRequest).
    /// </summary>
    public void SetTeamName(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            m_name = name;
        }
    }

    /// <summary>
    /// Works the rating of the team and playbook out again.
    /// </summary>
    public void UpdateTeamAndPlaysRating()
    {
        m_teamRatingManager.UpdateTeamStats(this);
        m_teamRating = m_teamRatingManager.TeamAndPlaysGlobalRating;
    }

    /// <summary>
    /// Unlocks the subscribers' uniform designs, or locks them again when the subscription ends.
    /// </summary>
    public void EnableVIPUniformUnlocks(bool enable)
    {
        if (enable && !m_vipUniformsEnabled)
        {
            for (int i = 0; i < m_vipDesigns.Count; i++)
            {
                if (!m_unlockedDesigns.Contains(m_vipDesigns[i]))
                {
                    m_unlockedDesigns.Add(m_vipDesigns[i]);
                    m_hasNewUniformUnlocks = true;
                }
            }
        }
        else if (!enable && m_vipUniformsEnabled)
        {
            for (int i = 0; i < m_vipDesigns.Count; i++)
            {
                m_unlockedDesigns.Remove(m_vipDesigns[i]);
            }
            m_hasNewUniformUnlocks = false;
        }

        m_vipUniformsEnabled = enable;
    }

    private static CampusUpgradeDefinition GetCampusUpgrade(CampusUpgradeType type, int level)
    {
        CampusUpgradeDatabase database = AppManager.DatabaseManager != null ? AppManager.DatabaseManager.CampusUpgradeDatabase : null;
        if (database == null || level <= 0)
        {
            return null;
        }

        return database.GetUpgrade(type, level);
    }
    #endregion Team

    #region Statistics
    /// <summary>
    /// Starts the monthly statistics again when a new month has begun.
    /// </summary>
    public void AutoCheckMonthlyStatsDate()
    {
        DateTime now = DateTime.UtcNow;
        int month = now.Year * 12 + now.Month;
        if (m_monthlyStats.MyDictionary == null || m_monthlyStats.GetValue(StatsSpecialField.CurrentMonth) != month)
        {
            m_monthlyStats = new UserStatsRecord();
            m_monthlyStats.StoreValue(StatsSpecialField.CurrentMonth, month);
            m_monthlyStats.UpdateCachedRecords();
        }
    }
    #endregion Statistics

    #region Decks
    /// <summary>
    /// Reads the saved decks from the device, or starts every deck as the current team.
    /// </summary>
    public void InitDeckArrays()
    {
        if (m_decksInitialised)
        {
            return;
        }

        m_decks = new int[3][][];
        for (int type = 0; type < m_decks.Length; type++)
        {
            m_decks[type] = new int[NumDecks][];
            int[] current = GetCurrentIds((DeckTypes)type);
            for (int deck = 0; deck < NumDecks; deck++)
            {
                m_decks[type][deck] = (int[])current.Clone();
            }
            m_currentDecks[type] = 0;
        }

        if (AppManager.TrackingManager != null && AppManager.TrackingManager.Initialised)
        {
            LoadDecks(AppManager.TrackingManager.Storage.GetString(DecksStorageKey));
        }

        m_decksInitialised = true;
    }

    /// <summary>
    /// Keeps the current team and playbook in the selected decks and saves the decks on the device.
    /// </summary>
    public void SaveDeckArrays()
    {
        InitDeckArrays();
        for (int type = 0; type < m_decks.Length; type++)
        {
            m_decks[type][m_currentDecks[type]] = GetCurrentIds((DeckTypes)type);
        }

        if (AppManager.TrackingManager != null && AppManager.TrackingManager.Initialised)
        {
            AppManager.TrackingManager.Storage.SetString(DecksStorageKey, SerialiseDecks());
        }
    }

    public int GetCurrentDeckIndex(DeckTypes deckType)
    {
        return m_currentDecks[(int)deckType];
    }

    /// <summary>
    /// Keeps the current selection in its deck and switches the team (or playbook) to another deck.
    /// </summary>
    public void SetCurrentDeckIndex(DeckTypes deckType, int deckIndex)
    {
        if (deckIndex < 0 || deckIndex >= NumDecks)
        {
            return;
        }

        InitDeckArrays();
        int type = (int)deckType;
        m_decks[type][m_currentDecks[type]] = GetCurrentIds(deckType);
        m_currentDecks[type] = deckIndex;
        ApplyDeck(deckType, m_decks[type][deckIndex]);
        SaveDeckArrays();
    }

    /// <summary>
    /// The definition ids that a deck of this kind holds for the current team.
    /// </summary>
    private int[] GetCurrentIds(DeckTypes deckType)
    {
        if (deckType == DeckTypes.Playbook)
        {
            List<object> playIds = PlayBook.GetPlayIds();
            int[] ids = new int[playIds.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = Convert.ToInt32(playIds[i]);
            }
            return ids;
        }

        AthleteInstance[] athletes = deckType == DeckTypes.Offense ? Team.Attackers : Team.Defenders;
        int[] athleteIds = new int[NumTeamSlotsPerSide];
        for (int i = 0; i < athleteIds.Length; i++)
        {
            athleteIds[i] = i < athletes.Length && athletes[i] != null ? athletes[i].Definition.Id : -1;
        }
        return athleteIds;
    }

    /// <summary>
    /// Puts a deck's athletes into the team, or its plays into the playbook. Ids the user no longer owns are skipped.
    /// </summary>
    private void ApplyDeck(DeckTypes deckType, int[] ids)
    {
        if (ids == null)
        {
            return;
        }

        if (deckType == DeckTypes.Playbook)
        {
            List<PlayInstance> plays = new List<PlayInstance>();
            for (int i = 0; i < ids.Length; i++)
            {
                PlayInstance play = PlayCollection.GetPlayById(ids[i], false);
                if (play != null)
                {
                    plays.Add(play);
                }
            }

            if (plays.Count > 0)
            {
                PlayBook.ReplacePlays(plays);
            }
            return;
        }

        for (int i = 0; i < ids.Length; i++)
        {
            AthleteInstance athlete = AthleteCollection.GetAthleteById(ids[i]);
            if (athlete != null)
            {
                Team.InsertAthlete(athlete);
            }
        }
    }

    private string SerialiseDecks()
    {
        List<object> decks = new List<object>();
        for (int type = 0; type < m_decks.Length; type++)
        {
            List<object> decksOfType = new List<object>();
            for (int deck = 0; deck < NumDecks; deck++)
            {
                List<object> ids = new List<object>();
                for (int i = 0; i < m_decks[type][deck].Length; i++)
                {
                    ids.Add((long)m_decks[type][deck][i]);
                }
                decksOfType.Add(ids);
            }
            decks.Add(decksOfType);
        }

        Dictionary<string, object> data = new Dictionary<string, object>();
        data["current"] = new List<object> { (long)m_currentDecks[0], (long)m_currentDecks[1], (long)m_currentDecks[2] };
        data["decks"] = decks;
        return JSON.Serialise(data, false, false);
    }

    private void LoadDecks(string serialised)
    {
        if (string.IsNullOrEmpty(serialised))
        {
            return;
        }

        IDictionary<string, object> data = JSON.Deserialise(serialised) as IDictionary<string, object>;
        if (data == null)
        {
            return;
        }

        List<object> current;
        if (Helpers.TryGetTypedValue(data, "current", out current) && current != null)
        {
            for (int type = 0; type < m_currentDecks.Length && type < current.Count; type++)
            {
                m_currentDecks[type] = Mathf.Clamp(Convert.ToInt32(current[type]), 0, NumDecks - 1);
            }
        }

        List<object> decks;
        if (Helpers.TryGetTypedValue(data, "decks", out decks) && decks != null)
        {
            for (int type = 0; type < m_decks.Length && type < decks.Count; type++)
            {
                List<object> decksOfType = decks[type] as List<object>;
                for (int deck = 0; decksOfType != null && deck < NumDecks && deck < decksOfType.Count; deck++)
                {
                    List<object> ids = decksOfType[deck] as List<object>;
                    if (ids == null)
                    {
                        continue;
                    }

                    int[] deckIds = new int[ids.Count];
                    for (int i = 0; i < deckIds.Length; i++)
                    {
                        deckIds[i] = Convert.ToInt32(ids[i]);
                    }
                    m_decks[type][deck] = deckIds;
                }
            }
        }
    }
    #endregion Decks
}
