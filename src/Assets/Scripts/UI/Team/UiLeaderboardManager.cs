/*
 * Shows the multiplayer leaderboard scores in a scrolling list that reuses the entry populators
 * already under the content object. Closing it hides this panel and brings back the tournament
 * window and the mode buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiLeaderboardManager : MonoBehaviour
{
    public GameObject ModeSelectButtons;
    public GameObject TournamentWindow;
    public GameObject LeaderboardContent;
    public GameObject LeaderboardEntryPrefab;

	void Start () 
    {
        Populate();
	}

    public void CloseButtonPressed()
    {
        TournamentWindow.SetActive(true);
        ModeSelectButtons.SetActive(true);
        gameObject.SetActive(false);
    }

    public void Populate()
    {
        // The content stays hidden when there are no scores yet.
        LeaderboardContent.SetActive(false);

        List<CFLeaderboardScore> leaderboard = AppManager.MultiplayerManager.LeaderboardScores;
        if (leaderboard == null)
        {
            return;
        }

        LeaderboardContent.SetActive(true);

        // Populators already under the content are collected and passed along with the entry
        // prefab, so existing entries are reused rather than all built again.
        List<UiLeaderboardEntryPopulator> populators = new List<UiLeaderboardEntryPopulator>(10);
        LeaderboardContent.GetComponentsInChildren(populators);
        CFUtilities.PopulateScrollableList<CFLeaderboardScore, UiLeaderboardEntryPopulator>(leaderboard, populators, LeaderboardEntryPrefab, LeaderboardContent.transform, true);
    }
}
