using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// One tier of an achievement: the value of the achievement's metric to reach and the premium
/// currency the player collects for it. Tiers of an achievement are numbered from 0.
/// </summary>
[System.Serializable]
public class AchievementTierDefinition : DatabaseDefinition
{
    [SerializeField]
    private int m_achievementId;

    [SerializeField]
    private int m_tier;

    [SerializeField]
    private float m_goal;

    [SerializeField]
    private int m_reward;

    public int AchievementId { get { return m_achievementId; } }

    public int Tier { get { return m_tier; } }

    public float Goal { get { return m_goal; } }

    public int Reward { get { return m_reward; } }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        dict.TryGetNumericValue("id", m_id, out m_id);
        dict.TryGetNumericValue("achievement_id", 0, out m_achievementId);
        dict.TryGetNumericValue("tier", 0, out m_tier);
        dict.TryGetNumericValue("goal", 0f, out m_goal);
        dict.TryGetNumericValue("reward", 0, out m_reward);
    }
}
