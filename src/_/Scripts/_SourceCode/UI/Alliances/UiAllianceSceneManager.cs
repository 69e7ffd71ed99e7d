/*
 * Shows the current alliance's name in a text field when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceSceneManager : MonoBehaviour
{
    public Text AllianceNameText;

    void Start()
    {
        Refresh();
    }

    void Refresh()
    {
        AllianceNameText.text = AppManager.AllianceManager.Alliance.Name;
    }
}
