namespace MelriLor.Core
{
    /// <summary>
    /// The same JSON reader and writer as JSON, under the names that code ported from MiniJSON calls.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return JSON.Deserialise(json);
        }

        public static string Serialize(object value)
        {
            return JSON.Serialise(value);
        }
    }
}
