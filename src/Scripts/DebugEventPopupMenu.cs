using UnityEngine;
using UnityEngine.UI;


public class DebugEventPopupMenu : DebugBaseMenu
{
    public InputField EventIdInput;

    public DebugEventPopupMenu() : base()
    {

    }

    public void LaunchPopup()
    {
        EventIdInput.placeholder.GetComponent<Text>().text = "UNAVAILABLE ON DEVICE";
    }
}
