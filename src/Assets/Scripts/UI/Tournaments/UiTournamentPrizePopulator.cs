/*
 * Fills one prize row from a tournament tier: flag, tier number, rank range, premium currency
 * amount, and ticket or talent-token icons, with a marker when it is the player's tier.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTournamentPrizePopulator : MonoBehaviour
{
    public Image TierFlag;
    public Text TierText;
    public Text RankText;
    public Text PremiumCurrency;
    public GameObject UserIndicator;

    public GameObject TicketBackground;
    public GameObject NonTicketBackground;

    public GameObject TicketParent;
    public GameObject NewTalentParent;

    public GameObject[] Tickets;
    public GameObject[] NewTalent;

    public void Populate(TournamentTier tier, bool isUser)
    {
        // The flag index is the tier ID minus one, clamped so that IDs of 0 or below use index 0;
        // for example, ID 3 gives 2.
        CFUtilities.SetFlagImageFromPayload(TierFlag, Mathf.Max(1, tier.ID) - 1, false);

        TierText.SetText(tier.ID.ToString());
        // Ranges above 50000 are capped, so MinRank 20001 with MaxRank 100000 shows "#20,001 -
        // #50,000+".
        if (tier.MaxRank > 50000)
        {
            RankText.SetText(string.Format("#{0:N0} - #{1:N0}+", tier.MinRank, 50000));
        }
        else
        {
            RankText.SetText(string.Format("#{0:N0} - #{1:N0}", tier.MinRank, tier.MaxRank));
        }
        PremiumCurrency.SetText(string.Format("{0:N0}", tier.Reward.PremiumCurrency));

        bool hasTickets = tier.Reward.PremiumScoutTickets > 0 || tier.Reward.NewTalentTokens > 0;
        TicketBackground.SetVisible(hasTickets);
        NonTicketBackground.SetVisible(!hasTickets);

        TicketParent.SetVisible(tier.Reward.PremiumScoutTickets > 0);
        NewTalentParent.SetVisible(tier.Reward.NewTalentTokens > 0);

        // Shows the first N icons for a count N; for example, 2 tokens with 4 slots shows slots 0
        // and 1.
        for (int i = 0; i < NewTalent.Length; ++i)
        {
            NewTalent[i].SetVisible(i < tier.Reward.NewTalentTokens);
        }
        for (int i = 0; i < Tickets.Length; ++i)
        {
            Tickets[i].SetVisible(i < tier.Reward.PremiumScoutTickets);
        }

        UserIndicator.SetVisible(isUser);
    }
}
