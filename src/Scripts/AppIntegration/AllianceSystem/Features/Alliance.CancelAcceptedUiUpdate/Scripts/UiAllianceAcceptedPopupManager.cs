/*
 * Shows the current alliance's name in the accepted popup's label, once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceAcceptedPopupManager : MonoBehaviour
{
    public Text AllianceNameText;

    void Start()
    {
        AllianceNameText.SetText(AppManager.AllianceManager.Alliance.Name);
    }
}
