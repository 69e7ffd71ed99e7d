/*
 * Switches between the inbox and settings panels, keeping each tab's selected state in step with
 * its panel so only one pair is active at a time.
 */
using UnityEngine;

public class UiInboxSettingsManager : MonoBehaviour
{
    public UITab InboxTab;
    public UITab OptionsTab;
    public GameObject Inbox;
    public GameObject Settings;

	void Start ()
    { }

    public void OnInboxTabPressed()
    {
        InboxTab.Selected = true; 
        Inbox.SetActive(true);
        OptionsTab.Selected = false;
        Settings.SetActive(false);
    }

    public void OnSettingsTabPressed()
    {
        InboxTab.Selected = false; 
        Inbox.SetActive(false);
        OptionsTab.Selected = true;
        Settings.SetActive(true);
    }
}
