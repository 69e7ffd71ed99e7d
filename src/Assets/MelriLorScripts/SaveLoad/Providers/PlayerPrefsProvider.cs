using System.Globalization;
using UnityEngine;

namespace MelriLor.SaveLoad.Providers
{
    /// <summary>
    /// Keeps small settings in the engine's PlayerPrefs, with the types that PlayerPrefs lacks
    /// (long) stored as invariant text. Each write is saved at once.
    /// </summary>
    public static class PlayerPrefsProvider
    {
        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public static bool TryGetLong(string key, out long value)
        {
            return long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public static void SetLong(string key, long value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
