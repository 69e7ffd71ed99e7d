using System.Collections.Generic;
using UnityEngine.Networking;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// One resource of the remote config: a named, versioned set of values, and maybe a payload file that is
    /// downloaded from its URL (Payload is the download while it runs and after).
    /// </summary>
    public class RemoteConfigResource
    {
        private const string VersionKey = "version";
        private const string ValuesKey = "values";
        private const string PayloadURLKey = "payload_url";

        private IDictionary<string, object> m_values = new Dictionary<string, object>();

        public string Name { get; private set; }
        public int Version { get; private set; }
        public string PayloadURL { get; private set; }
        public UnityWebRequest Payload { get; private set; }

        public IDictionary<string, object> Values
        {
            get { return m_values; }
        }

        public RemoteConfigResource(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Reads the resource from the server's JSON, {"version", "values": {...}, "payload_url"}, and starts
        /// downloading its payload when it has one.
        /// </summary>
        public static RemoteConfigResource CreateFromDataTree(string name, IDictionary<string, object> data)
        {
            if (string.IsNullOrEmpty(name) || data == null)
            {
                return null;
            }

            RemoteConfigResource resource = new RemoteConfigResource(name);

            int version;
            Helpers.TryGetNumericValue(data, VersionKey, 0, out version);
            resource.Version = version;

            IDictionary<string, object> values;
            if (Helpers.TryGetTypedValue(data, ValuesKey, out values))
            {
                resource.m_values = values;
            }

            string payloadURL;
            if (Helpers.TryGetTypedValue(data, PayloadURLKey, out payloadURL) && !string.IsNullOrEmpty(payloadURL))
            {
                resource.PayloadURL = payloadURL;
                resource.Payload = UnityWebRequest.Get(payloadURL);
                resource.Payload.SendWebRequest();
            }

            return resource;
        }

        /// <summary>
        /// The value under key, when it is of type T; else defaultValue.
        /// </summary>
        public T GetResourceValue<T>(string key, T defaultValue)
        {
            T value;
            Helpers.TryGetTypedValue(m_values, key, defaultValue, out value);
            return value;
        }

        public override string ToString()
        {
            return string.Format("[RemoteConfigResource: Name={0}, Version={1}, Values={2}, Payload={3}]", Name, Version, m_values.Count, PayloadURL);
        }
    }
}
