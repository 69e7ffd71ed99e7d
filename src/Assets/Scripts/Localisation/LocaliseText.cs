using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows the text of a string key, in the current language, on the Text beside it. The text follows
/// language changes. A screen may put its own text in place of the localised one (OverrideText),
/// for instance the localised text formatted with values; OnLocalise tells it when to do so again.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocaliseText : MonoBehaviour
{
    #region Fields

    [SerializeField] private string m_key = string.Empty;

    [SerializeField] private bool m_upperCase = false;

    /// <summary>Raised each time the text has been localised (key set, language changed).</summary>
    public UnityEvent OnLocalise = new UnityEvent();

    private Text m_text;
    private string m_localisedText = string.Empty;
    private string m_overrideText = null;
    private bool m_listening = false;

    #endregion

    #region Properties

    /// <summary>The string key; setting it localises the text.</summary>
    public string Key
    {
        get { return m_key; }
        set { SetKey(value); }
    }

    /// <summary>The key's text in the current language.</summary>
    public string LocalisedText
    {
        get { return m_localisedText; }
    }

    /// <summary>Text shown instead of the localised text, until the key is set again. Null shows the localised text.</summary>
    public string OverrideText
    {
        get { return m_overrideText; }
        set
        {
            m_overrideText = value;
            Apply();
        }
    }

    /// <summary>The colour of the text.</summary>
    public Color Color
    {
        get { return Label != null ? Label.color : Color.white; }
        set
        {
            if (Label != null)
            {
                Label.color = value;
            }
        }
    }

    private Text Label
    {
        get
        {
            if (m_text == null)
            {
                m_text = GetComponent<Text>();
            }
            return m_text;
        }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        Localise();
    }

    private void OnEnable()
    {
        if (!m_listening)
        {
            LanguageDatabase.LanguageChanged += OnLanguageChanged;
            m_listening = true;
        }
        Localise();
    }

    private void OnDisable()
    {
        if (m_listening)
        {
            LanguageDatabase.LanguageChanged -= OnLanguageChanged;
            m_listening = false;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the text of this key. Any override text is dropped.
    /// </summary>
    public void SetKey(string key)
    {
        m_key = key ?? string.Empty;
        m_overrideText = null;
        Localise();
    }

    /// <summary>
    /// Looks the key up again in the current language, shows it and raises OnLocalise.
    /// </summary>
    public void Localise()
    {
        m_localisedText = Translate(m_key);
        if (m_upperCase)
        {
            m_localisedText = m_localisedText.ToUpper();
        }
        Apply();

        if (OnLocalise != null)
        {
            OnLocalise.Invoke();
        }
    }

    #endregion

    #region Utilities

    private void OnLanguageChanged()
    {
        Localise();
    }

    private void Apply()
    {
        if (Label != null)
        {
            Label.text = (m_overrideText != null) ? m_overrideText : m_localisedText;
        }
    }

    private static string Translate(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        LanguageDatabase database = LanguageDatabase.Current;
        return (database != null) ? database.Translate(key) : key;
    }

    #endregion
}
