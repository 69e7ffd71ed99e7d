/*
 * Fills one row of the tournament prize table with a tier shield, the tier number, a rank range
 * capped at 50,000, the reward text and a marker for the user's tier.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceTournamentPrizePopulator : MonoBehaviour
{
	public Image TierShield;
	public Text TierText;
	public Text RankText;
    public MelriLor.UI.SmartText Reward;
    public GameObject UserIndicator;
	public Sprite[] TierShieldSprites;

	public void Populate(TournamentTier tier, bool isUser)
	{
		if(TierShield != null && TierShieldSprites != null)
		{
            // Tier IDs outside 1..sprite count use the last sprite. With 5 sprites, tier 0 or 7
            // uses index 4 and tier 3 uses index 2.
            if (tier.ID > TierShieldSprites.Length || tier.ID < 1)
            {
                TierShield.sprite = TierShieldSprites[TierShieldSprites.Length-1];
            }
            else
            {
                TierShield.sprite = TierShieldSprites[tier.ID-1];
            }
		}

        TierText.SetText(tier.ID.ToString());
        // Ranges past 50,000 are cut off with a plus, e.g. MinRank 10001 and MaxRank 100000 show
        // "#10,001 - #50,000+".
        if (tier.MaxRank > 50000) 
        {
            RankText.SetText(string.Format("#{0:N0} - #{1:N0}+", tier.MinRank, 50000));
        }
        else 
        {
            RankText.SetText(string.Format("#{0:N0} - #{1:N0}", tier.MinRank, tier.MaxRank));
        }
        Reward.SetText(UiTournamentPopupManager.GetPopulatedCurrencyText(tier.Reward));
        UserIndicator.SetVisible(isUser);
	}
}
