using System;
using System.Collections.Generic;
using System.Globalization;
using CF.Languages;
using MelriLor.Core;
using MelriLor.PikPikData;
using MelriLor.SaveLoad.Providers;
using UnityEngine;

/// <summary>
/// The game's strings in each language, read from the string table that ships with the game
/// (Resources/Localisation/Strings: one line a key, a column a language, tab separated; the first
/// line names the languages, the "#code" line gives their codes). Translates keys in the chosen language,
/// falling back to English, and remembers the player's choice.
/// </summary>
public class LanguageDatabase
{
    #region Constants

    public const string StringTablePath = "Localisation/Strings";
    public const string CreditsPath = "Localisation/Credits";
    public const string DefaultLanguage = "English";

    private const string LanguagePrefsKey = "Language";
    private const string CodeRowMarker = "#code";

    #endregion

    #region Fields

    private static LanguageDatabase s_current;

    private readonly List<Language> m_languages = new List<Language>();
    private readonly Dictionary<string, Dictionary<string, string>> m_strings = new Dictionary<string, Dictionary<string, string>>();
    private Language m_currentLanguage;
    private CultureInfo m_cultureInfo = CultureInfo.InvariantCulture;

    #endregion

    #region Events

    /// <summary>Raised after the language has changed, so that the texts on screen localise again.</summary>
    public static event Action LanguageChanged;

    #endregion

    #region Construction

    public LanguageDatabase()
    {
        s_current = this;
        Load();
    }

    #endregion

    #region Properties

    /// <summary>The database in use, for the text components.</summary>
    public static LanguageDatabase Current { get { return s_current; } }

    /// <summary>The English names of all the languages, in the table's order (a copy the caller may sort).</summary>
    public List<string> AllLanguagesList
    {
        get
        {
            List<string> names = new List<string>(m_languages.Count);
            for (int i = 0; i < m_languages.Count; i++)
            {
                names.Add(m_languages[i].Name);
            }
            return names;
        }
    }

    /// <summary>The name of the language in use.</summary>
    public string CurrentLanguageResource
    {
        get { return m_currentLanguage != null ? m_currentLanguage.Name : DefaultLanguage; }
    }

    /// <summary>The language in use.</summary>
    public Language CurrentLanguage
    {
        get { return m_currentLanguage; }
    }

    /// <summary>The culture of the language in use, for formatting numbers.</summary>
    public CultureInfo CultureInfo
    {
        get { return m_cultureInfo; }
    }

    /// <summary>How many strings the language in use has; 0 when the table did not load.</summary>
    public int Count
    {
        get
        {
            Dictionary<string, string> strings = CurrentStrings;
            return strings != null ? strings.Count : 0;
        }
    }

    /// <summary>The credits text, in the language in use when it has its own.</summary>
    public TextAsset Credits
    {
        get
        {
            TextAsset credits = null;
            if (m_currentLanguage != null)
            {
                credits = Resources.Load<TextAsset>(CreditsPath + "_" + m_currentLanguage.LanguageCode);
            }
            return credits != null ? credits : Resources.Load<TextAsset>(CreditsPath);
        }
    }

    private Dictionary<string, string> CurrentStrings
    {
        get
        {
            Dictionary<string, string> strings;
            if (m_currentLanguage != null && m_strings.TryGetValue(m_currentLanguage.Name, out strings))
            {
                return strings;
            }
            return null;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>The key's text in the language in use, else in English, else the key itself.</summary>
    public string Translate(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        string text;
        Dictionary<string, string> strings = CurrentStrings;
        if (strings != null && strings.TryGetValue(key, out text))
        {
            return text;
        }

        Dictionary<string, string> english;
        if (m_strings.TryGetValue(DefaultLanguage, out english) && english.TryGetValue(key, out text))
        {
            return text;
        }

        return key;
    }

    /// <summary>The key's text with {0}, {1}... filled in with the values, formatted for the language.</summary>
    public string TranslateWithParameters(string key, params object[] parameters)
    {
        return LocalizedFormat(Translate(key), parameters);
    }

    /// <summary>string.Format with the culture of the language in use.</summary>
    public string LocalizedFormat(string format, params object[] parameters)
    {
        if (format == null)
        {
            return string.Empty;
        }

        if (parameters == null || parameters.Length == 0)
        {
            return format;
        }

        try
        {
            return string.Format(m_cultureInfo, format, parameters);
        }
        catch (FormatException)
        {
            Log.Warning("LanguageDatabase: bad format string \"{0}\"", format);
            return format;
        }
    }

    /// <summary>True when the table has the key.</summary>
    public bool HasKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }

        Dictionary<string, string> strings = CurrentStrings;
        Dictionary<string, string> english;
        return (strings != null && strings.ContainsKey(key))
            || (m_strings.TryGetValue(DefaultLanguage, out english) && english.ContainsKey(key));
    }

    /// <summary>
    /// The suffix that makes a number ordinal ("st" of 1st) in the language in use; empty when the
    /// language writes none.
    /// </summary>
    public string GetOrdinalTranslation(int number)
    {
        string key = "Ordinal_Other";
        if (m_currentLanguage == null || m_currentLanguage.LanguageCode == "en")
        {
            int lastTwo = Math.Abs(number) % 100;
            int last = Math.Abs(number) % 10;
            if (lastTwo < 11 || lastTwo > 13)
            {
                if (last == 1)
                {
                    key = "Ordinal_1";
                }
                else if (last == 2)
                {
                    key = "Ordinal_2";
                }
                else if (last == 3)
                {
                    key = "Ordinal_3";
                }
            }
        }

        return HasKey(key) ? Translate(key) : string.Empty;
    }

    /// <summary>Uses the named language from now on, and remembers the choice.</summary>
    public void SetLanguage(string languageName)
    {
        Language language = FindLanguage(languageName);
        if (language == null)
        {
            Log.Warning("LanguageDatabase: no language named {0}", languageName);
            return;
        }

        PlayerPrefsProvider.SetString(LanguagePrefsKey, language.Name);
        Use(language);
    }

    /// <summary>Moves to the next language of the list, after the last back to the first.</summary>
    public void NextLanguage()
    {
        if (m_languages.Count == 0)
        {
            return;
        }

        int index = m_languages.IndexOf(m_currentLanguage);
        SetLanguage(m_languages[(index + 1) % m_languages.Count].Name);
    }

    #endregion

    #region Loading

    private void Load()
    {
        TextAsset table = Resources.Load<TextAsset>(StringTablePath);
        if (table == null)
        {
            Log.Error("LanguageDatabase: no string table at Resources/{0}", StringTablePath);
            return;
        }

        TabSeparatedTable sheet = new TabSeparatedTable(table.text);
        string[] names = sheet.Columns;
        string[] codes = sheet.FindCommentRow(CodeRowMarker);

        for (int column = 1; column < names.Length; column++)
        {
            string name = names[column].Trim();
            string code = (codes != null && column < codes.Length) ? codes[column].Trim() : string.Empty;
            m_languages.Add(new Language(name, code, ToSystemLanguage(name)));
            m_strings[name] = new Dictionary<string, string>();
        }

        for (int i = 0; i < sheet.Rows.Count; i++)
        {
            string[] cells = sheet.Rows[i];
            string key = cells[0].Trim();
            for (int column = 1; column < cells.Length && column < names.Length; column++)
            {
                if (cells[column].Length > 0)
                {
                    m_strings[m_languages[column - 1].Name][key] = cells[column];
                }
            }
        }

        string saved = PlayerPrefsProvider.GetString(LanguagePrefsKey, string.Empty);
        Language chosen = FindLanguage(saved);
        if (chosen == null)
        {
            chosen = FindLanguage(UnityEngine.Application.systemLanguage);
        }
        if (chosen == null)
        {
            chosen = FindLanguage(DefaultLanguage);
        }
        if (chosen == null && m_languages.Count > 0)
        {
            chosen = m_languages[0];
        }
        Use(chosen);
    }

    private void Use(Language language)
    {
        m_currentLanguage = language;
        m_cultureInfo = CultureInfo.InvariantCulture;
        if (language != null && !string.IsNullOrEmpty(language.LanguageCode))
        {
            try
            {
                m_cultureInfo = CultureInfo.GetCultureInfo(language.LanguageCode);
            }
            catch (CultureNotFoundException)
            {
                m_cultureInfo = CultureInfo.InvariantCulture;
            }
        }

        if (LanguageChanged != null)
        {
            LanguageChanged();
        }
    }

    private Language FindLanguage(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        for (int i = 0; i < m_languages.Count; i++)
        {
            if (string.Equals(m_languages[i].Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return m_languages[i];
            }
        }
        return null;
    }

    private Language FindLanguage(SystemLanguage systemLanguage)
    {
        for (int i = 0; i < m_languages.Count; i++)
        {
            if (m_languages[i].SystemLanguage == systemLanguage)
            {
                return m_languages[i];
            }
        }
        return null;
    }

    private static SystemLanguage ToSystemLanguage(string name)
    {
        SystemLanguage result;
        return Enum.TryParse(name.Replace(" ", string.Empty), true, out result) ? result : SystemLanguage.Unknown;
    }

    #endregion
}
