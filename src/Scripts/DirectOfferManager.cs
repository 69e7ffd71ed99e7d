using System.Collections.Generic;

using MelriLor.FenbeLio;

/// <summary>
/// The direct offers: athletes and plays that the server puts on sale for currency, one a slot. Costs
/// holds each slot's price; a slot that is sold or empty costs 0, which hides it. The server sends the
/// slots as "direct_offers", and again after each purchase.
/// </summary>
public class DirectOfferManager
{
    private int[] m_costs = new int[0];

    /// <summary>Each slot's price, by slot.</summary>
    public int[] Costs
    {
        get { return m_costs; }
    }

    /// <summary>
    /// Takes the slots from the server's list: each entry has its "slot", its "cost", and whether it was
    /// "purchased".
    /// </summary>
    public void LoadFromData(IList<object> offers)
    {
        if (offers == null)
        {
            return;
        }

        var costs = new Dictionary<int, int>();
        int slotCount = 0;
        for (int i = 0; i < offers.Count; ++i)
        {
            IDictionary<string, object> offer = offers[i] as IDictionary<string, object>;
            if (offer == null)
            {
                continue;
            }

            int slot;
            int cost;
            bool purchased;
            offer.TryGetNumericValue("slot", i, out slot);
            offer.TryGetNumericValue("cost", 0, out cost);
            offer.TryGetTypedValue("purchased", false, out purchased);

            if (slot < 0)
            {
                continue;
            }

            costs[slot] = purchased ? 0 : cost;
            slotCount = System.Math.Max(slotCount, slot + 1);
        }

        int[] loaded = new int[slotCount];
        foreach (var entry in costs)
        {
            loaded[entry.Key] = entry.Value;
        }
        m_costs = loaded;
    }

    /// <summary>A slot was bought: it is no longer on sale.</summary>
    public void OnOfferPurchased(int slot)
    {
        if (slot >= 0 && slot < m_costs.Length)
        {
            m_costs[slot] = 0;
        }
    }
}
