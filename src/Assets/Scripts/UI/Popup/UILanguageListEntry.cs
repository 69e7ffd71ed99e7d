/*
 * Represents one language in the change-language popup: it shows the language's native name on two
 * buttons and reports clicks to the popup manager. Selected and Deselected switch which of the two
 * buttons is active, so exactly one of them shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLanguageListEntry : MonoBehaviour
{
    private string m_language;

    public GameObject regularButton;
    public Text regularButtonText;
    public GameObject deactivatedButton;
    public Text deactivatedButtonText;

    private UiChangeLanguagePopupManager m_UiLanguagePopupManager;

    public string Language
    {
        get
        {
            return m_language;
        }
    }

    /// <summary>
    /// Stores the raw language string, which Language returns later. The name falls back to the
    /// upper-cased string when no AppManager exists.
    /// </summary>
    public void IntialiseWithLanguage ( string language )
    {
        m_language = language;

        string nativeLanguageName = language.ToUpper();

        if ( AppManager.Exists )
        {
            // Spaces become underscores to form the key, so a two-word language such as
            // "Simplified Chinese" is looked up as "Language_Simplified_Chinese".
            nativeLanguageName = AppManager.DatabaseManager.LanguageDatabase.Translate ( "Language_" + language.Replace(' ', '_') );
        }

        regularButtonText.text = nativeLanguageName;
        deactivatedButtonText.text = nativeLanguageName;
    }

    public void OnClicked()
    {
        // The popup manager is searched for on the first click only and cached after that; if none
        // is found, the error is logged and the click is dropped.
        if ( m_UiLanguagePopupManager == null )
        {
            m_UiLanguagePopupManager = FindObjectOfType<UiChangeLanguagePopupManager>();

            if ( m_UiLanguagePopupManager == null )
            {
                Debug.LogError ( "UiLanguageListEntry :: NO UI MANAGER ON CHANGE LANGUAGE POPUP SCENE ?" );

                return;
            }
        }

        m_UiLanguagePopupManager.OnLanguageSelected ( this );
    }

    public void Selected()
    {
        // Shows the deactivated version of the button and hides the regular one.
        deactivatedButton.SetActive ( true );
        regularButton.SetActive ( false );
    }

    public void Deselected()
    {
        regularButton.SetActive ( true );
        deactivatedButton.SetActive ( false );
    }
}
