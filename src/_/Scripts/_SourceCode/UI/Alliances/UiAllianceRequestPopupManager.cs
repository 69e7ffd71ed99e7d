/*
 * Shows the selected alliance's name when the request popup starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceRequestPopupManager : MonoBehaviour
{
    public Text AllianceName;

    void Start()
    {
        AllianceName.text = AppManager.AllianceManager.SelectedAlliance.Name;
    }
}
