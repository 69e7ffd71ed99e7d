using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// The definition of a skill: what it does (effect, amount, target), when it triggers
/// (condition check and trigger conditions) and how long it lasts. Athletes reference skills
/// by id per evolution level; a match wraps each one in a MatchAthleteSkill.
/// </summary>
[Serializable]
public class AthleteSkill : DatabaseDefinition
{
    /// <summary>
    /// One condition of a skill with its value (a threshold, a position, a style, a skill id...).
    /// </summary>
    [Serializable]
    public struct TriggerCondition
    {
        public AthleteSkillTriggerCondition Condition;
        public int Value;

        public TriggerCondition(AthleteSkillTriggerCondition condition, int value)
        {
            Condition = condition;
            Value = value;
        }
    }

    #region Serialized Fields
    [SerializeField] private string m_name;
    [SerializeField] private string m_nameStringKey;
    [SerializeField] private string m_descriptionStringKey;
    [SerializeField] private int m_level = 1;
    [SerializeField] private int m_priority;
    [SerializeField] private AthleteSkillCategory m_category;
    [SerializeField] private AthleteSkillConditionCheck m_conditionCheck;
    [SerializeField] private TriggerCondition[] m_triggerConditions = new TriggerCondition[0];
    [SerializeField] private AthleteSkillTarget m_targetType;
    [SerializeField] private int m_targetSelector;
    [SerializeField] private AthleteSkillEffect m_effect;
    [SerializeField] private float m_effectAmount;
    [SerializeField] private AthleteSkillEffectApplication m_effectApplication;
    [SerializeField] private AthleteSkillDuration m_durationType;
    [SerializeField] private int m_durationLength;
    #endregion Serialized Fields

    #region Properties
    public string Name { get { return m_name; } }
    public string NameStringKey { get { return m_nameStringKey; } }
    public string DescriptionStringKey { get { return m_descriptionStringKey; } }
    public int Level { get { return m_level; } }
    public int Priority { get { return m_priority; } }
    public AthleteSkillCategory Category { get { return m_category; } }
    public AthleteSkillConditionCheck ConditionCheck { get { return m_conditionCheck; } }
    public TriggerCondition[] TriggerConditions { get { return m_triggerConditions; } }
    public AthleteSkillTarget TargetType { get { return m_targetType; } }

    /// <summary>
    /// Which position (or other target) the skill picks, for the Position target types.
    /// </summary>
    public int TargetSelector { get { return m_targetSelector; } }
    public AthleteSkillEffect Effect { get { return m_effect; } }
    public float EffectAmount { get { return m_effectAmount; } }
    public AthleteSkillEffectApplication EffectApplication { get { return m_effectApplication; } }
    public AthleteSkillDuration DurationType { get { return m_durationType; } }
    public int DurationLength { get { return m_durationLength; } }

    /// <summary>
    /// A passive skill works by itself; the others are charged up and used by the player.
    /// </summary>
    public bool IsPassive { get { return m_conditionCheck == AthleteSkillConditionCheck.Passive; } }
    #endregion Properties

    #region Methods
    /// <summary>
    /// The value of the first trigger condition of the given kind, or the default if the skill has none.
    /// </summary>
    public int GetTriggerConditionValue(AthleteSkillTriggerCondition condition, int defaultValue)
    {
        if (m_triggerConditions != null)
        {
            for (int i = 0; i < m_triggerConditions.Length; ++i)
            {
                if (m_triggerConditions[i].Condition == condition)
                {
                    return m_triggerConditions[i].Value;
                }
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// Makes this skill act as an alliance boost at the given level: a passive effect on the
    /// plays of the boost's style, for the team on offense (or against it, for a defensive boost).
    /// </summary>
    public void PopulateFromAllianceBoost(AllianceBoostDefinition boost, int level)
    {
        m_id = -1;
        m_name = boost.DescriptionKey;
        m_nameStringKey = boost.DescriptionKey;
        m_descriptionStringKey = boost.DescriptionKey;
        m_level = level;
        m_priority = 0;
        m_conditionCheck = AthleteSkillConditionCheck.Passive;
        m_effectAmount = boost.GetValueForLevel(level);
        m_effectApplication = AthleteSkillEffectApplication.AddMultiplierOfTargetStat;
        m_durationType = AthleteSkillDuration.Plays;
        m_durationLength = 0;

        bool defensive = boost.Effect == AllianceBoostEffect.DefenseReduceSuccess;
        m_category = defensive ? AthleteSkillCategory.CoachDefense : AthleteSkillCategory.CoachOffense;
        m_targetType = defensive ? AthleteSkillTarget.AllOpponentPlays : AthleteSkillTarget.AllFriendlyPlays;

        switch (boost.Effect)
        {
            case AllianceBoostEffect.PlayAddSuccess:
                m_effect = AthleteSkillEffect.SuccessRate;
                break;
            case AllianceBoostEffect.PlayAddCritSuccess:
                m_effect = AthleteSkillEffect.CriticalSuccessRate;
                break;
            case AllianceBoostEffect.PlayAddYards:
                m_effect = AthleteSkillEffect.PlayYards;
                break;
            case AllianceBoostEffect.PlayMultiplyYards:
                // The boost holds the factor (1 = no change): the skill adds the part above one.
                m_effect = AthleteSkillEffect.PlayYards;
                m_effectAmount -= 1.0f;
                break;
            case AllianceBoostEffect.DefenseReduceSuccess:
                m_effect = AthleteSkillEffect.SuccessRate;
                m_effectAmount = -Mathf.Abs(m_effectAmount);
                break;
        }

        // A boost for one of the four play styles only triggers on the plays of that style.
        if (boost.PlayStyle >= AthleteStyle.InsideRun && boost.PlayStyle <= AthleteStyle.LongPass)
        {
            m_triggerConditions = new TriggerCondition[] { new TriggerCondition(AthleteSkillTriggerCondition.Play_Type, (int)boost.PlayStyle) };
        }
        else
        {
            m_triggerConditions = new TriggerCondition[0];
        }
    }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        Helpers.TryGetNumericValue(dict, "id", -1, out m_id);
        Helpers.TryGetTypedValue(dict, "name", out m_name);
        Helpers.TryGetTypedValue(dict, "name_key", out m_nameStringKey);
        Helpers.TryGetTypedValue(dict, "description_key", out m_descriptionStringKey);
        Helpers.TryGetNumericValue(dict, "level", 1, out m_level);
        Helpers.TryGetNumericValue(dict, "priority", 0, out m_priority);

        int value;
        Helpers.TryGetNumericValue(dict, "category", 0, out value);
        m_category = (AthleteSkillCategory)value;
        Helpers.TryGetNumericValue(dict, "condition_check", (int)AthleteSkillConditionCheck.Passive, out value);
        m_conditionCheck = (AthleteSkillConditionCheck)value;
        Helpers.TryGetNumericValue(dict, "target_type", 0, out value);
        m_targetType = (AthleteSkillTarget)value;
        Helpers.TryGetNumericValue(dict, "target_selector", 0, out m_targetSelector);
        Helpers.TryGetNumericValue(dict, "effect", 0, out value);
        m_effect = (AthleteSkillEffect)value;
        Helpers.TryGetNumericValue(dict, "effect_amount", 0.0f, out m_effectAmount);
        Helpers.TryGetNumericValue(dict, "effect_application", 0, out value);
        m_effectApplication = (AthleteSkillEffectApplication)value;
        Helpers.TryGetNumericValue(dict, "duration_type", 0, out value);
        m_durationType = (AthleteSkillDuration)value;
        Helpers.TryGetNumericValue(dict, "duration_length", 0, out m_durationLength);

        // Conditions: a list of { "condition": n, "value": n }
        List<object> conditions;
        if (Helpers.TryGetTypedValue(dict, "trigger_conditions", out conditions) && conditions != null)
        {
            List<TriggerCondition> parsed = new List<TriggerCondition>();
            for (int i = 0; i < conditions.Count; ++i)
            {
                IDictionary<string, object> conditionData = conditions[i] as IDictionary<string, object>;
                if (conditionData == null)
                {
                    continue;
                }

                int condition;
                int conditionValue;
                Helpers.TryGetNumericValue(conditionData, "condition", 0, out condition);
                Helpers.TryGetNumericValue(conditionData, "value", 0, out conditionValue);
                parsed.Add(new TriggerCondition((AthleteSkillTriggerCondition)condition, conditionValue));
            }
            m_triggerConditions = parsed.ToArray();
        }
    }
    #endregion Methods
}
