/*
 * Manages the rows of deck selection buttons on the manage screen for the offense, defense and
 * playbook decks. Start registers the instance for static access, labels the rows, highlights the
 * user's current deck in each row, and uses the prestige level to decide whether deck switching is
 * offered. Only the row for the current manage hub tab is shown. DeckSelectionButton calls
 * DeckButtonPressed, which saves the new deck index, refreshes the team view and ratings, and
 * notifies listeners of the changed data.
 */
using UnityEngine;

public class DeckButtonsManager : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        // Instance and UpdateVisibleButtons rely on this; until Start runs, Instance is null and
        // UpdateVisibleButtons does nothing.
        ms_instance = this;

        OffenseButtonRow.ButtonRowSetup(CFUser.DeckTypes.Offense);
        DefenseButtonRow.ButtonRowSetup(CFUser.DeckTypes.Defense);
        PlaybookButtonRow.ButtonRowSetup(CFUser.DeckTypes.Playbook);

        OffenseButtonRow.SetSelectedButton(AppManager.User.GetCurrentDeckIndex(CFUser.DeckTypes.Offense));
        DefenseButtonRow.SetSelectedButton(AppManager.User.GetCurrentDeckIndex(CFUser.DeckTypes.Defense));
        PlaybookButtonRow.SetSelectedButton(AppManager.User.GetCurrentDeckIndex(CFUser.DeckTypes.Playbook));

        // Computed only here, so a prestige change takes effect only when Start runs again. Below
        // 3, every row and every object in HideThingsIfDecksNotAvailable is hidden.
        m_buttonsEnabled = AppManager.User.PrestigeLevel >= 3;

        UpdateVisibleButtonsPrivate();
    }

    /// <summary>
    /// Re-reads ManageHubTab through the registered instance and shows only the matching row.
    /// </summary>
    public static void UpdateVisibleButtons()
    {
        if (ms_instance != null)
        {
            ms_instance.UpdateVisibleButtonsPrivate();
        }
    }

    private void UpdateVisibleButtonsPrivate()
    {
        // At most one row is active: the one for the current tab, and only when buttons are
        // enabled.
        OffenseButtonRow.gameObject.SetActive(m_buttonsEnabled && AppManager.AppState.ManageHubTab ==
                                              AppState.ManageHubTabs.Attackers);
        DefenseButtonRow.gameObject.SetActive(m_buttonsEnabled && AppManager.AppState.ManageHubTab ==
                                              AppState.ManageHubTabs.Defenders);
        PlaybookButtonRow.gameObject.SetActive(m_buttonsEnabled && AppManager.AppState.ManageHubTab ==
                                               AppState.ManageHubTabs.Playbook);

        for (int i = 0; i < HideThingsIfDecksNotAvailable.Length; i++)
        {
            HideThingsIfDecksNotAvailable[i].SetActive(m_buttonsEnabled);
        }
    }

    public void DeckButtonPressed(CFUser.DeckTypes whichDeck, int deckIndex)
    {
        // don't do anything if the button is already selected
        if (AppManager.User.GetCurrentDeckIndex(whichDeck) == deckIndex)
        {
            return;
        }

        // The row highlight changes before the user's deck index is stored, and the team view
        // toggles after it.
        GetButtonRow(whichDeck).SetSelectedButton(deckIndex);
        AppManager.User.SetCurrentDeckIndex(whichDeck, deckIndex);

        switch (whichDeck)
        {
            case CFUser.DeckTypes.Offense:
                TeamManagementScreen.ToggleOffensiveAthletes();
                // Only offense and defense switches trigger the screen flash; a playbook switch
                // just toggles the playbook.
                DoFlash();
                break;
            case CFUser.DeckTypes.Defense:
                TeamManagementScreen.ToggleDefensiveAthletes();
                DoFlash();
                break;
            case CFUser.DeckTypes.Playbook:
                TeamManagementScreen.TogglePlaybook();
                break;
        }

        AppManager.User.UpdateTeamAndPlaysRating();
        AppManager.AppState.NotifyDataChanged();
    }

    private void DoFlash()
    {
        ManageScreen.SetTrigger("ScreenFlash");
    }

    private DeckSelectionButtonRow GetButtonRow(CFUser.DeckTypes whichDeck)
    {
        switch (whichDeck)
        {
            case CFUser.DeckTypes.Offense:
                return OffenseButtonRow;
            case CFUser.DeckTypes.Defense:
                return DefenseButtonRow;
            case CFUser.DeckTypes.Playbook:
                return PlaybookButtonRow;
        }
        // Any other deck type gives null.
        return null;
    }

    public static DeckButtonsManager Instance
    {
        get { return ms_instance; }
    }

    #region Editor Fields
    public DeckSelectionButtonRow OffenseButtonRow;
    public DeckSelectionButtonRow DefenseButtonRow;
    public DeckSelectionButtonRow PlaybookButtonRow;
    public GameObject[] HideThingsIfDecksNotAvailable;
    public UiTeamManagement TeamManagementScreen;
    public Animator ManageScreen;

    #endregion

    #region Private Fields
    private bool m_buttonsEnabled;

    #endregion

    #region Static Fields
    private static DeckButtonsManager ms_instance;

    #endregion
}
