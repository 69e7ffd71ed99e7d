using CF.Online;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the selected member's name and prestige level, filled on Start and on each Refresh call.
/// </summary>
public class UiAlliancePlayerInfo : MonoBehaviour
{
    public Text NameText;
    public Text PrestigeText;

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        AllianceMember member = AppManager.AllianceManager.SelectedMember;
        NameText.text = member.Name;
        PrestigeText.text = string.Format("{0}", member.PrestigeLevel);
    }
}
