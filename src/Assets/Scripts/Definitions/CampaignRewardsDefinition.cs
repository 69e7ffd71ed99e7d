using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// A campaign reward, as sent in the server's campaign_rewards_database dump: what a season pays
/// for winning its playoff match or for being completed with every trophy. A reward holds
/// currencies, athletes and plays (by their database ids).
/// </summary>
[Serializable]
public class CampaignRewardsDefinition : DatabaseDefinition
{
    /// <summary>
    /// What the reward is given for.
    /// </summary>
    public enum RewardType
    {
        PlayoffWin,
        SeasonComplete,
    }

    #region Serialized Fields

    [SerializeField]
    private RewardType m_type;
    [SerializeField]
    private int m_season;
    [SerializeField]
    private int m_premiumCurrency;
    [SerializeField]
    private int m_softCurrency;
    [SerializeField]
    private int m_trainingPoints;
    [SerializeField]
    private int m_recruitPoints;
    [SerializeField]
    private int m_premiumScoutTokens;
    [SerializeField]
    private int m_newTalentTokens;
    [SerializeField]
    private int[] m_athletes = new int[0];
    [SerializeField]
    private int[] m_plays = new int[0];

    #endregion

    #region Properties

    public RewardType Type
    {
        get { return m_type; }
    }

    /// <summary>
    /// The season (0 based) the reward belongs to.
    /// </summary>
    public int Season
    {
        get { return m_season; }
    }

    public int PremiumCurrency
    {
        get { return m_premiumCurrency; }
    }

    public int SoftCurrency
    {
        get { return m_softCurrency; }
    }

    public int TrainingPoints
    {
        get { return m_trainingPoints; }
    }

    public int RecruitPoints
    {
        get { return m_recruitPoints; }
    }

    public int PremiumScoutTokens
    {
        get { return m_premiumScoutTokens; }
    }

    public int NewTalentTokens
    {
        get { return m_newTalentTokens; }
    }

    /// <summary>
    /// Ids of the athletes given, in the AthleteDatabase.
    /// </summary>
    public int[] Athletes
    {
        get { return m_athletes; }
    }

    /// <summary>
    /// Ids of the plays given, in the PlayDatabase.
    /// </summary>
    public int[] Plays
    {
        get { return m_plays; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Takes the provided data dictionary and assigns the relevant values to this instance.
    /// </summary>
    /// <param name="dict">The Dictionary of data</param>
    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        Helpers.TryGetNumericValue(dict, "id", -1, out m_id);

        int type = (int)RewardType.PlayoffWin;
        Helpers.TryGetNumericValue(dict, "type", type, out type);
        m_type = (RewardType)type;

        Helpers.TryGetNumericValue(dict, "season", -1, out m_season);
        Helpers.TryGetNumericValue(dict, "premium_currency", 0, out m_premiumCurrency);
        Helpers.TryGetNumericValue(dict, "soft_currency", 0, out m_softCurrency);
        Helpers.TryGetNumericValue(dict, "training_points", 0, out m_trainingPoints);
        Helpers.TryGetNumericValue(dict, "recruit_points", 0, out m_recruitPoints);
        Helpers.TryGetNumericValue(dict, "premium_scout_tokens", 0, out m_premiumScoutTokens);
        Helpers.TryGetNumericValue(dict, "new_talent_tokens", 0, out m_newTalentTokens);

        m_athletes = ReadIds(dict, "athletes");
        m_plays = ReadIds(dict, "plays");
    }

    private static int[] ReadIds(IDictionary<string, object> dict, string key)
    {
        List<object> values;
        if (!Helpers.TryGetTypedValue(dict, key, out values) || values == null)
        {
            return new int[0];
        }

        List<int> ids = new List<int>(values.Count);
        for (int i = 0; i < values.Count; ++i)
        {
            if (values[i] != null)
            {
                ids.Add(Convert.ToInt32(values[i]));
            }
        }
        return ids.ToArray();
    }

    #endregion
}
