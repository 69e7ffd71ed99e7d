using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

/// <summary>
/// Keeps the player's profile in the cloud, so that a new install finds the player's team again. Save writes
/// this device's profile (which FenbeLio user it is, how to log in as it, and a summary of its progress) to
/// the user's private state and to the cloud. After each FenbeLio login the cloud's profile is read back;
/// when it is another user's, the two profiles are kept for the conflict popup, where the player chooses one.
/// </summary>
public class CloudSaveManager
{
    private const string LogPrefix = "<color=#9bd983>[CloudSave]</color> ";

    private const string OwnerKey = "fenbelio_id";
    private const string MetadataKey = "metadata";
    private const string AuthKey = "auth";

    private bool m_conflictPopupShown;

    #region Profile

    /// <summary>
    /// A summary of a profile's progress, shown side by side in the conflict popup.
    /// </summary>
    public class ProfileMetadata
    {
        private const string PremiumCurrencyKey = "pc";
        private const string SoftCurrencyKey = "sc";
        private const string TrainingPointsKey = "tp";
        private const string MatchCountKey = "matches";

        public int PremiumCurrency { get; set; }
        public int SoftCurrency { get; set; }
        public int TrainingPoints { get; set; }
        public int MatchCount { get; set; }

        public static ProfileMetadata FromData(IDictionary<string, object> data)
        {
            ProfileMetadata metadata = new ProfileMetadata();
            if (data != null)
            {
                int value;
                Helpers.TryGetNumericValue(data, PremiumCurrencyKey, 0, out value);
                metadata.PremiumCurrency = value;
                Helpers.TryGetNumericValue(data, SoftCurrencyKey, 0, out value);
                metadata.SoftCurrency = value;
                Helpers.TryGetNumericValue(data, TrainingPointsKey, 0, out value);
                metadata.TrainingPoints = value;
                Helpers.TryGetNumericValue(data, MatchCountKey, 0, out value);
                metadata.MatchCount = value;
            }
            return metadata;
        }

        public Dictionary<string, object> ToData()
        {
            return new Dictionary<string, object>
            {
                { PremiumCurrencyKey, PremiumCurrency },
                { SoftCurrencyKey, SoftCurrency },
                { TrainingPointsKey, TrainingPoints },
                { MatchCountKey, MatchCount }
            };
        }

        public override string ToString()
        {
            return string.Format("[pc={0}, sc={1}, tp={2}, matches={3}]", PremiumCurrency, SoftCurrency, TrainingPoints, MatchCount);
        }
    }

    /// <summary>
    /// A profile: the FenbeLio user it belongs to, that user's auth services, and its progress.
    /// </summary>
    public class Profile
    {
        private readonly List<UserAuthService> m_authServices = new List<UserAuthService>();

        public long FenbeLioID { get; private set; }
        public ProfileMetadata Metadata { get; private set; }

        public Profile(long fenbeLioID, ProfileMetadata metadata, IList<UserAuthService> authServices)
        {
            FenbeLioID = fenbeLioID;
            Metadata = metadata ?? new ProfileMetadata();
            if (authServices != null)
            {
                m_authServices.AddRange(authServices);
            }
        }

        /// <summary>
        /// Reads a profile from its data, the form ToData writes; null when it names no user.
        /// </summary>
        public static Profile FromData(IDictionary<string, object> data)
        {
            long owner;
            if (data == null || !Helpers.TryGetNumericValue(data, OwnerKey, 0L, out owner) || owner <= 0L)
            {
                return null;
            }

            IDictionary<string, object> metadata;
            Helpers.TryGetTypedValue(data, MetadataKey, out metadata);

            List<UserAuthService> auths = new List<UserAuthService>();
            List<object> authData;
            if (Helpers.TryGetTypedValue(data, AuthKey, out authData))
            {
                for (int i = 0; i < authData.Count; ++i)
                {
                    UserAuthService auth = UserAuthService.CreateFromDataTree(authData[i] as IDictionary<string, object>);
                    if (auth != null)
                    {
                        auths.Add(auth);
                    }
                }
            }

            return new Profile(owner, ProfileMetadata.FromData(metadata), auths);
        }

        public Dictionary<string, object> ToData()
        {
            List<object> auths = new List<object>();
            for (int i = 0; i < m_authServices.Count; ++i)
            {
                auths.Add(m_authServices[i].ToDataTree());
            }

            return new Dictionary<string, object>
            {
                { OwnerKey, FenbeLioID },
                { MetadataKey, Metadata.ToData() },
                { AuthKey, auths }
            };
        }

        /// <summary>
        /// The FenbeLio user of this profile, with the auth services to log in as it.
        /// </summary>
        public User GetUser()
        {
            User user = new User();
            user.FenbeLioID = FenbeLioID;
            for (int i = 0; i < m_authServices.Count; ++i)
            {
                user.SetAuthService(new UserAuthService(m_authServices[i].Type, m_authServices[i].ID, m_authServices[i].Token));
            }
            return user;
        }

        public override string ToString()
        {
            return string.Format("[Profile: FenbeLioID={0}, {1}]", FenbeLioID, Metadata);
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// The cloud's profile, while it conflicts with this device's.
    /// </summary>
    public Profile ServerProfile { get; private set; }

    /// <summary>
    /// This device's profile, while the cloud's conflicts with it.
    /// </summary>
    public Profile LocalProfile { get; private set; }

    public bool HasConflict
    {
        get { return ServerProfile != null && LocalProfile != null; }
    }

    /// <summary>
    /// True when there is a conflict the player has not been asked about yet.
    /// </summary>
    public bool ShouldShowConflictPopup
    {
        get { return HasConflict && !m_conflictPopupShown; }
    }

    /// <summary>
    /// The profile the player chose in the conflict popup, until the cached profiles are cleared.
    /// </summary>
    public Profile ChosenProfile { get; private set; }

    #endregion

    #region Public functions

    public static void Log(string message)
    {
        MelriLor.Core.Log.Info(LogPrefix + message);
    }

    /// <summary>
    /// Called after each FenbeLio login: reads the cloud's profile and looks for a conflict.
    /// </summary>
    public void OnFenbeLioLogin()
    {
        if (!AppManager.Exists)
        {
            return;
        }

        AppManager.Instance.StartCoroutine(CheckCloudProfile());
    }

    /// <summary>
    /// Writes this device's profile to the user's private state and to the cloud.
    /// </summary>
    public void Save()
    {
        UserService userService = GetFenbeLioService<UserService>();
        if (userService == null || !userService.IsCurrentUserAuthenticated)
        {
            return;
        }

        Profile local = CreateLocalProfile(userService.CurrentUser);
        Dictionary<string, object> data = local.ToData();

        PrivateUserStateService privateState = GetFenbeLioService<PrivateUserStateService>();
        if (privateState != null)
        {
            privateState.LocalData = data;
            privateState.Store();
        }

        CloudSaveService cloud = GetFenbeLioService<CloudSaveService>();
        if (cloud != null && !HasConflict)
        {
            cloud.WriteToCloud(privateState != null ? privateState.LocalDataKey : PrivateUserStateService.DefaultDataKey, data);
        }

        Log(string.Format("Saved profile {0}", local));
    }

    /// <summary>
    /// The cloud save screen: reads the cloud's profile now and, when it is another user's, lets the player
    /// choose between the two in the conflict popup; else this device's profile is saved to the cloud.
    /// </summary>
    public void ShowUI()
    {
        if (!AppManager.Exists)
        {
            return;
        }

        AppManager.Instance.StartCoroutine(ShowCloudProfiles());
    }

    public void ShowConflictPopup()
    {
        m_conflictPopupShown = true;
        AppManager.TransitionManager.ShowPopup("CloudConflictPopup");
    }

    /// <summary>
    /// The player's choice in the conflict popup. The cloud's profile is kept in the cloud (the popup then
    /// logs in as its user); this device's profile replaces the cloud's.
    /// </summary>
    public void ChooseProfile(Profile profile)
    {
        if (profile == null)
        {
            return;
        }

        ChosenProfile = profile;
        Log(string.Format("Player chose the {0} profile {1}", profile == ServerProfile ? "cloud" : "local", profile));

        CloudSaveService cloud = GetFenbeLioService<CloudSaveService>();
        if (profile == ServerProfile)
        {
            if (cloud != null && cloud.HasConflict)
            {
                cloud.ResolveWithCloud();
            }
        }
        else
        {
            ServerProfile = null;
            Save();
        }
    }

    public void ClearCachedProfiles()
    {
        ServerProfile = null;
        LocalProfile = null;
        ChosenProfile = null;
        m_conflictPopupShown = false;
    }

    #endregion

    #region Private functions

    private IEnumerator ShowCloudProfiles()
    {
        yield return CheckCloudProfile();

        if (HasConflict)
        {
            ShowConflictPopup();
        }
    }

    private IEnumerator CheckCloudProfile()
    {
        UserService userService = GetFenbeLioService<UserService>();
        CFCloudSaveService cloud = GetFenbeLioService<CloudSaveService>() as CFCloudSaveService;
        if (userService == null || cloud == null || !userService.IsCurrentUserAuthenticated)
        {
            yield break;
        }

        AsyncFenbeLioOperation<bool> read = cloud.ReadFromCloud();
        yield return read.Wait();
        if (!read.IsSuccessful)
        {
            Log("Could not read the cloud profile");
            yield break;
        }

        // The local profile's wallet and records come with the CF login, which follows the FenbeLio one
        CFUserService cfUserService = AppManager.OnlineServiceManager.GetCFService<CFUserService>();
        while (!cfUserService.IsloggedIn)
        {
            yield return null;
        }

        Profile cloudProfile = null;
        if (!string.IsNullOrEmpty(cloud.CloudData))
        {
            IDictionary<string, object> cloudData = MelriLor.Core.Json.Deserialize(cloud.CloudData) as IDictionary<string, object>;
            IDictionary<string, object> profileData;
            if (cloudData != null && Helpers.TryGetTypedValue(cloudData, "data", out profileData))
            {
                cloudProfile = Profile.FromData(profileData);
            }
        }

        if (cloudProfile != null && cloudProfile.FenbeLioID != userService.CurrentUser.FenbeLioID)
        {
            ServerProfile = cloudProfile;
            LocalProfile = CreateLocalProfile(userService.CurrentUser);
            m_conflictPopupShown = false;
            Log(string.Format("Conflict: cloud {0}, local {1}", ServerProfile, LocalProfile));
        }
        else if (cloudProfile == null)
        {
            // The cloud has no profile yet: this device's becomes it
            Save();
        }
    }

    private static Profile CreateLocalProfile(User fenbeLioUser)
    {
        ProfileMetadata metadata = new ProfileMetadata();
        CFUser user = AppManager.User;
        if (user != null)
        {
            metadata.PremiumCurrency = user.Wallet.PremiumCurrency;
            metadata.SoftCurrency = user.Wallet.SoftCurrency;
            metadata.TrainingPoints = user.Wallet.TrainingPoints;
            metadata.MatchCount = user.AllTimeStats.CachedRecord.TotalGames;
        }

        return new Profile(fenbeLioUser.FenbeLioID, metadata, fenbeLioUser.AllAuthServices);
    }

    private static T GetFenbeLioService<T>() where T : OnlineService
    {
        if (!AppManager.Exists || AppManager.OnlineServiceManager == null)
        {
            return null;
        }
        return AppManager.OnlineServiceManager.GetFenbeLioService<T>();
    }

    #endregion
}
