using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using CF.GameSettings;
using CF.Online;

/// <summary>
/// Holds the game's databases (AppManager.DatabaseManager) and loads them at boot.
///
/// The definitions that ship with the game are assets under Resources/Data (skills, dreams,
/// appearances, bracket schools and teams, campaign seasons, conversations...), the match's
/// tuning is Resources/GameConstants and the strings come from the LanguageDatabase. The
/// databases that the server hands out (athletes, plays, prices, campus upgrades, campaign
/// rewards) are SerializableDatabases: each is read from its copy on the device, then from the
/// server's game data (GET /cf/game_data/&lt;data key&gt;, the data file Resources/Data/&lt;data key&gt;),
/// and saved on the device again. Without an answer from the server the copy on the device is
/// used, or the shipped data file if there is none.
/// </summary>
public class DatabaseManager
{
    #region Constants
    public const string DataFolder = "Data/";
    public const string MatchParamsPath = "GameConstants";
    public const string GameDataURL = "/cf/game_data/";
    private const string AthleteTextureFolder = "Assets/Art/AthleteTextures/";
    private const string AllianceTextureFolder = "Assets/Art/AllianceIcons/";
    #endregion Constants

    #region Fields
    // The strings ship with the game: the boot's prompts (a forced upgrade, no network) read them before the data loads
    private LanguageDatabase m_languageDatabase = new LanguageDatabase();
    private MatchParams m_matchParams;

    private AthleteDatabase m_athleteDatabase;
    private PlayDatabase m_playDatabase;
    private CostDatabase m_costDatabase;
    private CampusUpgradeDatabase m_campusUpgradeDatabase;
    private CampaignRewardsDatabase m_campaignRewardsDatabase;

    private SkillDatabase m_skillDatabase;
    private CoachSkillDatabase m_coachSkillDatabase;
    private DreamDatabase m_dreamDatabase;
    private AthleteAppearanceDatabase m_athleteAppearanceDatabase;
    private AllianceBoostDatabase m_allianceBoostDatabase;
    private DailyBracketSchoolDatabase m_dailyBracketSchoolDatabase;
    private DailyBracketTeamDatabase m_dailyBracketTeamDatabase;
    private CampaignSeasonDatabase m_campaignSeasonDatabase;
    private ConversationDatabase m_conversationDatabase;
    private HighlightMomentDatabase m_highlightMomentDatabase;
    private HighlightSequenceDatabase m_highlightSequenceDatabase;

    private BundleTextureManager m_athleteTextureManager = new BundleTextureManager(AthleteTextureFolder);
    private BundleTextureManager m_allianceTextureManager = new BundleTextureManager(AllianceTextureFolder);

    private bool m_loading;
    #endregion Fields

    #region Properties
    /// <summary>
    /// True once every database is loaded.
    /// </summary>
    public bool ResourcesLoaded { get; private set; }

    public LanguageDatabase LanguageDatabase { get { return m_languageDatabase; } }
    public MatchParams MatchParams { get { return m_matchParams; } }

    public AthleteDatabase AthleteDatabase { get { return m_athleteDatabase; } }
    public PlayDatabase PlayDatabase { get { return m_playDatabase; } }
    public CostDatabase CostDatabase { get { return m_costDatabase; } }
    public CampusUpgradeDatabase CampusUpgradeDatabase { get { return m_campusUpgradeDatabase; } }
    public CampaignRewardsDatabase CampaignRewardsDatabase { get { return m_campaignRewardsDatabase; } }

    public SkillDatabase SkillDatabase { get { return m_skillDatabase; } }
    public CoachSkillDatabase CoachSkillDatabase { get { return m_coachSkillDatabase; } }
    public DreamDatabase DreamDatabase { get { return m_dreamDatabase; } }
    public AthleteAppearanceDatabase AthleteAppearanceDatabase { get { return m_athleteAppearanceDatabase; } }
    public AllianceBoostDatabase AllianceBoostDatabase { get { return m_allianceBoostDatabase; } }
    public DailyBracketSchoolDatabase DailyBracketSchoolDatabase { get { return m_dailyBracketSchoolDatabase; } }
    public DailyBracketTeamDatabase DailyBracketTeamDatabase { get { return m_dailyBracketTeamDatabase; } }
    public CampaignSeasonDatabase CampaignSeasonDatabase { get { return m_campaignSeasonDatabase; } }
    public ConversationDatabase ConversationDatabase { get { return m_conversationDatabase; } }

    /// <summary>
    /// The athletes' textures (from the texture bundle when one is loaded).
    /// </summary>
    public BundleTextureManager AthleteTextureManager { get { return m_athleteTextureManager; } }

    /// <summary>
    /// The alliance icons (from the icon bundle when one is loaded).
    /// </summary>
    public BundleTextureManager AllianceTextureManager { get { return m_allianceTextureManager; } }
    #endregion Properties

    #region Loading
    /// <summary>
    /// Loads every database (a coroutine): the shipped ones, then the server's. A second call
    /// while loading waits for the first one.
    /// </summary>
    public IEnumerator Load()
    {
        if (m_loading)
        {
            while (m_loading)
            {
                yield return null;
            }
            yield break;
        }

        m_loading = true;
        ResourcesLoaded = false;

        LoadShippedDatabases();

        yield return LoadServerDatabase(m_athleteDatabase);
        yield return LoadServerDatabase(m_playDatabase);
        yield return LoadServerDatabase(m_costDatabase);
        yield return LoadServerDatabase(m_campusUpgradeDatabase);
        yield return LoadServerDatabase(m_campaignRewardsDatabase);

        m_highlightSequenceDatabase.MapHighlightMomentsToSequences(m_highlightMomentDatabase);
        m_playDatabase.MapHighlightSequences(m_highlightSequenceDatabase);
        m_costDatabase.RefreshUserCostRow();

        Log.Info("DatabaseManager: loaded {0} athletes, {1} plays, {2} price rows, {3} skills", m_athleteDatabase.Count, m_playDatabase.Count, m_costDatabase.Count, m_skillDatabase.Count);

        ResourcesLoaded = true;
        m_loading = false;

        // The user's athletes and plays need the definitions
        CFUser user = AppManager.User;
        if (user != null)
        {
            user.RefreshFromDatabases();
        }
    }

    private void LoadShippedDatabases()
    {
        if (m_languageDatabase == null)
        {
            m_languageDatabase = new LanguageDatabase();
        }

        m_matchParams = LoadAsset<MatchParams>(MatchParamsPath);

        m_skillDatabase = LoadDatabase<SkillDatabase>();
        m_coachSkillDatabase = LoadDatabase<CoachSkillDatabase>();
        m_dreamDatabase = LoadDatabase<DreamDatabase>();
        m_athleteAppearanceDatabase = LoadDatabase<AthleteAppearanceDatabase>();
        m_allianceBoostDatabase = LoadDatabase<AllianceBoostDatabase>();
        m_dailyBracketSchoolDatabase = LoadDatabase<DailyBracketSchoolDatabase>();
        m_dailyBracketTeamDatabase = LoadDatabase<DailyBracketTeamDatabase>();
        m_campaignSeasonDatabase = LoadDatabase<CampaignSeasonDatabase>();
        m_conversationDatabase = LoadDatabase<ConversationDatabase>();
        m_highlightMomentDatabase = LoadDatabase<HighlightMomentDatabase>();
        m_highlightSequenceDatabase = LoadDatabase<HighlightSequenceDatabase>();

        m_athleteDatabase = LoadDatabase<AthleteDatabase>();
        m_playDatabase = LoadDatabase<PlayDatabase>();
        m_costDatabase = LoadDatabase<CostDatabase>();
        m_campusUpgradeDatabase = LoadDatabase<CampusUpgradeDatabase>();
        m_campaignRewardsDatabase = LoadDatabase<CampaignRewardsDatabase>();
    }

    /// <summary>
    /// The database asset Resources/Data/&lt;type name&gt;, or an empty database if the game ships none.
    /// </summary>
    private static T LoadDatabase<T>() where T : ScriptableObject
    {
        return LoadAsset<T>(DataFolder + typeof(T).Name);
    }

    private static T LoadAsset<T>(string path) where T : ScriptableObject
    {
        T asset = Resources.Load<T>(path);
        if (asset == null)
        {
            asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
        }
        return asset;
    }

    /// <summary>
    /// Reads a server database: its copy on the device, then the server's game data, else the shipped data file.
    /// </summary>
    private IEnumerator LoadServerDatabase<T>(SerializableDatabase<T> database) where T : DatabaseDefinition, new()
    {
        try
        {
            database.LoadVersion();
        }
        catch (Exception ex)
        {
            Log.Warning("DatabaseManager: the device's copy of {0} could not be read: {1}", database.DataKey, ex.Message);
        }

        IDictionary<string, object> data = null;
        CFRequestManager requestManager = GetRequestManager();
        if (requestManager != null)
        {
            Request request = new Request(GameDataURL + database.DataKey);
            request.RequestType = Request.Type.GET;
            request.RequiresSession = false;
            request.SetArgument("version", database.Version);
            requestManager.SendRequest(request);

            while (!request.IsComplete)
            {
                yield return null;
            }

            if (request.IsSuccessful)
            {
                data = request.ResponseData;
            }
            else
            {
                Log.Warning("DatabaseManager: the server did not hand out {0}: {1}", database.DataKey, request.Status);
            }
        }

        if (data == null && database.Count == 0)
        {
            TextAsset shipped = Resources.Load<TextAsset>(DataFolder + database.DataKey);
            if (shipped != null)
            {
                Log.Warning("DatabaseManager: using the shipped copy of {0}", database.DataKey);
                data = JSON.Deserialise(shipped.text) as IDictionary<string, object>;
            }
        }

        if (data != null)
        {
            ApplyData(database, data);
        }
    }

    /// <summary>
    /// Loads a database dump; saving it on the device is best effort.
    /// </summary>
    private static void ApplyData<T>(SerializableDatabase<T> database, IDictionary<string, object> data) where T : DatabaseDefinition, new()
    {
        try
        {
            database.LoadFromData(data);
        }
        catch (Exception ex)
        {
            Log.Warning("DatabaseManager: {0} is loaded but not saved on the device: {1}", database.DataKey, ex.Message);
        }
    }

    private static CFRequestManager GetRequestManager()
    {
        CFOnlineServiceManager online = AppManager.OnlineServiceManager;
        if (online == null || online.CFServer == null || !online.CFServer.IsConnected)
        {
            return null;
        }

        return online.CFServer.RequestManager;
    }
    #endregion Loading
}
