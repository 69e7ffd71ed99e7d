using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

namespace CF.Online
{
    /// <summary>
    /// The game's online services. Initialise reads where the servers are (Resources/ConnectionConfig),
    /// connects the FenbeLio platform (users, time, remote config, private state, cloud save) and the CF game
    /// server (CFServer and its services), and keeps both completing their requests each frame. It also keeps
    /// the FenbeLio user's credentials on the device, and shows the forced upgrade when the server asks for it.
    /// </summary>
    public class CFOnlineServiceManager
    {
        private const string ConnectionConfigPath = "ConnectionConfig";
        private const string FenbeLioUserKey = "cf:fenbelio_user";
        private const NetworkLogLevel LogLevel = NetworkLogLevel.Minimal;

        // A refresh that is not forced is skipped when the last one is this recent (seconds)
        private const float RefreshInterval = 60.0f;

        // How long a start waits when the last attempt found no server (seconds)
        private const float OfflineRetryDelay = 3.0f;

        private readonly CFServer m_cfServer;
        private readonly RequestErrorHandler m_errorHandler;
        private readonly CFForcedUpgradeHandler m_forceUpgradeHandler;
        private FenbeLioManager m_fenbeLio;
        private bool m_updating;
        private float m_lastRefreshTime = float.MinValue;

        public CFOnlineServiceManager()
        {
            m_forceUpgradeHandler = new CFForcedUpgradeHandler();
            m_forceUpgradeHandler.UpgradeRequested += ShowForcedUpgrade;

            m_errorHandler = new RequestErrorHandler();
            m_errorHandler.ForceUpgradeHandler = m_forceUpgradeHandler;

            m_cfServer = new CFServer(this);
        }

        #region Properties

        /// <summary>
        /// The CF game server and its services.
        /// </summary>
        public CFServer CFServer
        {
            get { return m_cfServer; }
        }

        /// <summary>
        /// The FenbeLio platform; null before Initialise.
        /// </summary>
        public FenbeLioManager FenbeLio
        {
            get { return m_fenbeLio; }
        }

        public RequestErrorHandler ErrorHandler
        {
            get { return m_errorHandler; }
        }

        public CFForcedUpgradeHandler ForceUpgradeHandler
        {
            get { return m_forceUpgradeHandler; }
        }

        /// <summary>
        /// True once the platform is connected and its services have started.
        /// </summary>
        public bool IsFenbeLioOnline
        {
            get { return m_fenbeLio != null && m_fenbeLio.IsReady; }
        }

        public bool IsInitialised
        {
            get { return IsFenbeLioOnline && m_cfServer.IsConnected; }
        }

        /// <summary>
        /// Set when the social login cannot be used: logging in then uses the device's GUID credentials.
        /// </summary>
        public bool ForceGUIDLogin { get; set; }

        /// <summary>
        /// True while RefreshServices is running.
        /// </summary>
        public bool IsRefreshing { get; private set; }

        #endregion

        #region Start

        /// <summary>
        /// Connects the platform and the game server (once; a later call only waits), as the boot does.
        /// Stops here for good when the server has asked for a newer version of the game.
        /// </summary>
        public IEnumerator Initialise()
        {
            while (m_forceUpgradeHandler.IsUpgradeRequired)
            {
                yield return null;
            }

            if (NetworkState.CurrentState == NetworkState.Status.Offline)
            {
                Log.Info("[Online] No server was reached last time; trying again in {0} seconds", OfflineRetryDelay);
                yield return new WaitForSecondsRealtime(OfflineRetryDelay);
            }

            if (IsInitialised)
            {
                yield break;
            }

            CF.Online.ConnectionConfig serverConfig = Resources.Load<CF.Online.ConnectionConfig>(ConnectionConfigPath);
            MelriLor.FenbeLio.ConnectionConfig platformConfig = Resources.Load<MelriLor.FenbeLio.ConnectionConfig>(ConnectionConfigPath);
            if (serverConfig == null || platformConfig == null || string.IsNullOrEmpty(serverConfig.ServerURL))
            {
                Log.Error("[Online] Resources/{0} is missing or names no ServerURL; the game cannot go online", ConnectionConfigPath);
                yield break;
            }

            if (m_fenbeLio == null)
            {
                GameObject host = new GameObject("FenbeLio");
                Object.DontDestroyOnLoad(host);
                m_fenbeLio = host.AddComponent<FenbeLioManager>();
                host.AddComponent<MelriLor.Store.ProductCatalogueConfig>();
                yield return null; // as on the prefab, the catalogue's downloader has started before the platform connects
            }

            m_fenbeLio.ErrorHandler = m_errorHandler;
            m_fenbeLio.Connect(platformConfig);
            m_fenbeLio.AddService(new CFCloudSaveService());
            m_fenbeLio.ServerConnection.SetLanguageAcceptHeader(SystemLanguageHeaderMappings.GetHeaderStringFromSystemLanguage(Application.systemLanguage));

            m_cfServer.Connect(CreateRequestManager(serverConfig, platformConfig.RequestTimeout));

            if (!m_updating)
            {
                m_updating = true;
                m_fenbeLio.StartCoroutine(UpdateRequests());
            }

            Log.Info("[Online] Online services started, game server at {0}", serverConfig.ServerURL);
            yield return null;
        }

        // The game server's request manager: requests go to the config's URL (without its trailing slash, as
        // the request URLs start with one), signed with HMAC-SHA256 keyed with the config's secrets
        private CFRequestManager CreateRequestManager(CF.Online.ConnectionConfig config, float requestTimeout)
        {
            CF.Online.ConnectionConfig serverConfig = ScriptableObject.CreateInstance<CF.Online.ConnectionConfig>();
            serverConfig.name = config.name;
            serverConfig.IsProduction = config.IsProduction;
            serverConfig.PSecretBytes = config.PSecretBytes;
            serverConfig.GSecretBytes = config.GSecretBytes;
            serverConfig.ServerURL = config.ServerURL.TrimEnd('/');

            return new CFRequestManager(serverConfig, new HMACSHA256(config.PSecretBytes), new HMACSHA256(config.GSecretBytes),
                m_errorHandler, LogLevel, requestTimeout);
        }

        // Completes the game server's requests each frame, for as long as the platform's object lives
        private IEnumerator UpdateRequests()
        {
            while (true)
            {
                m_cfServer.Update();
                yield return null;
            }
        }

        #endregion

        #region Services

        public T GetCFService<T>() where T : CFOnlineService
        {
            return m_cfServer.GetService<T>();
        }

        /// <summary>
        /// The platform's service of type T; null before Initialise.
        /// </summary>
        public T GetFenbeLioService<T>() where T : OnlineService
        {
            return m_fenbeLio != null ? m_fenbeLio.GetService<T>() : null;
        }

        /// <summary>
        /// Brings the server's view of the user up to date: the server's clock and the whole user record.
        /// Skipped while a refresh runs, and when not forced and the last refresh is recent.
        /// </summary>
        public void RefreshServices(bool force = false)
        {
            if (IsRefreshing || !IsInitialised)
            {
                return;
            }

            if (!force && Time.realtimeSinceStartup - m_lastRefreshTime < RefreshInterval)
            {
                return;
            }

            m_fenbeLio.StartCoroutine(Refresh());
        }

        private IEnumerator Refresh()
        {
            IsRefreshing = true;
            m_lastRefreshTime = Time.realtimeSinceStartup;

            // A session that the server dropped is opened again by logging in
            if (!GetFenbeLioService<UserService>().IsCurrentUserAuthenticated)
            {
                yield return new FenbeLioLoginRequest().Run();
            }

            TimeService timeService = GetFenbeLioService<TimeService>();
            if (timeService != null)
            {
                yield return timeService.Synchronise().Wait();
            }

            CFUserService userService = GetCFService<CFUserService>();
            if (userService.IsloggedIn)
            {
                yield return userService.Refresh().Wait();
            }

            IsRefreshing = false;
        }

        #endregion

        #region FenbeLio user on the device

        /// <summary>
        /// The FenbeLio user whose credentials this device keeps, or null. A user the platform never registered
        /// (no ID) is not kept.
        /// </summary>
        public static User LoadFenbeLioUserFromDisk()
        {
            string stored = (string)KeyValueStorage.GetValue(FenbeLioUserKey, string.Empty);
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }

            IDictionary<string, object> data = JSON.Deserialise(stored) as IDictionary<string, object>;
            User user = User.CreateFromDataTree(data);
            if (user == null || user.PrimaryAuthService == null)
            {
                return null;
            }

            return user;
        }

        /// <summary>
        /// Keeps the user's credentials on the device (with its session when it is authorised), writing them
        /// through to storage at once when forceSync is set.
        /// </summary>
        public static void SaveFenbeLioUserToDisk(User user, bool isAuthorized, bool forceSync)
        {
            if (user == null || user.FenbeLioID <= 0L || user.PrimaryAuthService == null)
            {
                return;
            }

            KeyValueStorage.SetValue(FenbeLioUserKey, JSON.Serialise(user.ToDataTree(isAuthorized)));
            if (forceSync)
            {
                KeyValueStorage.Flush();
            }
        }

        #endregion

        #region Forced upgrade

        // The server refused this version: the error popup tells the player, and its button opens the store
        // and shows the popup again, as the game cannot go on
        private void ShowForcedUpgrade(MelriLor.FenbeLio.AppIntegration.ForceUpgradeHandler handler)
        {
            if (!AppManager.Exists || AppManager.TransitionManager == null)
            {
                return;
            }

            ErrorContext context = ErrorContext.CreateMessageError("FORCE_UPGRADE_BODY", () =>
            {
                handler.OpenUpgradeLink();
                ShowForcedUpgrade(handler);
            }, handler.Body);
            context.TitleKey = "FORCE_UPGRADE_TITLE";
            context.Button01Key = "FORCE_UPGRADE_BUTTON";

            AppManager.AppState.CurrentErrorContext = context;
            AppManager.TransitionManager.ShowPopup("GenericErrorPopup");
        }

        #endregion
    }
}
