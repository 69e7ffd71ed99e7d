using UnityEngine;
using UnityEngine.UI;
using MelriLor.UI;

/// <summary>
/// One line of a division tournament leaderboard: rank, team name and helmet, the team's alliance flag,
/// prestige, points and prize tier, with the user's own line marked.
/// </summary>
public class UiLeaderboardEntryPopulator : UiPopulator
{
    public Text RankText;
    public Text TeamNameText;
    public Text PointsText;
    public Text TierText;
    public SmartText PrestigeText;
    public Image Shield;

    public UiTeamHelmetPopulator Helmet;
    public UiAllianceLogoPopulator AllianceLogo;

    public GameObject[] UserIndicators;
    public Sprite[] TierShields;

    public override void Populate<T>(T content)
    {
        Populate(content as CFLeaderboardScore);
    }

    public void Populate(CFLeaderboardScore score)
    {
        bool ranked = score != null && score.Rank >= 1;

        if (!ranked)
        {
            RankText.SetText(string.Empty);
            TeamNameText.SetText("-");
            PointsText.SetText("0");
            if (TierText != null)
            {
                TierText.SetText(string.Empty);
            }
            if (PrestigeText != null)
            {
                PrestigeText.SetText(string.Empty);
            }
            if (Helmet != null)
            {
                Helmet.Hide();
            }
            if (AllianceLogo != null)
            {
                AllianceLogo.Hide();
            }
        }
        else
        {
            TeamNameText.SetText(string.IsNullOrEmpty(score.Name) ? "-" : score.Name.ToUpper());
            RankText.SetText(string.Format("#{0:N0}", score.Rank));
            PointsText.SetText(score.Score.ToString("N0"));

            if (PrestigeText != null)
            {
                PrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", score.PrestigeLevel));
            }

            if (Helmet != null)
            {
                Helmet.Show();
                Helmet.Populate(score.TeamDesign, score.TeamColor, score.TeamLogo, !score.IsUser);
            }

            if (AllianceLogo != null)
            {
                if (score.HasAlliance)
                {
                    AllianceLogo.PopulateForLeaderboardScore(score);
                }
                else
                {
                    AllianceLogo.Hide();
                }
            }

            if (TierText != null)
            {
                TierText.SetText(score.Tier > 0 ? score.Tier.ToString() : string.Empty);
            }

            if (Shield != null && TierShields != null && TierShields.Length > 0)
            {
                Shield.sprite = TierShields[Mathf.Clamp(score.Tier, 1, TierShields.Length) - 1];
            }
        }

        for (int i = 0; UserIndicators != null && i < UserIndicators.Length; ++i)
        {
            UserIndicators[i].SetVisible(ranked && score.IsUser);
        }
    }
}
