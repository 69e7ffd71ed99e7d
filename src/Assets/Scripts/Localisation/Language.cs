using UnityEngine;

namespace CF.Languages
{
    /// <summary>
    /// One language that the game's strings are written in: its English name (as the language list
    /// shows it and as it is saved), its ISO code, and the device language that picks it.
    /// </summary>
    public class Language
    {
        private readonly string m_name;
        private readonly string m_languageCode;
        private readonly SystemLanguage m_systemLanguage;

        public Language(string name, string languageCode, SystemLanguage systemLanguage)
        {
            m_name = name;
            m_languageCode = languageCode;
            m_systemLanguage = systemLanguage;
        }

        /// <summary>The language's English name, e.g. "Spanish".</summary>
        public string Name { get { return m_name; } }

        /// <summary>The ISO 639-1 code, e.g. "es".</summary>
        public string LanguageCode { get { return m_languageCode; } }

        /// <summary>The device language that this language is picked for.</summary>
        public SystemLanguage SystemLanguage { get { return m_systemLanguage; } }
    }
}
