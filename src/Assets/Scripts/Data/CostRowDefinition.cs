using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// One row of the price database: what training, evolving, pep talks and alliances cost, and
/// the reward and bracket tables, for the users (or the live event) that the row is given to.
/// </summary>
[Serializable]
public class CostRowDefinition : DatabaseDefinition
{
    #region Serialized Fields
    [SerializeField] private int[] m_trainingCostPerLevel = new int[0];
    [SerializeField] private int[] m_starUpCostPerEvo = new int[0];
    [SerializeField] private int[] m_dupesRequiredPerEvo = new int[0];
    [SerializeField] private int m_playKnowledgeRequiredPerLevelMultiplier = 1;
    [SerializeField] private int m_buyPepTalk;
    [SerializeField] private int m_createAllianceCost;
    [SerializeField] private int m_fansScRewardDenominator = 1;
    [SerializeField] private bool m_noUpsellForDupes;
    [SerializeField] private int[] m_dailyBracketRoundRewards = new int[0];
    [SerializeField] private int[] m_seasonPointsPerCup = new int[0];
    [SerializeField] private int[] m_divisionBrackets = new int[0];
    #endregion Serialized Fields

    #region Properties
    /// <summary>
    /// A play needs its level times this much knowledge to level up.
    /// </summary>
    public int PlayKnowledgeRequiredPerLevelMultiplier { get { return Mathf.Max(1, m_playKnowledgeRequiredPerLevelMultiplier); } }

    /// <summary>
    /// Premium currency for a pep talk when none is left in the wallet.
    /// </summary>
    public int BuyPepTalk { get { return m_buyPepTalk; } }

    /// <summary>
    /// Soft currency to found an alliance.
    /// </summary>
    public int CreateAllianceCost { get { return m_createAllianceCost; } }

    /// <summary>
    /// The stadium pays one soft currency for this many fans (never zero).
    /// </summary>
    public int FansScRewardDenominator { get { return Mathf.Max(1, m_fansScRewardDenominator); } }

    /// <summary>
    /// When set, the recruiter offers do not offer duplicates of owned athletes.
    /// </summary>
    public bool NoUpsellForDupes { get { return m_noUpsellForDupes; } }

    /// <summary>
    /// The points won for each round of the daily bracket.
    /// </summary>
    public int[] DailyBracketRoundRewards { get { return m_dailyBracketRoundRewards; } }

    /// <summary>
    /// The season points that each campaign cup is worth.
    /// </summary>
    public int[] SeasonPointsPerCup { get { return m_seasonPointsPerCup; } }

    /// <summary>
    /// The highest prestige level of each tournament division.
    /// </summary>
    public int[] DivisionBrackets { get { return m_divisionBrackets; } }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Training points to go from the given level to the next.
    /// </summary>
    public int TrainingCostForLevel(int level)
    {
        return ValueAt(m_trainingCostPerLevel, level - 1);
    }

    /// <summary>
    /// Soft currency to evolve (star up) from the given evolution level to the next.
    /// </summary>
    public int StarUpCostForEvo(int evoLevel)
    {
        return ValueAt(m_starUpCostPerEvo, evoLevel);
    }

    /// <summary>
    /// Copies of an athlete needed to evolve from the given evolution level to the next.
    /// </summary>
    public int NumDupesRequiredForEvo(int evoLevel)
    {
        return ValueAt(m_dupesRequiredPerEvo, evoLevel);
    }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        Helpers.TryGetNumericValue(dict, "id", -1, out m_id);
        m_trainingCostPerLevel = ReadInts(dict, "training_cost_per_level");
        m_starUpCostPerEvo = ReadInts(dict, "star_up_cost_per_evo");
        m_dupesRequiredPerEvo = ReadInts(dict, "dupes_required_per_evo");
        Helpers.TryGetNumericValue(dict, "play_knowledge_per_level", 1, out m_playKnowledgeRequiredPerLevelMultiplier);
        Helpers.TryGetNumericValue(dict, "buy_pep_talk", 0, out m_buyPepTalk);
        Helpers.TryGetNumericValue(dict, "create_alliance_cost", 0, out m_createAllianceCost);
        Helpers.TryGetNumericValue(dict, "fans_sc_reward_denominator", 1, out m_fansScRewardDenominator);
        Helpers.TryGetTypedValue(dict, "no_upsell_for_dupes", false, out m_noUpsellForDupes);
        m_dailyBracketRoundRewards = ReadInts(dict, "daily_bracket_round_rewards");
        m_seasonPointsPerCup = ReadInts(dict, "season_points_per_cup");
        m_divisionBrackets = ReadInts(dict, "division_brackets");
    }

    /// <summary>
    /// The entry of a table at an index; past its end the last entry holds.
    /// </summary>
    private static int ValueAt(int[] table, int index)
    {
        if (table == null || table.Length == 0)
        {
            return 0;
        }

        return table[Mathf.Clamp(index, 0, table.Length - 1)];
    }

    private static int[] ReadInts(IDictionary<string, object> dict, string key)
    {
        List<object> values;
        if (!Helpers.TryGetTypedValue(dict, key, out values) || values == null)
        {
            return new int[0];
        }

        int[] result = new int[values.Count];
        for (int i = 0; i < values.Count; i++)
        {
            result[i] = Convert.ToInt32(values[i]);
        }
        return result;
    }
    #endregion Methods
}
