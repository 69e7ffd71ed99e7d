using UnityEngine;

/// <summary>
/// The small counters and flags that tracking and the screens keep on the device (sessions,
/// matches started and finished, rate-the-game state, seen headlines...). Keys are short
/// "area:name" strings; the values live in PlayerPrefs under a common prefix.
/// </summary>
public class TrackingStorage
{
    private const string c_keyPrefix = "trk:";

    public int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(c_keyPrefix + key, defaultValue);
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(c_keyPrefix + key, value);
    }

    /// <summary>
    /// Adds amount to the stored value (0 when unset) and returns the new value.
    /// </summary>
    public int IncrementInt(string key, int amount)
    {
        int value = GetInt(key, 0) + amount;
        SetInt(key, value);
        return value;
    }

    public string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(c_keyPrefix + key, defaultValue);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(c_keyPrefix + key, value);
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(c_keyPrefix + key);
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }
}
