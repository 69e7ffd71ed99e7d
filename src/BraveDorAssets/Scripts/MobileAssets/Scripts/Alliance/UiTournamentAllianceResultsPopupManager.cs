/*
 * Fills an alliance tournament results panel each time it is enabled, reading the first entry of
 * AllianceMultiplayerManager.PendingAllianceResults. When no result is pending it calls
 * PopUpManager.NextPopup and leaves the panel as it was. The reward line reuses
 * UiTournamentPopupManager.GetPopulatedCurrencyText, and the achievement unlock runs at the end of
 * every fill that gets past the early return.
 */
using UnityEngine;


public class UiTournamentAllianceResultsPopupManager : MonoBehaviour
{
    public UiAllianceTournamentResultsPopupManager PopUpManager;
    
    public LocaliseText TournamentTitle;

    public UnityEngine.UI.Text PrizeTierText;
    public MelriLor.UI.SmartText CurrencyReward;
    public MelriLor.UI.SmartText UserAllianceName;
    public UnityEngine.UI.Text UserAllianceRank;
    public UnityEngine.UI.Text UserAllianceScore;
    public UnityEngine.UI.Image Shield;

    public UiAllianceLeaderboardEntryPopulator[] Top3Alliances;

    public Sprite[] TierShields;

    void OnEnable()
    {
        Populate();
    }

    public void Populate()
    {
        if (!AppManager.AllianceMultiplayerManager.HasResult)
        {
            PopUpManager.NextPopup();
            return;
        }
        AllianceTournamentResult result = AppManager.AllianceMultiplayerManager.PendingAllianceResults[0];


        TournamentTitle.SetKey(result.Tournament.LeaderboardName);
        
        UserAllianceName.SetText(result.UserAllianceScore.AllianceName);
        UserAllianceRank.SetText(string.Format("#{0:N0}", result.UserAllianceScore.Rank));
        PrizeTierText.SetText(result.UserAllianceScore.Tier.ToString("N0"));
        UserAllianceScore.SetText(result.UserAllianceScore.Score.ToString("N0"));
        CurrencyReward.SetText(UiTournamentPopupManager.GetPopulatedCurrencyText(result.Reward));

        // Slots are filled in order while the result has entries and are hidden after that. With
        // three slots and two top alliances, slots 0 and 1 are shown and slot 2 is hidden. A null
        // array skips the loop.
        for( int i = 0; Top3Alliances != null && i < Top3Alliances.Length; i++ )
        {
            if (i < result.TopAlliances.Count)
            {
                Top3Alliances[i].Populate(result.TopAlliances[i]);
                Top3Alliances[i].Show();
            }
            else
            {
                Top3Alliances[i].Hide();
            }
            
        }

        if (Shield != null)
        {
            // Tier is clamped to 1..TierShields.Length and then shifted to a zero-based index.
            // Tier 1 gives sprite 0, tier 0 also gives sprite 0, and tier 9 with four sprites
            // gives sprite 3.
            Shield.sprite = TierShields[Mathf.Clamp(result.UserAllianceScore.Tier, 1, TierShields.Length) - 1];
        }

        AppManager.AchievementManager.UnlockCompleteAllianceTournament();
    }
}
