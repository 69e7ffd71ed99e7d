/*
 * Switches the alliance tournament info popup between a rankings tab and a prizes tab. The
 * starting tab comes from the app state, with any value other than Prizes falling back to
 * rankings, and the character is shown only alongside rankings.
 */
using UnityEngine;

public class UiAllianceTournamentsPopupManager : MonoBehaviour
{
    public UITab RankingsTab;
    public UITab PrizesTab;

    public UiAllianceTournamentInfoRankingsPopulator RankingsContent;
    public UiAllianceTournamentPrizesPopulator PrizesContent;

    public GameObject Character;

    private void Start()
    {
        switch (AppManager.AppState.AllianceTournamentInfoLaunchTab)
        {
            case AppState.AllianceTournamentInfoLaunchTabs.Prizes:
                ShowPrizes();
                break;
            case AppState.AllianceTournamentInfoLaunchTabs.Ranks:
            default:
                ShowRankings();
                break;
        }
    }

    /// <summary>
    /// Sets both tabs and both panels, so only the prizes side ends up selected and visible,
    /// whatever the previous state was.
    /// </summary>
    public void ShowPrizes()
    {
        RankingsTab.Selected = false;
        PrizesTab.Selected = true;

        PrizesContent.Show();
        RankingsContent.Hide();

        Character.Hide();
    }

    public void ShowRankings()
    {
        PrizesTab.Selected = false;
        RankingsTab.Selected = true;

        PrizesContent.Hide();
        RankingsContent.Show();

        Character.Show();
    }
}
