/*
 * Searches for alliances and lists the results in a scroll view. Start runs a search using the
 * user's own prestige level as the required prestige. Later searches come from the search button,
 * or from regaining focus after the options scene flags a refresh. Each AllianceSearchFlow clears
 * the list, sends the typed text, type, prestige and selected region, and on success copies the
 * service's found alliances into m_alliances. PopulateChild reads that list by index when the
 * layout asks for rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiAllianceSearchManager : ScrollRectContentPopulator
{
    public InputField SearchInputField;
    public ScrollRectContentLayout Content;

    public GameObject SearchOptionsPopup;

    public UiChangeSceneButton AllianceProfileChangeSceneButton;

    public GameObject SearchingNode;
    public GameObject NoneFoundNode;

    public Text AllianceTypeText;
    public Text AllianceLocationText;
    public Text RequiredPrestigeText;

    #region Fields

    /// <summary>
    /// Holds the latest results. A row's index in the scroll content is its index in this list.
    /// </summary>
    List<AllianceData> m_alliances;

    // none by default
    AllianceType m_allianceType = AllianceType.None;
    int m_requiredPrestige;

    /// <summary>
    /// Setting SearchInputField.text inside the change handler raises the change event again, and
    /// this flag makes that nested call return at once.
    /// </summary>
    bool m_tempChangeValue;

    #endregion Fields

    #region Initialisation

    void Start()
    {
        m_alliances = new List<AllianceData>();

        Content.ElementCount = 0;

        m_requiredPrestige = AppManager.User.PrestigeLevel;

        StartCoroutine(AllianceSearchFlow());
    }

    #endregion Initialisation

    #region Scene Manager Callbacks

    void OnSceneRegainedFocus()
    {
        // Takes the type and prestige chosen in the options scene. The search reruns only when the
        // options flagged a change and debug mode is off.
        m_allianceType = AppManager.AllianceManager.PendingAllianceType;
        m_requiredPrestige = AppManager.AllianceManager.PendingAllianceRequiredPrestige;
        
        if (!AppManager.Instance.DebugMode && AppManager.AllianceManager.SearchNeedsRefresh)
        {
            StartCoroutine(AllianceSearchFlow());
        }
    }

    #endregion Scene Manager Callbacks

    #region UI Events

    public void OnSearchStringChanged(string search)
    {
        if (m_tempChangeValue)
        {
            return;
        }

        // uppercase standards
        m_tempChangeValue = true;
        // Typing "abc" leaves "ABC" in the field after validation.
        SearchInputField.text = CFUtilities.ValidateInput(search).ToUpper();
        m_tempChangeValue = false;
    }

    public void SearchOnClick()
    {
        // this means the input is deselected... ugh
        if(SearchInputField.wasCanceled)
        {
            return;
        }

        if (!AppManager.Instance.DebugMode)
        {
            StartCoroutine(AllianceSearchFlow());
        }
    }

    IEnumerator AllianceSearchFlow()
    {
        // clear results and show loading
        m_alliances.Clear();
        // Emptying the layout first means any later result count other than zero differs from
        // ElementCount.
        Content.ElementCount = 0;
        SearchingNode.Show();

        var request = new CF.Online.SearchAlliancesRequest();
        yield return StartCoroutine(request.Run(SearchInputField.text, (int)m_allianceType, m_requiredPrestige, AppManager.AllianceManager.SelectedRegion.ShortCode, string.Empty));

        // On failure PopulateAlliancesList isn't called, so the searching indicator stays shown
        // and the list stays empty.
        if (request.IsSuccessful)
        {
            PopulateAlliancesList();
        }
    }

    void PopulateAlliancesList()
    {
        SearchingNode.Hide();

        var service = AppManager.OnlineServiceManager.CFServer.GetService<CF.Online.AllianceService>();

        // If the service or its results are null, m_alliances keeps the empty state from the start
        // of the flow, and "none found" is shown.
        if (service != null && service.FoundAlliances != null)
        {
            m_alliances.Clear();
            m_alliances.AddRange(service.FoundAlliances);
        }

        // With an unchanged count, such as zero results after a cleared layout, Repopulate is
        // called so existing rows receive the new data.
        if (Content.ElementCount != m_alliances.Count)
        {
            Content.ElementCount = m_alliances.Count;
        }
        else
        {
            Content.Repopulate();
        }

        // if list is empty, show 'none found'
        NoneFoundNode.SetVisible(m_alliances.Count == 0);
    }

    #endregion UI Events

    #region UI Populators

    /// <summary>
    /// Rows outside the result range, or without a template populator, are left untouched.
    /// </summary>
    public override void PopulateChild(GameObject child, int index)
    {
        if (index < 0 || index >= m_alliances.Count)
        {
            return;
        }

        var populator = child.GetComponentInChildren<UiAllianceSearchTemplatePopulator>();
        if (populator == null)
        {
            return;
        }

        populator.Populate(m_alliances[index]);
    }

    #endregion UI Populators

    #region UI Event Handlers

    public void ValidateSearchInput(InputField input)
    {
        input.text = CFUtilities.ValidateInput(input.text);
    }

    public void ShowOptionsPressed()
    {
        SearchOptionsPopup.Show();
    }

    public void CloseOptionsPressed()
    {
        SearchOptionsPopup.Hide();
    }

    #endregion UI Event Handlers

    #region Back Button

    public void OnBackPressed()
    {
        StartCoroutine(DoBack());
    }

    IEnumerator DoBack()
    {
        // Waits one frame before going back.
        yield return 0;
        AppManager.TransitionManager.BackPressed();
    }

    #endregion Back Button
}
