/*
 * Fills one alliance leaderboard row from a CFAllianceLeaderboardScore. A null or unranked score
 * gives placeholder texts and a hidden logo. A ranked score gives the rank, the upper-cased name,
 * points, logo, user indicators, tier number and tier shield.
 */
using UnityEngine;
using UnityEngine.UI;


public class UiAllianceLeaderboardEntryPopulator : UiPopulator
{
    public Text RankText;
    public Text AllianceNameText;
    public Text PointsText;
    public Text TierText;
    public Image Shield;

    public UiAllianceLogoPopulator LogoPopulator;

    public GameObject[] UserIndicators;
	public Sprite[] TierShields;

    public override void Populate<T>(T content)
    {
        Populate(content as CFAllianceLeaderboardScore);
    }

    protected void Populate(CFAllianceLeaderboardScore score)
    {
        // A rank below 1 is treated like a missing score; user indicators and the shield are left
        // unchanged in this branch.
        if (score == null || score.Rank < 1)
        {
            RankText.SetText(string.Empty);
            AllianceNameText.SetText("-");
            PointsText.SetText("0");
            TierText.SetText(string.Empty);
            LogoPopulator.Hide();
        }
        else
        {
            // An empty or null alliance name is replaced with a fixed placeholder label.
            if (string.IsNullOrEmpty(score.AllianceName))
            {
                AllianceNameText.SetText("ANNONYMOOSE");

            }
            else
            {
                AllianceNameText.SetText(score.AllianceName.ToUpper());
            }

            // E.g. rank 1234 shows as "#1,234".
            RankText.SetText(string.Format("#{0:N0}", score.Rank));
            PointsText.SetText(score.Score.ToString("N0"));
            LogoPopulator.PopulateForAllianceLeaderboardScore(score);

			for (int i = 0; UserIndicators != null && i < UserIndicators.Length; ++i)
            {
                // The null and rank checks already hold in this branch, so IsUserAlliance alone
                // decides visibility.
                UserIndicators[i].SetVisible(score != null && score.IsUserAlliance && score.Rank > 0);
            }

            if(TierText != null)
            {
                TierText.text = score.Tier.ToString();
            }

            if(Shield != null)
            {
                // The tier is clamped into 1..sprite count and made zero-based. With 4 sprites,
                // tier 0 uses index 0, tier 2 uses index 1 and tier 7 uses index 3.
                Shield.sprite = TierShields[Mathf.Clamp(score.Tier, 1, TierShields.Length) - 1];
            }
        }
    }
}
