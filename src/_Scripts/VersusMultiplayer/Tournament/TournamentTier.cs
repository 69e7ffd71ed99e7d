/*
 * One reward tier: an ID, an inclusive rank range and its rewards, built either from a service
 * Reward with several items or from explicit values with one reward string.
 */
using System.Collections.Generic;
using MelriLor.FenbeLio.Services;

public class TournamentTier {

    public TournamentTier(int id, Reward reward) {

        ID = id;
        RewardList = new List<TournamentReward>();

        MinRank = reward.MinRank.Value;
        MaxRank = reward.MaxRank.Value;

        for (int i = 0; i < reward.Items.Count; i++) {
            var item = reward.Items[i];
            RewardList.Add(new TournamentReward(item.Data));
        }

        // Reward is the first item, so a Reward with no items makes this index throw
        // ArgumentOutOfRangeException.
        Reward = RewardList[0];
    }

    public TournamentTier(int id, int minRank, int maxRank, string reward) {

        ID = id;
        RewardList = new List<TournamentReward>();

        MinRank = minRank;
        MaxRank = maxRank;
        RewardList.Add(new TournamentReward(reward));

        Reward = RewardList[0];
    }

    public int ID { get; private set; }

    public int MinRank { get; private set; }

    public int MaxRank { get; private set; }

    public TournamentReward Reward { get; private set; }

    public List<TournamentReward> RewardList { get; private set; }
}
