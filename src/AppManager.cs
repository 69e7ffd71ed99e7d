using System.Collections;
using CF.Online;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's start. It lives on the boot scene AppStart, keeps itself across scene loads, holds every
/// manager that the screens read, and boots the app: online services, login, databases, then the first screen.
/// </summary>
public class AppManager : MonoBehaviour
{
    // The prefab's settings of its managers (clips, curves, timings) ship as data: Resources/AppManager/<Component>.json,
    // and the children its managers look up by type: Resources/AppManager/Hierarchy, lines of "Parent/Child: Component, ..."
    private const string PrefabSettingsFolder = "AppManager/";
    private const string PrefabHierarchy = "Hierarchy";

    private static AppManager s_instance;

    #region Managers on the prefab

    [SerializeField]
    private UiTransitionManager m_transitionManager;

    [SerializeField]
    private UiHUDManager m_hud;

    [SerializeField]
    private AudioManager m_audioManager;

    [SerializeField]
    private SFXPool m_sfxPool;

    [SerializeField]
    private CameraManager m_cameras;

    [SerializeField]
    private QualityManager m_qualityManager;

    [SerializeField]
    private AthleteFactory m_athleteFactory;

    [SerializeField]
    private FacebookManager m_facebookManager;

    [SerializeField]
    private ChatManager m_chatManager;

    [SerializeField]
    private OffersManager m_offersManager;

    [SerializeField]
    private SubscriptionManager m_subscriptionManager;

    [SerializeField]
    private MissedGachaManager m_missedGachaManager;

    [SerializeField]
    private CFAdManager m_adManager;

    [SerializeField]
    private SocialShareManager m_socialShareManager;

    [SerializeField]
    private GenericAlertManager m_genericAlertManager;

    [SerializeField]
    private InboxTips m_inboxTipsManager;

    [SerializeField]
    private CFStoreManager m_storeManager;

    public GameObject LoadingDarkinator;

    public bool DebugMode;

    #endregion

    #region Managers the app creates

    private AppState m_appState;
    private CFSettingsManager m_settingsManager;
    private CFOnlineServiceManager m_onlineServiceManager;
    private CloudSaveManager m_cloudSaveManager;
    private DatabaseManager m_databaseManager;
    private MatchMeta m_currentMatchMeta;
    private TrackingManager m_trackingManager;
    private AchievementManager m_achievementManager;
    private InboxManager m_inboxManager;
    private LiveEventsManager m_liveEventsManager;
    private PlatformServices m_platformServices;
    private NotificationManager m_notifications;
    private AllianceManager m_allianceManager;
    private MultiplayerManager m_multiplayerManager;
    private AllianceMultiplayerManager m_allianceMultiplayerManager;
    private AllianceTreasuryManager m_allianceTreasuryManager;
    private CampaignModeManager m_campaignModeManager;
    private DailyBracketManager m_dailyBracketManager;
    private DailyGiftManager m_dailyGiftManager;
    private RecruitmentManager m_recruitmentManager;
    private DirectOfferManager m_directOfferManager;

    private Coroutine m_initialisation;

    #endregion

    #region Accessors

    public static AppManager Instance { get { return s_instance; } }
    public static bool Exists { get { return s_instance != null; } }

    public static UiTransitionManager TransitionManager { get { return s_instance.m_transitionManager; } }
    public static UiHUDManager HUD { get { return s_instance.m_hud; } }
    public static AudioManager AudioManager { get { return s_instance.m_audioManager; } }
    public static SFXPool SFXPool { get { return s_instance.m_sfxPool; } }
    public static CameraManager Cameras { get { return s_instance.m_cameras; } }
    public static QualityManager QualityManager { get { return s_instance.m_qualityManager; } }
    public static AthleteFactory AthleteFactory { get { return s_instance.m_athleteFactory; } }
    public static FacebookManager FacebookManager { get { return s_instance.m_facebookManager; } }
    public static ChatManager ChatManager { get { return s_instance.m_chatManager; } }
    public static OffersManager OffersManager { get { return s_instance.m_offersManager; } }
    public static SubscriptionManager SubscriptionManager { get { return s_instance.m_subscriptionManager; } }
    public static MissedGachaManager MissedGachaManager { get { return s_instance.m_missedGachaManager; } }
    public static CFAdManager AdManager { get { return s_instance.m_adManager; } }
    public static SocialShareManager SocialShareManager { get { return s_instance.m_socialShareManager; } }
    public static GenericAlertManager GenericAlertManager { get { return s_instance.m_genericAlertManager; } }
    public static InboxTips InboxTipsManager { get { return s_instance.m_inboxTipsManager; } }

    public static AppState AppState { get { return s_instance.m_appState; } }
    public static CFSettingsManager SettingsManager { get { return s_instance.m_settingsManager; } }
    public static CFOnlineServiceManager OnlineServiceManager { get { return s_instance.m_onlineServiceManager; } }
    public static CloudSaveManager CloudSaveManager { get { return s_instance.m_cloudSaveManager; } }
    public static DatabaseManager DatabaseManager { get { return s_instance.m_databaseManager; } }
    public static MatchMeta CurrentMatchMeta { get { return s_instance.m_currentMatchMeta; } }
    public static TrackingManager TrackingManager { get { return s_instance.m_trackingManager; } }
    public static AchievementManager AchievementManager { get { return s_instance.m_achievementManager; } }
    public static InboxManager InboxManager { get { return s_instance.m_inboxManager; } }
    public static LiveEventsManager LiveEventsManager { get { return s_instance.m_liveEventsManager; } }
    public static PlatformServices PlatformServices { get { return s_instance.m_platformServices; } }
    public static NotificationManager Notifications { get { return s_instance.m_notifications; } }
    public static AllianceManager AllianceManager { get { return s_instance.m_allianceManager; } }
    public static MultiplayerManager MultiplayerManager { get { return s_instance.m_multiplayerManager; } }
    public static AllianceMultiplayerManager AllianceMultiplayerManager { get { return s_instance.m_allianceMultiplayerManager; } }
    public static AllianceTreasuryManager AllianceTreasuryManager { get { return s_instance.m_allianceTreasuryManager; } }
    public static CampaignModeManager CampaignModeManager { get { return s_instance.m_campaignModeManager; } }
    public static DailyBracketManager DailyBracketManager { get { return s_instance.m_dailyBracketManager; } }
    public static DailyGiftManager DailyGiftManager { get { return s_instance.m_dailyGiftManager; } }
    public static RecruitmentManager RecruitmentManager { get { return s_instance.m_recruitmentManager; } }
    public static CFStoreManager StoreManager { get { return s_instance.m_storeManager; } }
    public static DirectOfferManager DirectOfferManager { get { return s_instance.m_directOfferManager; } }

    /// <summary>
    /// The logged in user, as the CF user service holds it.
    /// </summary>
    public static CFUser User
    {
        get
        {
            if (s_instance == null || s_instance.m_onlineServiceManager == null)
            {
                return null;
            }

            return s_instance.m_onlineServiceManager.GetCFService<CFUserService>().User;
        }
    }

    public LoadingText LoadingText { get; set; }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(gameObject);
        ApplyPrefabSettings();

        m_appState = new AppState();
        m_settingsManager = new CFSettingsManager();
        m_onlineServiceManager = new CFOnlineServiceManager();
        m_cloudSaveManager = new CloudSaveManager();
        m_databaseManager = new DatabaseManager();
        m_currentMatchMeta = new MatchMeta();
        m_trackingManager = new TrackingManager();
        m_achievementManager = new AchievementManager();
        m_inboxManager = new InboxManager();
        m_liveEventsManager = new LiveEventsManager();
        m_platformServices = new PlatformServices();
        m_notifications = new NotificationManager();
        m_allianceManager = new AllianceManager();
        m_multiplayerManager = new MultiplayerManager();
        m_allianceMultiplayerManager = new AllianceMultiplayerManager();
        m_allianceTreasuryManager = new AllianceTreasuryManager();
        m_campaignModeManager = new CampaignModeManager();
        m_dailyBracketManager = new DailyBracketManager();
        m_dailyGiftManager = new DailyGiftManager();
        m_recruitmentManager = new RecruitmentManager();
        m_directOfferManager = new DirectOfferManager();
    }

    private void ApplyPrefabSettings()
    {
        TextAsset hierarchy = Resources.Load<TextAsset>(PrefabSettingsFolder + PrefabHierarchy);
        if (hierarchy != null)
        {
            foreach (string line in hierarchy.text.Split('\n'))
            {
                string[] parts = line.Split(':');
                if (parts.Length != 2 || line.StartsWith("#"))
                {
                    continue;
                }

                string[] path = parts[0].Trim().Split('/');
                System.Type parentType = FindComponentType(path[0]);
                Component parent = parentType != null ? GetComponentInChildren(parentType, true) : null;
                if (parent == null)
                {
                    continue;
                }

                GameObject child = new GameObject(path[1]);
                child.transform.SetParent(parent.transform, false);
                foreach (string componentName in parts[1].Split(','))
                {
                    child.AddComponent(FindComponentType(componentName.Trim()));
                }
            }
        }

        foreach (MonoBehaviour component in GetComponentsInChildren<MonoBehaviour>(true))
        {
            TextAsset settings = Resources.Load<TextAsset>(PrefabSettingsFolder + component.GetType().Name);
            if (settings != null)
            {
                JsonUtility.FromJsonOverwrite(settings.text, component);
            }
        }
    }

    private static System.Type FindComponentType(string name)
    {
        return System.Type.GetType(name) ?? typeof(Component).Assembly.GetType("UnityEngine." + name);
    }

    private void Start()
    {
        m_appState.LastAppLoadTime = System.DateTime.UtcNow;
        m_settingsManager.Load();
        m_initialisation = StartCoroutine(Initialise());
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    #endregion

    #region Boot

    /// <summary>
    /// Starts the boot again, as the retry screen does after a failed start.
    /// </summary>
    public void ResetInitialisation()
    {
        if (m_initialisation != null)
        {
            StopCoroutine(m_initialisation);
        }

        m_initialisation = StartCoroutine(Initialise());
    }

    // Loading the boot scene again (the QA customer support login does) starts the game again
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "AppStart")
        {
            ResetInitialisation();
        }
    }

    private void SetLoadingStage(int stage)
    {
        if (LoadingText != null)
        {
            LoadingText.Stage = stage;
        }
    }

    private IEnumerator Initialise()
    {
        SetLoadingStage(1);
        yield return m_onlineServiceManager.Initialise();

        // The services that read their part of the login answer must exist before it comes
        m_onlineServiceManager.GetCFService<CampaignService>();
        m_onlineServiceManager.GetCFService<DailyBracketService>();
        m_onlineServiceManager.GetCFService<DailyGiftService>();
        m_onlineServiceManager.GetCFService<AllianceService>();
        m_onlineServiceManager.GetCFService<AllianceTournamentService>();
        m_onlineServiceManager.GetCFService<DivisionTournamentService>();
        m_onlineServiceManager.GetCFService<RecruitService>();
        m_onlineServiceManager.GetCFService<DirectOfferService>();

        SetLoadingStage(2);
        LoginRequest login = new LoginRequest();
        yield return login.Run();
        if (!login.IsSuccessful)
        {
            Log.Debug("AppManager: login failed, showing the retry screen");
            m_transitionManager.ChangeToScreen("AppReload");
            yield break;
        }

        // A boot started again may have logged in as another user: the HUD shows this one
        m_hud.TopFramePopulator.ImmediateRefresh();

        SetLoadingStage(3);
        yield return m_databaseManager.Load();

        SetLoadingStage(4);
        // The first start on the device is the date that the offers count the user's days from
        CFUtilities.GetUserStartedDateAsEpochTime();
        m_offersManager.Initialise();
        m_initialisation = null;
        m_transitionManager.ChangeToScreenAfterAppLoad();
    }

    /// <summary>
    /// Saves the user's private state to the platform.
    /// </summary>
    public void StorePrivateUserState()
    {
        m_cloudSaveManager.Save();
    }

    #endregion
}
