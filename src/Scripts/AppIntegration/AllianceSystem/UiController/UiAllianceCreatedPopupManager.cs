/*
 * Writes the current alliance's name into the created-popup label when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceCreatedPopupManager : MonoBehaviour
{
    public Text AllianceName;

    void Start()
    {
        AllianceName.SetText(AppManager.AllianceManager.Alliance.Name);
    }
}
