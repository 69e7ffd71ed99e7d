/*
 * Applies this scene's HUD settings once at Start, setting both visibility flags and changing the
 * tab only when one other than None is chosen.
 */
using UnityEngine;
using CF;
using CF.UI;

public class UiShowHUD : MonoBehaviour
{
    public bool ShowTopHUD;

    public bool ShowNavigationHUD;

    public UiHUDManager.ForgroundTab SelectNavigationTab;

    // Use this for initialization
    void Start()
    {
        AppManager.HUD.ShowTopHUD = ShowTopHUD;
        AppManager.HUD.ShowNavigationHUD = ShowNavigationHUD;
        if (SelectNavigationTab != UiHUDManager.ForgroundTab.None)
        {
            AppManager.HUD.CurrentNavigationTab = SelectNavigationTab;
        }
    }
}
