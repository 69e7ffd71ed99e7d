using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// One achievement of the achievement database: its text keys, what it counts and its id on the
/// platform's achievement service. Its tiers (goals and rewards) are <see cref="AchievementTierDefinition"/>s.
/// </summary>
[System.Serializable]
public class AchievementDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_name;

    [SerializeField]
    private string m_info;

    [SerializeField]
    private string m_tierDescription;

    [SerializeField]
    private bool m_hasUniqueTierDescriptions;

    [SerializeField]
    private bool m_enabled = true;

    [SerializeField]
    private AchievementMetric m_metric;

    [SerializeField]
    private string m_socialPlatformAchievementID;

    /// <summary>Language key of the title.</summary>
    public string Name { get { return m_name; } }

    /// <summary>Language key of the description; {0} is the current tier's goal.</summary>
    public string Info { get { return m_info; } }

    /// <summary>Format of the language key of each tier's own description; {0} is the tier index.</summary>
    public string TierDescription { get { return m_tierDescription; } }

    public bool HasUniqueTierDescriptions { get { return m_hasUniqueTierDescriptions && !string.IsNullOrEmpty(m_tierDescription); } }

    public bool Enabled { get { return m_enabled; } }

    public AchievementMetric Metric { get { return m_metric; } }

    public string SocialPlatformAchievementID { get { return m_socialPlatformAchievementID; } }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        dict.TryGetNumericValue("id", m_id, out m_id);
        dict.TryGetTypedValue("name", string.Empty, out m_name);
        dict.TryGetTypedValue("info", string.Empty, out m_info);
        dict.TryGetTypedValue("tier_description", string.Empty, out m_tierDescription);
        dict.TryGetTypedValue("unique_tier_descriptions", false, out m_hasUniqueTierDescriptions);
        dict.TryGetTypedValue("enabled", true, out m_enabled);
        dict.TryGetTypedValue("social_id", string.Empty, out m_socialPlatformAchievementID);

        int metric;
        dict.TryGetNumericValue("metric", (int)AchievementMetric.OLD_CHEEVO, out metric);
        m_metric = (AchievementMetric)metric;
    }
}
