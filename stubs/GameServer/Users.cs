// Stand-in for the CF game API and the FenbeLio platform API: the platform's users, clock, remote config,
// private state, cloud save and inbox.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Fields
        private readonly Dictionary<string, string> m_cloud = new Dictionary<string, string>();
        private readonly List<InboxMessage> m_appMessages = new List<InboxMessage>();
        private readonly Dictionary<int, List<InboxMessage>> m_allianceMessages = new Dictionary<int, List<InboxMessage>>();
        private const int CatalogueConfigVersion = 1;

        // The game's message type of a gift to claim (CFInboxMessageType.RewardGacha)
        private const int GlobalGiftMessage = 3;
        #endregion Fields

        private void RegisterUsers()
        {
            On("/user/v1/create_anonymous", false, CreateAnonymous);
            On("/user/v1/login", false, Login);
            On("/user/v1/upgrade", true, Upgrade);
            On("/user/v1/set_alias", true, SetAlias);
            On("/time/v1/now", false, call => call.Answer["time"] = Now);
            On("/remote_config/v1/get", false, GetRemoteConfig);
            On("/private_user_state/v1/get", true, GetPrivateState);
            On("/private_user_state/v1/set", true, SetPrivateState);
            On("/cloud/v1/get", false, GetCloud);
            On("/cloud/v1/set", false, SetCloud);
            On("/inbox/v1.1/get", true, GetInbox);
            On("/inbox/v1.1/set_read/user", true, call => MarkRead(call, false));
            On("/inbox/v1.1/set_read/alliance", true, call => MarkRead(call, true));
            On("/inbox/v1.1/send_message/user", true, SendUserMessage);
        }

        #region Users
        // {auth: {type: "guid", id, token}, client_version} -> {user: {id, alias, auth}}
        private void CreateAnonymous(Call call)
        {
            CheckClientVersion(call);

            IDictionary<string, object> auth = Args.GetDictionary(call.Args, "auth");
            if (auth == null)
            {
                throw Invalid("no auth");
            }
            string type = Args.GetString(auth, "type", "guid");
            string token = Args.GetString(auth, "token", string.Empty);
            if (string.IsNullOrEmpty(token))
            {
                token = NewToken();
            }
            if (FindAccountByAuth(type, token) != null)
            {
                throw new ServerError(ServerError.AuthServiceAlreadyLinked, "these credentials already belong to a user");
            }

            Account account = new Account();
            account.Id = m_nextAccountId++;
            account.ClientVersion = Args.GetString(call.Args, "client_version", string.Empty);
            account.Auths.Add(new AuthEntry { Type = type, Id = Args.GetString(auth, "id", string.Empty), Token = token });
            m_accounts[account.Id] = account;

            call.Answer["user"] = UserData(account, false);
        }

        // {auth_type, token, client_version} -> {user: {id, alias, session_id, auth}}; a customer_support token is the user's ID
        private void Login(Call call)
        {
            CheckClientVersion(call);

            string type = Args.GetString(call.Args, "auth_type", string.Empty);
            string token = Args.GetString(call.Args, "token", string.Empty);
            CheckToken(type, token);

            // QA's customer support login names the user by its ID, the one the game shows for support
            Account account = type == "customer_support" ? (long.TryParse(token, out long id) ? FindAccount(id) : null) : FindAccountByAuth(type, token);
            if (account == null)
            {
                throw new ServerError(ServerError.UserNotFound, "no user logs in with this " + type);
            }

            if (!string.IsNullOrEmpty(account.SessionId))
            {
                m_sessions.Remove(account.SessionId);
            }
            account.SessionId = NewToken();
            account.ClientVersion = Args.GetString(call.Args, "client_version", account.ClientVersion);
            m_sessions[account.SessionId] = account;

            call.Answer["user"] = UserData(account, true);
        }

        // {auth_type, token} -> {user}: links another auth service to the caller
        private void Upgrade(Call call)
        {
            string type = Args.GetString(call.Args, "auth_type", string.Empty);
            string token = Args.GetString(call.Args, "token", string.Empty);
            CheckToken(type, token);

            Account owner = FindAccountByAuth(type, token);
            if (owner != null && owner != call.Account)
            {
                throw new ServerError(ServerError.AuthServiceAlreadyLinked, type + " is already linked to another user");
            }

            AuthEntry existing = call.Account.Auths.Find(a => a.Type == type);
            if (existing != null)
            {
                existing.Token = token;
            }
            else
            {
                call.Account.Auths.Add(new AuthEntry { Type = type, Id = type + ":" + call.Account.Id, Token = token });
            }
            call.Answer["user"] = UserData(call.Account, false);
        }

        // {alias} -> {user}; the CF team takes the alias as its name
        private void SetAlias(Call call)
        {
            string alias = Args.GetString(call.Args, "alias", string.Empty).Trim();
            if (alias.Length == 0)
            {
                throw Invalid("the alias is empty");
            }
            call.Account.Alias = alias;
            if (call.Account.Player != null)
            {
                // The alias is the name others see: the team's name on leaderboards and in alliances
                call.Account.Player.TeamName = alias;
            }
            call.Answer["user"] = UserData(call.Account, false);
        }

        private static void CheckToken(string type, string token)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw Invalid("no auth_type");
            }
            if (string.IsNullOrEmpty(token))
            {
                switch (type)
                {
                    case "facebook":
                        throw new ServerError(ServerError.InvalidFacebookToken, "empty facebook token");
                    case "google":
                        throw new ServerError(ServerError.InvalidGoogleToken, "empty google token");
                    default:
                        throw new ServerError(ServerError.LoginFailed, "empty token");
                }
            }
        }

        private Account FindAccountByAuth(string type, string token)
        {
            foreach (Account account in m_accounts.Values)
            {
                if (account.Auths.Any(a => a.Type == type && a.Token == token))
                {
                    return account;
                }
            }
            return null;
        }

        private static Dictionary<string, object> UserData(Account account, bool withSession)
        {
            List<object> auths = account.Auths.Select(a => (object)new Dictionary<string, object>
            {
                { "type", a.Type }, { "id", a.Id }, { "token", a.Token }
            }).ToList();

            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "id", account.Id },
                { "alias", account.Alias },
                { "auth", auths }
            };
            if (withSession)
            {
                data["session_id"] = account.SessionId;
            }
            return data;
        }
        #endregion Users

        #region Remote config
        // {versions: {name: version}, force} -> {resources: {name: {version, values}}}, the ones newer than held
        private void GetRemoteConfig(Call call)
        {
            bool force = Args.GetBool(call.Args, "force", false);
            IDictionary<string, object> held = Args.GetDictionary(call.Args, "versions") ?? new Dictionary<string, object>();

            Dictionary<string, object> resources = new Dictionary<string, object>();
            int catalogueVersion;
            Dictionary<string, object> catalogue = Catalogue(out catalogueVersion);
            if (m_data.Products.Count > 0 && (force || Args.GetInt(held, "ProductCatalogue", -1) < catalogueVersion))
            {
                resources["ProductCatalogue"] = new Dictionary<string, object>
                {
                    { "version", (long)catalogueVersion },
                    { "values", new Dictionary<string, object> { { "catalogue", Json.Write(catalogue) } } }
                };
            }
            call.Answer["resources"] = resources;
        }
        #endregion Remote config

        #region Private state and cloud
        // {key} -> {key, version, data}
        private void GetPrivateState(Call call)
        {
            string key = Args.GetString(call.Args, "key", "user_state");
            PrivateState state;
            call.Account.PrivateStates.TryGetValue(key, out state);
            call.Answer["key"] = key;
            call.Answer["version"] = state != null ? (long)state.Version : 0L;
            call.Answer["data"] = state != null ? state.Data : new Dictionary<string, object>();
        }

        // {key, version, data} -> {version}: the state kept as the next version
        private void SetPrivateState(Call call)
        {
            string key = Args.GetString(call.Args, "key", "user_state");
            IDictionary<string, object> data = Args.GetDictionary(call.Args, "data");
            if (data == null)
            {
                throw Invalid("no data");
            }

            PrivateState state;
            if (!call.Account.PrivateStates.TryGetValue(key, out state))
            {
                state = new PrivateState();
                call.Account.PrivateStates[key] = state;
            }
            state.Version = Math.Max(state.Version, Args.GetInt(call.Args, "version", 0)) + 1;
            state.Data = new Dictionary<string, object>(data);
            call.Answer["version"] = (long)state.Version;
        }

        // {cloud_id, key} -> {data: "<json>"}, empty when the cloud holds nothing
        private void GetCloud(Call call)
        {
            string data;
            m_cloud.TryGetValue(CloudKey(call), out data);
            call.Answer["data"] = data ?? string.Empty;
        }

        // {cloud_id, key, data: "<json>"} -> {}
        private void SetCloud(Call call)
        {
            m_cloud[CloudKey(call)] = Args.GetString(call.Args, "data", string.Empty);
        }

        private static string CloudKey(Call call)
        {
            string cloudId = Args.GetString(call.Args, "cloud_id", string.Empty);
            if (string.IsNullOrEmpty(cloudId))
            {
                throw Invalid("no cloud_id");
            }
            return cloudId + "/" + Args.GetString(call.Args, "key", string.Empty);
        }
        #endregion Private state and cloud

        #region Inbox
        /// <summary>
        /// Puts an app-wide message carrying a gift in every inbox (of the game's reward type, which the
        /// inbox lets the user claim); returns its GUID.
        /// </summary>
        public string AddGlobalGift(IDictionary<string, object> content, long expiresInSeconds)
        {
            return AddAppMessage(GlobalGiftMessage, content, expiresInSeconds);
        }

        /// <summary>
        /// Puts an app-wide message of the game's type in every inbox; returns its GUID.
        /// </summary>
        public string AddAppMessage(int type, IDictionary<string, object> content, long expiresInSeconds)
        {
            InboxMessage message = NewMessage(type, content);
            if (expiresInSeconds > 0)
            {
                message.Expiry = Now + expiresInSeconds;
            }
            m_appMessages.Add(message);
            return "app:" + message.Id;
        }

        /// <summary>
        /// Puts a message of the game's type in the alliance's inbox, which its members share; returns its GUID.
        /// </summary>
        public string SendAllianceMessage(int allianceId, int type, IDictionary<string, object> content)
        {
            SendToAlliance(allianceId, type, content);
            return "alliance:" + (m_nextMessageId - 1);
        }

        private InboxMessage NewMessage(int type, IDictionary<string, object> content)
        {
            InboxMessage message = new InboxMessage();
            message.Id = m_nextMessageId++;
            message.Type = type;
            message.Created = Now;
            if (content != null)
            {
                message.Content = new Dictionary<string, object>(content);
            }
            return message;
        }

        private InboxMessage SendToUser(Account account, int type, IDictionary<string, object> content, long senderId, long expiry)
        {
            InboxMessage message = NewMessage(type, content);
            message.SenderId = senderId;
            message.Expiry = expiry;
            account.Messages.Add(message);
            return message;
        }

        private void SendToAlliance(int allianceId, int type, IDictionary<string, object> content)
        {
            List<InboxMessage> messages;
            if (!m_allianceMessages.TryGetValue(allianceId, out messages))
            {
                messages = new List<InboxMessage>();
                m_allianceMessages[allianceId] = messages;
            }
            messages.Add(NewMessage(type, content));
        }

        // -> {app: [message...], user: [message...], alliance: [message...]}, the ones not expired
        private void GetInbox(Call call)
        {
            long now = Now;
            Account account = call.Account;
            call.Answer["app"] = m_appMessages.Where(m => !IsExpired(m, now))
                .Select(m => (object)MessageData(m, "app", account.ReadAppMessages.Contains(m.Id))).ToList();
            call.Answer["user"] = account.Messages.Where(m => !IsExpired(m, now))
                .Select(m => (object)MessageData(m, "user", m.Read)).ToList();

            List<object> allianceMessages = new List<object>();
            List<InboxMessage> messages;
            int allianceId = account.Player != null ? account.Player.AllianceId : -1;
            if (allianceId >= 0 && m_allianceMessages.TryGetValue(allianceId, out messages))
            {
                allianceMessages = messages.Where(m => !IsExpired(m, now))
                    .Select(m => (object)MessageData(m, "alliance", account.ReadAllianceMessages.Contains(allianceId + ":" + m.Id))).ToList();
            }
            call.Answer["alliance"] = allianceMessages;
        }

        // {id} -> {}
        private void MarkRead(Call call, bool alliance)
        {
            int id = Args.GetInt(call.Args, "id", -1);
            if (!alliance)
            {
                InboxMessage message = call.Account.Messages.Find(m => m.Id == id);
                if (message == null)
                {
                    throw Invalid("no user message " + id);
                }
                message.Read = true;
                return;
            }

            int allianceId = call.Account.Player != null ? call.Account.Player.AllianceId : -1;
            List<InboxMessage> messages;
            if (allianceId < 0 || !m_allianceMessages.TryGetValue(allianceId, out messages) || !messages.Any(m => m.Id == id))
            {
                throw Invalid("no alliance message " + id);
            }
            call.Account.ReadAllianceMessages.Add(allianceId + ":" + id);
        }

        // {user_id, type, content, expiry_mins, push_notification?} -> {}
        private void SendUserMessage(Call call)
        {
            Account target = FindAccount(Args.GetLong(call.Args, "user_id", -1));
            if (target == null)
            {
                throw new ServerError(ServerError.UserNotFound, "no user " + Args.GetLong(call.Args, "user_id", -1));
            }
            long expiryMinutes = Args.GetLong(call.Args, "expiry_mins", 0);
            SendToUser(target, Args.GetInt(call.Args, "type", 0), Args.GetDictionary(call.Args, "content"), call.Account.Id,
                expiryMinutes > 0 ? Now + expiryMinutes * 60 : -1);
        }

        private static bool IsExpired(InboxMessage message, long now)
        {
            return message.Expiry > 0 && message.Expiry <= now;
        }

        private static Dictionary<string, object> MessageData(InboxMessage message, string recipient, bool read)
        {
            return new Dictionary<string, object>
            {
                { "id", (long)message.Id },
                { "guid", recipient + ":" + message.Id },
                { "type", (long)message.Type },
                { "content", message.Content },
                { "read", read },
                { "sender_id", message.SenderId },
                { "created", message.Created },
                { "expiry", message.Expiry },
                { "event_id", (long)message.EventId }
            };
        }
        #endregion Inbox
    }
}
