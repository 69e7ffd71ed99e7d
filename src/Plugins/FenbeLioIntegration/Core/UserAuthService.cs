using System.Collections.Generic;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// One way a FenbeLio user logs in: the service's type ("guid" for an anonymous device user,
    /// "facebook", "google"), the user's ID at that service, and the token that proves it.
    /// </summary>
    public class UserAuthService
    {
        public const string TypeKey = "type";
        public const string IDKey = "id";
        public const string TokenKey = "token";

        public string Type { get; private set; }
        public string ID { get; private set; }
        public string Token { get; set; }

        public UserAuthService(string type, string id, string token)
        {
            Type = type ?? string.Empty;
            ID = id ?? string.Empty;
            Token = token ?? string.Empty;
        }

        /// <summary>
        /// Reads an auth service from its JSON form, {"type", "id", "token"}; null when the type is missing.
        /// </summary>
        public static UserAuthService CreateFromDataTree(IDictionary<string, object> data)
        {
            string type;
            if (data == null || !Helpers.TryGetTypedValue(data, TypeKey, out type) || string.IsNullOrEmpty(type))
            {
                return null;
            }

            string id;
            Helpers.TryGetTypedValue(data, IDKey, string.Empty, out id);
            if (string.IsNullOrEmpty(id))
            {
                long numericId;
                if (Helpers.TryGetNumericValue(data, IDKey, 0L, out numericId))
                {
                    id = numericId.ToString();
                }
            }

            string token;
            Helpers.TryGetTypedValue(data, TokenKey, string.Empty, out token);

            return new UserAuthService(type, id, token);
        }

        public Dictionary<string, object> ToDataTree()
        {
            return new Dictionary<string, object>
            {
                { TypeKey, Type },
                { IDKey, ID },
                { TokenKey, Token }
            };
        }

        public override string ToString()
        {
            return string.Format("[UserAuthService: Type={0}, ID={1}]", Type, ID);
        }
    }
}
