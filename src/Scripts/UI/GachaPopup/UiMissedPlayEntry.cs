/*
 * Holds scene references for the play row that UiMissedGachaEntryPopulator fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMissedPlayEntry : MonoBehaviour 
{
    public Text PlayNameText;
    public Text CategoryText;
    public Text YardsText;

    public UINotify Notification;
}
