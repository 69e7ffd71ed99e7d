using System.Collections.Generic;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// A FenbeLio platform user: the ID, the alias, the session that logging in opened, and the auth
    /// services the user logs in with. The first auth service is the primary one.
    /// </summary>
    public class User
    {
        private const string IDKey = "id";
        private const string AliasKey = "alias";
        private const string SessionKey = "session_id";
        private const string AnonymousKey = "anonymous";
        private const string AuthKey = "auth";

        private List<UserAuthService> m_authServices = new List<UserAuthService>();

        public long FenbeLioID { get; set; }
        public string Alias { get; set; }
        public string SessionID { get; set; }

        public List<UserAuthService> AllAuthServices { get { return m_authServices; } }

        public UserAuthService PrimaryAuthService
        {
            get { return m_authServices.Count > 0 ? m_authServices[0] : null; }
        }

        /// <summary>
        /// True while the user logs in only with the device's GUID, with no social account linked.
        /// </summary>
        public bool IsAnonymous
        {
            get
            {
                for (int i = 0; i < m_authServices.Count; ++i)
                {
                    if (m_authServices[i].Type != Services.UserService.GuidAuthType)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public User()
        {
            Alias = string.Empty;
            SessionID = string.Empty;
        }

        /// <summary>
        /// A user known by one auth service, as stored on the device before logging in.
        /// </summary>
        public User(string authType, string authID, string token, long fenbeLioID)
            : this()
        {
            FenbeLioID = fenbeLioID;
            if (!string.IsNullOrEmpty(authType))
            {
                m_authServices.Add(new UserAuthService(authType, authID, token));
            }
        }

        public UserAuthService GetAuthService(string type)
        {
            return m_authServices.Find(auth => auth.Type == type);
        }

        /// <summary>
        /// Adds the auth service, or replaces the one of the same type.
        /// </summary>
        public void SetAuthService(UserAuthService authService)
        {
            if (authService == null)
            {
                return;
            }

            int index = m_authServices.FindIndex(auth => auth.Type == authService.Type);
            if (index >= 0)
            {
                m_authServices[index] = authService;
            }
            else
            {
                m_authServices.Add(authService);
            }
        }

        /// <summary>
        /// Reads a user from the JSON the platform answers with:
        /// {"id", "alias", "session_id", "auth": [{"type", "id", "token"}, ...]}. Null when there is no ID.
        /// </summary>
        public static User CreateFromDataTree(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return null;
            }

            User user = new User();
            user.LoadFromDataTree(data);
            return user.FenbeLioID > 0L ? user : null;
        }

        /// <summary>
        /// Takes in the fields that the data holds; the ones it lacks are kept. Tokens the data leaves
        /// empty keep their stored value.
        /// </summary>
        public void LoadFromDataTree(IDictionary<string, object> data)
        {
            long id;
            if (Helpers.TryGetNumericValue(data, IDKey, 0L, out id))
            {
                FenbeLioID = id;
            }

            string alias;
            if (Helpers.TryGetTypedValue(data, AliasKey, out alias))
            {
                Alias = alias;
            }

            string session;
            if (Helpers.TryGetTypedValue(data, SessionKey, out session))
            {
                SessionID = session;
            }

            List<object> auths;
            if (Helpers.TryGetTypedValue(data, AuthKey, out auths))
            {
                List<UserAuthService> loaded = new List<UserAuthService>();
                for (int i = 0; i < auths.Count; ++i)
                {
                    UserAuthService auth = UserAuthService.CreateFromDataTree(auths[i] as IDictionary<string, object>);
                    if (auth == null)
                    {
                        continue;
                    }

                    UserAuthService known = GetAuthService(auth.Type);
                    if (string.IsNullOrEmpty(auth.Token) && known != null)
                    {
                        auth.Token = known.Token;
                    }
                    loaded.Add(auth);
                }
                m_authServices = loaded;
            }
        }

        /// <summary>
        /// The user as JSON data, the form LoadFromDataTree reads. The session is left out unless asked for.
        /// </summary>
        public Dictionary<string, object> ToDataTree(bool includeSession = false)
        {
            List<object> auths = new List<object>();
            for (int i = 0; i < m_authServices.Count; ++i)
            {
                auths.Add(m_authServices[i].ToDataTree());
            }

            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { IDKey, FenbeLioID },
                { AliasKey, Alias ?? string.Empty },
                { AuthKey, auths }
            };

            if (includeSession)
            {
                data[SessionKey] = SessionID ?? string.Empty;
            }

            return data;
        }

        public override string ToString()
        {
            return string.Format("[User: FenbeLioID={0}, Alias={1}, Auth={2}]", FenbeLioID, Alias, PrimaryAuthService);
        }
    }
}
