/*
 * Holds the reward tiers of one tournament partition, numbering each added tier by its position
 * starting at 1, and looks tiers up by ID or by rank.
 */
using System.Collections.Generic;

public class TournamentPartition {

    public TournamentPartition(int id) {

        ID = id;
        Tiers = new List<TournamentTier>();
    }

    public int ID { get; private set; }

    public List<TournamentTier> Tiers { get; private set; }

    public TournamentTier AddTier(MelriLor.FenbeLio.Services.Reward reward) {
        var tier = new TournamentTier(Tiers.Count + 1, reward);
        Tiers.Add(tier);
        return tier;
    }

    public TournamentTier GetTier(int id) {
        for (int i = 0; i < Tiers.Count; i++) {
            if (Tiers[i].ID == id) {
                return Tiers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first tier whose inclusive MinRank..MaxRank range holds rank; for example, rank
    /// 7 with tiers 1–5 and 6–10 gives the second tier. A rank that no tier covers logs a warning
    /// and falls back to the last added tier, or to null when there are no tiers.
    /// </summary>
    public TournamentTier GetTierForRank(int rank) {
        for (int i = 0; i < Tiers.Count; i++) {
            var tier = Tiers[i];
            if (rank >= tier.MinRank && rank <= tier.MaxRank) {
                return tier;
            }
        }

        MelriLor.Core.Log.Warning("LTE partition {0} has no tier for rank #{1}. Will use the final prize tier.", ID, rank);
        if (Tiers.Count > 0) {
            return Tiers[Tiers.Count - 1];
        }

        return null;
    }
}
