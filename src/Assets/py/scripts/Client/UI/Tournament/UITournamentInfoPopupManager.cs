/*
 * Switches a tournament info popup between three tabs: divisions, prizes and rankings. Start opens
 * the tab named in the app state. Each Show method marks one tab selected, shows that tab's
 * content populator and hides the other two, so one panel is visible after any call. The Character
 * object is shown only with the rankings tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITournamentInfoPopupManager : MonoBehaviour {

    public UiTournamentInfoDivisionsPopulator DivisionsContent;

    public UiTournamentInfoPrizesPopulator PrizesContent;
    
    public UiTournamentInfoRankingsPopulator RankingsContent;

    public GameObject Character;

    public UITab DivisionsTab;

    public UITab PrizesTab;

    public UITab RankingsTab;

    void Start()
    {
        // Any launch tab other than Prizes or Rankings falls through to Divisions.
        switch(AppManager.AppState.TournamentInfoLaunchTab)
        {
            case AppState.TournamentInfoLaunchTabs.Prizes:        ShowPrizes();       break;
            case AppState.TournamentInfoLaunchTabs.Rankings:      ShowRankings();     break;
            default:                                              ShowDivisions();    break;
        }
    }

	public void ShowDivisions()
	{
        PrizesTab.Selected = false;
        RankingsTab.Selected = false;
        DivisionsTab.Selected = true;

        DivisionsContent.Show();
        PrizesContent.Hide();
        RankingsContent.Hide();

        Character.Hide();
	}


	public void ShowPrizes()
	{
        DivisionsTab.Selected = false;
        RankingsTab.Selected = false;
        PrizesTab.Selected = true;

        DivisionsContent.Hide();
        PrizesContent.Show();
        RankingsContent.Hide();

        Character.Hide();
    }


	public void ShowRankings()
	{
        DivisionsTab.Selected = false;
        PrizesTab.Selected = false;
        RankingsTab.Selected = true;

        DivisionsContent.Hide();
        PrizesContent.Hide();
        RankingsContent.Show();

        Character.Show();
    }
}
