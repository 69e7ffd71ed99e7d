using System;
using System.Collections.Generic;
using System.Text;
using MelriLor.AppData;
using MelriLor.Core.BaseAppLib;
using MelriLor.SaveLoad.Providers;
using MelriLor.Toolkit.Screen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers that the game's screens share: time and number formatting, the names of positions and
/// play styles, reading numbers out of server data, and filling scrolling lists.
/// </summary>
public static class CFUtilities
{
    #region Constants

    // Prestige points needed to leave level 1, and the extra needed for each level after it
    private const int PRESTIGE_POINTS_BASE = 100;
    private const int PRESTIGE_POINTS_PER_LEVEL = 50;

    // Where the first launch of the game is remembered
    private const string USER_STARTED_DATE_KEY = "UserStartedDate";

    // Where the tournament tier flags are found under Resources, one sprite a tier
    private const string TIER_FLAG_PATH = "Tournaments/TierFlags/TierFlag_{0}";
    private const string TIER_FLAG_SMALL_PATH = "Tournaments/TierFlags/TierFlagSmall_{0}";

    private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private static readonly string[] s_assetExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".prefab", ".asset", ".mat", ".wav", ".mp3", ".ogg", ".txt", ".json", ".bytes" };

    #endregion

    #region Screen

    /// <summary>
    /// Scales a distance given in reference pixels to this screen's density.
    /// </summary>
    public static int ConvertScreenPixelDistance(int pixels)
    {
        return ScreenDensity.ToDevicePixels(pixels);
    }

    /// <summary>
    /// The size that a RectTransform takes on the screen, in pixels.
    /// </summary>
    public static Vector2 GetPixelSize(RectTransform rectTransform)
    {
        if (rectTransform == null)
        {
            return Vector2.zero;
        }

        Vector2 size = rectTransform.rect.size;
        Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
        float scale = (canvas != null) ? canvas.rootCanvas.scaleFactor : 1.0f;
        return size * scale;
    }

    /// <summary>
    /// True on an iPhone X or a later model with the tall screen and its notch.
    /// </summary>
    public static bool IsIPhoneXOrLater()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return false;
        }

        string model = SystemInfo.deviceModel;
        if (string.IsNullOrEmpty(model) || !model.StartsWith("iPhone", StringComparison.Ordinal))
        {
            return false;
        }

        string[] numbers = model.Substring("iPhone".Length).Split(',');
        int major;
        int minor;
        if (numbers.Length != 2 || !int.TryParse(numbers[0], out major) || !int.TryParse(numbers[1], out minor))
        {
            return false;
        }

        if (major == 10)
        {
            // iPhone10,3 and iPhone10,6 are the iPhone X; the others of that year are the 8 and 8 Plus
            return minor == 3 || minor == 6;
        }

        // The SE models that came later keep the old screen
        if ((major == 12 && minor == 8) || (major == 14 && minor == 6))
        {
            return false;
        }

        return major > 10;
    }

    #endregion

    #region Time

    /// <summary>
    /// The server's time now, in seconds since 1 January 1970 (the time service's estimate), or the
    /// device's clock when the app has no time service.
    /// </summary>
    public static long GetCurrentServerTime()
    {
        if (AppManager.Exists && AppManager.OnlineServiceManager != null)
        {
            MelriLor.FenbeLio.Services.TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.TimeService>();
            if (timeService != null)
            {
                return timeService.ComputedCurrentServerTimeRaw;
            }
        }

        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Seconds since 1 January 1970 (UTC) of the given time.
    /// </summary>
    public static long ConvertDateTimeToEpoch(DateTime dateTime)
    {
        DateTime utc = (dateTime.Kind == DateTimeKind.Local) ? dateTime.ToUniversalTime() : dateTime;
        return (long)(utc - s_epoch).TotalSeconds;
    }

    /// <summary>
    /// When this user first started the game, in seconds since 1 January 1970. The first call
    /// remembers the current time.
    /// </summary>
    public static long GetUserStartedDateAsEpochTime()
    {
        long started;
        if (PlayerPrefsProvider.TryGetLong(USER_STARTED_DATE_KEY, out started))
        {
            return started;
        }

        started = ConvertDateTimeToEpoch(DateTime.UtcNow);
        PlayerPrefsProvider.SetLong(USER_STARTED_DATE_KEY, started);
        return started;
    }

    /// <summary>
    /// A count-down for display: "2d 05h" when a day or more is left, else "05:12:09".
    /// </summary>
    public static string GetFormattedTimeRemaining(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }

        TimeSpan span = TimeSpan.FromSeconds(seconds);
        if (span.TotalDays >= 1.0)
        {
            return string.Format("{0}d {1:00}h", (int)span.TotalDays, span.Hours);
        }

        return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
    }

    public static string GetFormattedTimeRemaining(double seconds)
    {
        return GetFormattedTimeRemaining((long)Math.Ceiling(seconds));
    }

    #endregion

    #region Formatting

    /// <summary>
    /// The colour as six hex digits, RRGGBB, for rich text tags.
    /// </summary>
    public static string ColorToHex(Color color)
    {
        Color32 c = color;
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }

    /// <summary>
    /// "1.12.3" becomes 1012003, so that versions compare as numbers. Parts that are missing count as 0.
    /// </summary>
    public static int ConvertAppVersionToInteger(string version)
    {
        return AppVersion.ToInteger(version);
    }

    /// <summary>
    /// The asset's name from its path in the project: the file name without its extension.
    /// A sprite inside a sheet, "Sheet.Sprite", keeps its dot.
    /// </summary>
    public static string GetAssetNameFromPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        string name = path.Replace('\\', '/');
        int slash = name.LastIndexOf('/');
        if (slash >= 0)
        {
            name = name.Substring(slash + 1);
        }

        for (int i = 0; i < s_assetExtensions.Length; i++)
        {
            if (name.EndsWith(s_assetExtensions[i], StringComparison.OrdinalIgnoreCase))
            {
                return name.Substring(0, name.Length - s_assetExtensions[i].Length);
            }
        }

        return name;
    }

    /// <summary>
    /// Cleans text typed by the user: drops control characters, emoji and rich text brackets,
    /// and keeps line breaks only when they are allowed. Runs of spaces become one.
    /// </summary>
    public static string ValidateInput(string input, bool allowNewLines = false)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        StringBuilder result = new StringBuilder(input.Length);
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];
            if (c == '\r')
            {
                continue;
            }
            if (c == '\n')
            {
                if (allowNewLines)
                {
                    result.Append(c);
                }
                else if (result.Length > 0 && result[result.Length - 1] != ' ')
                {
                    result.Append(' ');
                }
                continue;
            }
            if (char.IsControl(c) || char.IsSurrogate(c) || c == '<' || c == '>')
            {
                continue;
            }
            if (c == ' ' && result.Length > 0 && result[result.Length - 1] == ' ')
            {
                continue;
            }
            result.Append(c);
        }

        return result.ToString();
    }

    #endregion

    #region Positions and styles

    /// <summary>
    /// True for the positions on the offence: QB, RB, WR, TE and C.
    /// </summary>
    public static bool IsOffensivePosition(AthletePosition position)
    {
        switch (position)
        {
            case AthletePosition.QB:
            case AthletePosition.RB:
            case AthletePosition.WR:
            case AthletePosition.TE:
            case AthletePosition.C:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The key of a position's full name ("AthletePosition_QB_Long", or its plural), or the text
    /// itself when it is to be localised.
    /// </summary>
    public static string GetPositionStringLong(AthletePosition position, bool localise = true, bool plural = false, bool upperCase = false)
    {
        string key = "AthletePosition_" + GetPositionCode(position) + "_Long" + (plural ? "_Plural" : string.Empty);
        return Finish(key, localise, upperCase);
    }

    /// <summary>
    /// The key of a position's short name ("AthletePosition_QB_Short"), or the text itself.
    /// </summary>
    public static string GetPositionStringShort(AthletePosition position, bool localise = true, bool upperCase = false)
    {
        string key = "AthletePosition_" + GetPositionCode(position) + "_Short";
        return Finish(key, localise, upperCase);
    }

    /// <summary>
    /// True for the plays of the special teams: kicks, punts and the kneel.
    /// </summary>
    public static bool IsSpecialTeamsPlay(AthleteStyle style)
    {
        return style == AthleteStyle.Punt || style == AthleteStyle.FieldGoal || style == AthleteStyle.OnePointKick || style == AthleteStyle.Kneel;
    }

    /// <summary>
    /// True for the plays in which the ball is kicked.
    /// </summary>
    public static bool IsKickingPlay(AthleteStyle style)
    {
        return style == AthleteStyle.Punt || style == AthleteStyle.FieldGoal || style == AthleteStyle.OnePointKick;
    }

    /// <summary>
    /// The key of a play style's short name ("AthleteStyle_ShortPass_Short"), or the text itself.
    /// </summary>
    public static string GetShortStyleString(AthleteStyle style, bool localise = true)
    {
        return Finish("AthleteStyle_" + style.ToString() + "_Short", localise, false);
    }

    /// <summary>
    /// The key of a play style's full name ("AthleteStyle_ShortPass_Long"), or the text itself.
    /// </summary>
    public static string GetLongStyleString(AthleteStyle style, bool localise = true)
    {
        return Finish("AthleteStyle_" + style.ToString() + "_Long", localise, false);
    }

    /// <summary>
    /// The two letters that stand for a play style in stats and boosts: SP, LP, IR, OR...
    /// </summary>
    public static string GetTwoLetterStyleString(AthleteStyle style)
    {
        switch (style)
        {
            case AthleteStyle.ShortPass: return "SP";
            case AthleteStyle.LongPass: return "LP";
            case AthleteStyle.InsideRun: return "IR";
            case AthleteStyle.OutsideRun: return "OR";
            case AthleteStyle.Punt: return "PT";
            case AthleteStyle.FieldGoal: return "FG";
            case AthleteStyle.OnePointKick: return "XP";
            case AthleteStyle.Kneel: return "KN";
            default: return "--";
        }
    }

    /// <summary>
    /// The stats bucket that a play style is recorded in.
    /// </summary>
    public static StatsRecordPlayStyle AthleteStyleToStatsPlayStyle(AthleteStyle style)
    {
        switch (style)
        {
            case AthleteStyle.LongPass: return StatsRecordPlayStyle.LongPass;
            case AthleteStyle.InsideRun: return StatsRecordPlayStyle.InsideRun;
            case AthleteStyle.OutsideRun: return StatsRecordPlayStyle.OutsideRun;
            case AthleteStyle.Punt: return StatsRecordPlayStyle.Punt;
            case AthleteStyle.Kneel: return StatsRecordPlayStyle.Kneel;
            case AthleteStyle.FieldGoal: return StatsRecordPlayStyle.FieldGoal;
            case AthleteStyle.OnePointKick: return StatsRecordPlayStyle.OnePointKick;
            default: return StatsRecordPlayStyle.ShortPass;
        }
    }

    /// <summary>
    /// The stats field that counts a play's result.
    /// </summary>
    public static StatsFieldForPlay PlayResultToStatsRecord(PlayResult result)
    {
        switch (result)
        {
            case PlayResult.CriticalSuccess: return StatsFieldForPlay.CriticalSuccesses;
            case PlayResult.Success: return StatsFieldForPlay.Successes;
            case PlayResult.CriticalFailure: return StatsFieldForPlay.CriticalFailures;
            default: return StatsFieldForPlay.Failures;
        }
    }

    // The code of a position in the string keys
    private static string GetPositionCode(AthletePosition position)
    {
        switch (position)
        {
            case AthletePosition.MLB: return "ML";
            case AthletePosition.OLB: return "OL";
            default: return position.ToString();
        }
    }

    // A key, or its text when localised
    private static string Finish(string key, bool localise, bool upperCase)
    {
        if (!localise)
        {
            return key;
        }

        string text = key;
        if (AppManager.Exists && AppManager.DatabaseManager != null && AppManager.DatabaseManager.LanguageDatabase != null)
        {
            text = AppManager.DatabaseManager.LanguageDatabase.Translate(key);
        }

        return upperCase ? text.ToUpper() : text;
    }

    #endregion

    #region Progression

    /// <summary>
    /// The prestige points that fill the bar of the given prestige level.
    /// </summary>
    public static int CalculatePrestigePointsForLevel(int level)
    {
        return PRESTIGE_POINTS_BASE + PRESTIGE_POINTS_PER_LEVEL * Mathf.Max(0, level - 1);
    }

    #endregion

    #region Server data

    /// <summary>
    /// Reads a number from server data into value, whatever numeric type it was parsed as.
    /// Leaves value as it was and returns false when the key is missing or not a number.
    /// </summary>
    public static bool TryGetNumericValue<T>(IDictionary<string, object> data, string key, ref T value) where T : struct, IConvertible
    {
        object raw;
        if (data == null || key == null || !data.TryGetValue(key, out raw) || raw == null)
        {
            return false;
        }

        T converted;
        if (MelriLor.FenbeLio.Helpers.TryConvertNumber(raw, out converted))
        {
            value = converted;
            return true;
        }

        return false;
    }

    #endregion

    #region Store

    /// <summary>
    /// The sale running now: of the catalogue's sales not yet expired on the server's clock, the one of
    /// highest priority; null when none runs.
    /// </summary>
    public static MelriLor.Store.SaleInformation GetActiveSale()
    {
        MelriLor.Store.ProductCatalogue catalogue = MelriLor.Core.Singleton<MelriLor.Store.StoreManager>.Instance.Catalogue;
        if (catalogue == null || catalogue.Sales == null)
        {
            return null;
        }

        MelriLor.FenbeLio.Services.TimeService timeService = (AppManager.Exists && AppManager.OnlineServiceManager != null) ? AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.TimeService>() : null;
        DateTime now = (timeService != null) ? timeService.ComputedCurrentServerTime : DateTime.UtcNow;

        MelriLor.Store.SaleInformation activeSale = null;
        foreach (MelriLor.Store.SaleInformation sale in catalogue.Sales)
        {
            if (sale != null && sale.Expires > now && (activeSale == null || sale.Priority > activeSale.Priority))
            {
                activeSale = sale;
            }
        }

        return activeSale;
    }

    #endregion

    #region UI

    /// <summary>
    /// The spinner that covers the screen while a request is with the server, if the scene has one.
    /// </summary>
    public static UiServerRequestDarkenator GetServerRequestDarkenator()
    {
        return UnityEngine.Object.FindObjectOfType<UiServerRequestDarkenator>();
    }

    /// <summary>
    /// Opens the game's support page.
    /// </summary>
    public static void ShowSupportPage()
    {
        Application.OpenURL(Links.Support());
    }

    /// <summary>
    /// Shows the flag of a tournament tier (0 is the first tier), from the sprites that ship with the game.
    /// </summary>
    public static void SetFlagImageFromPayload(Image image, int flagIndex, bool large = true)
    {
        if (image == null)
        {
            return;
        }

        string path = string.Format(large ? TIER_FLAG_PATH : TIER_FLAG_SMALL_PATH, Mathf.Max(0, flagIndex));
        Sprite sprite = Resources.Load<Sprite>(path);
        if (sprite != null)
        {
            image.sprite = sprite;
        }
    }

    /// <summary>
    /// Fills a scrolling list: one populator an item, made from the template under parent when there
    /// are too few. Surplus populators are hidden for reuse when hideUnused is set, else destroyed.
    /// </summary>
    public static void PopulateScrollableList<T, P>(IList<T> items, List<P> populators, GameObject template, Transform parent, bool hideUnused = false) where P : UiPopulator
    {
        int count = (items != null) ? items.Count : 0;

        while (populators.Count < count && template != null)
        {
            GameObject entry = UnityEngine.Object.Instantiate(template, parent, false);
            P populator = entry.GetComponent<P>();
            if (populator == null)
            {
                populator = entry.GetComponentInChildren<P>(true);
            }
            if (populator == null)
            {
                UnityEngine.Object.Destroy(entry);
                break;
            }
            populators.Add(populator);
        }

        for (int i = 0; i < populators.Count; i++)
        {
            if (i < count)
            {
                populators[i].gameObject.SetActive(true);
                populators[i].Populate(items[i]);
            }
            else if (hideUnused)
            {
                populators[i].gameObject.SetActive(false);
            }
        }

        if (!hideUnused)
        {
            for (int i = populators.Count - 1; i >= count; i--)
            {
                // The entry made from the template goes, whose child the populator may be
                Transform entry = populators[i].transform;
                while (entry.parent != null && entry.parent != parent)
                {
                    entry = entry.parent;
                }
                UnityEngine.Object.Destroy(entry.parent == parent ? entry.gameObject : populators[i].gameObject);
                populators.RemoveAt(i);
            }
        }
    }

    #endregion
}
