using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// A reward tier of a platform event's leaderboard: the ranks it covers (either end may be open) and
    /// the items it gives, each item's Data being the game's description of what is given.
    /// </summary>
    public class Reward
    {
        /// <summary>
        /// One thing a reward gives.
        /// </summary>
        public class RewardItem
        {
            public string Data { get; private set; }

            public RewardItem(string data)
            {
                Data = data ?? string.Empty;
            }
        }

        private const string MinRankKey = "min_rank";
        private const string MaxRankKey = "max_rank";
        private const string ItemsKey = "items";
        private const string ItemDataKey = "data";

        private readonly List<RewardItem> m_items = new List<RewardItem>();

        public int? MinRank { get; private set; }
        public int? MaxRank { get; private set; }

        public List<RewardItem> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Reads a reward tier from the platform's JSON: {"min_rank", "max_rank", "items": [{"data": "..."}]};
        /// an item may also be the data string itself.
        /// </summary>
        public static Reward CreateFromDataTree(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return null;
            }

            Reward reward = new Reward();

            int rank;
            if (Helpers.TryGetNumericValue(data, MinRankKey, 0, out rank))
            {
                reward.MinRank = rank;
            }
            if (Helpers.TryGetNumericValue(data, MaxRankKey, 0, out rank))
            {
                reward.MaxRank = rank;
            }

            List<object> items;
            if (Helpers.TryGetTypedValue(data, ItemsKey, out items))
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    IDictionary<string, object> item = items[i] as IDictionary<string, object>;
                    string itemData = null;
                    if (item != null)
                    {
                        Helpers.TryGetTypedValue(item, ItemDataKey, out itemData);
                    }
                    else
                    {
                        itemData = items[i] as string;
                    }

                    if (itemData != null)
                    {
                        reward.m_items.Add(new RewardItem(itemData));
                    }
                }
            }

            return reward;
        }
    }
}
