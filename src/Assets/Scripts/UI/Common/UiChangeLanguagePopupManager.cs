/*
 * Builds the language picker from the language database. The languages are sorted alphabetically
 * with English moved to the top, and each one fills a pre-made child entry of UiLanguagesList. The
 * entry matching the current language is marked selected. Choosing a different entry moves the
 * selection, switches the database language and refreshes the top frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiChangeLanguagePopupManager : MonoBehaviour 
{
    #region Fields

    public RectTransform UiLanguagesList;

    private string[] m_AllLanguagesAvailable;

    private UiLanguageListEntry m_currentLanguageEntry;

    #endregion

    #region Monobehaviour

    private void Awake()
    {
        Initialise();
    }

    #endregion

    #region Public Methods

    public void Initialise()
    {
        // The database's list is sorted and reordered in place, not copied.
        List<string> allLanguages = AppManager.DatabaseManager.LanguageDatabase.AllLanguagesList;

        // sort languages in alphabetical order
        allLanguages.Sort();

        //check for English
        if (allLanguages[0] != "English")
        {
            allLanguages.Remove("English");
            allLanguages.Insert(0, "English");
        }

        string CurrentLanguage = AppManager.DatabaseManager.LanguageDatabase.CurrentLanguageResource;

        for(int i=0; i<allLanguages.Count; i++)
        {
            // Child 0 of UiLanguagesList holds no language entry, so language i goes into child
            // i+1; languages beyond the available children are dropped, with a log message.
            int objIndex = i+1; 

            if (objIndex >= UiLanguagesList.childCount)
            {
                Debug.Log("UiChangeLanguagePopupManager :: Initialise :: MORE LANGUAGE RESOURCES THAN OBJECTS..");
                break;
            }

            Transform listEntryTrans = UiLanguagesList.GetChild(objIndex);
            listEntryTrans.gameObject.SetActive(true);
            UiLanguageListEntry listEntry = listEntryTrans.GetChild(0).GetComponent<UiLanguageListEntry>();
            listEntry.IntialiseWithLanguage(allLanguages[i]);

            // Only an entry matching the current language sets m_currentLanguageEntry, which
            // OnLanguageSelected relies on.
            if (allLanguages[i] == CurrentLanguage)
            {
                listEntry.Selected();
                m_currentLanguageEntry = listEntry;
            }
            else
            {
                listEntry.Deselected();
            }
        }

        // Hides the children after the last used entry.
        for (int i=allLanguages.Count+1; i<UiLanguagesList.childCount; i++)
        {
            UiLanguagesList.GetChild(i).gameObject.SetActive(false);
        }

        // dynamically set the menu extent based on the number of languages
        UiLanguagesList.sizeDelta = new Vector2(UiLanguagesList.sizeDelta.x, 800 + 90*Mathf.Max(0, allLanguages.Count-10));
    }

    public void OnLanguageSelected( UiLanguageListEntry languageEntry )
    {
        // Selecting the language that is already selected does nothing.
        if (languageEntry.Language != m_currentLanguageEntry.Language)
        {
            m_currentLanguageEntry.Deselected();
            m_currentLanguageEntry = languageEntry;
            m_currentLanguageEntry.Selected();
            OnLanguageChanged();
        }
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Applies the new language to the database and then refreshes the top frame at once.
    /// </summary>
    private void OnLanguageChanged()
    {
        Debug.Log("LANGUAGE SELECTED = "+m_currentLanguageEntry.Language);

        AppManager.DatabaseManager.LanguageDatabase.SetLanguage(m_currentLanguageEntry.Language);

        AppManager.HUD.TopFramePopulator.ImmediateRefresh();
    }

    #endregion
}
