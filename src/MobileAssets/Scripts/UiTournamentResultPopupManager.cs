using UnityEngine;

/// <summary>
/// The user's result in an ended division tournament, the first of the pending results: the tournament,
/// the division, the user's final rank, points and prize tier, the reward, and the top three teams.
/// Its claim button goes back to the tournament popup, which claims the reward.
/// </summary>
public class UiTournamentResultPopupManager : MonoBehaviour
{
    public UiTournamentPopupManager PopUpManager;

    public LocaliseText TournamentTitle;
    public LocaliseText DivisionTitle;

    public UnityEngine.UI.Text UserRank;
    public UnityEngine.UI.Text UserScore;
    public UnityEngine.UI.Text PrizeTierText;
    public MelriLor.UI.SmartText CurrencyReward;
    public UnityEngine.UI.Image Shield;

    public UiLeaderboardEntryPopulator[] Top3Teams;

    public Sprite[] TierShields;

    void OnEnable()
    {
        Populate();
    }

    public void Populate()
    {
        if (!AppManager.MultiplayerManager.HasResult)
        {
            if (PopUpManager != null)
            {
                PopUpManager.NextPopup();
            }
            return;
        }

        TeamTournamentResult result = AppManager.MultiplayerManager.PendingResults[0];

        TournamentTitle.SetKey(result.Tournament.LeaderboardName);
        if (DivisionTitle != null)
        {
            DivisionTitle.SetKey("Tournament_Division_" + result.UserDivision);
        }

        if (result.UserScore != null)
        {
            UserRank.SetText(string.Format("#{0:N0}", result.UserScore.Rank));
            UserScore.SetText(result.UserScore.Score.ToString("N0"));
        }

        int tier = result.UserTier != null ? result.UserTier.ID : 0;
        PrizeTierText.SetText(tier.ToString("N0"));

        if (result.Reward != null)
        {
            CurrencyReward.SetText(UiTournamentPopupManager.GetPopulatedCurrencyText(result.Reward));
        }
        else
        {
            CurrencyReward.SetText(string.Empty);
        }

        for (int i = 0; Top3Teams != null && i < Top3Teams.Length; i++)
        {
            if (i < result.TopScores.Count)
            {
                Top3Teams[i].Populate(result.TopScores[i]);
                Top3Teams[i].Show();
            }
            else
            {
                Top3Teams[i].Hide();
            }
        }

        if (Shield != null && TierShields != null && TierShields.Length > 0)
        {
            Shield.sprite = TierShields[Mathf.Clamp(tier, 1, TierShields.Length) - 1];
        }
    }

    public void ClaimPressed()
    {
        if (PopUpManager != null)
        {
            PopUpManager.ClaimReward();
        }
    }
}
