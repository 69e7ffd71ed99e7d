using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// An athlete's dream: a goal counted over matches (EventAmount of EventToTest, under an
/// optional Condition). A completed dream gives the athlete a bonus to his stats.
/// </summary>
[Serializable]
public class AthleteDream : DatabaseDefinition
{
    #region Serialized Fields
    [SerializeField] private AthleteDreamEvent m_eventToTest;
    [SerializeField] private int m_eventAmount = 1;
    [SerializeField] private AthleteDreamCondition m_condition;
    [SerializeField] private int m_conditionValue;
    [SerializeField] private string m_quoteStringKey;
    [SerializeField] private string m_unitsStringKey;
    #endregion Serialized Fields

    #region Properties
    public AthleteDreamEvent EventToTest { get { return m_eventToTest; } }

    /// <summary>
    /// How many events complete the dream (never below one).
    /// </summary>
    public int EventAmount { get { return Mathf.Max(1, m_eventAmount); } }
    public AthleteDreamCondition Condition { get { return m_condition; } }
    public int ConditionValue { get { return m_conditionValue; } }
    public string QuoteStringKey { get { return m_quoteStringKey; } }
    public string UnitsStringKey { get { return m_unitsStringKey; } }
    #endregion Properties

    #region Methods
    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        Helpers.TryGetNumericValue(dict, "id", -1, out m_id);

        int value;
        Helpers.TryGetNumericValue(dict, "event", 0, out value);
        m_eventToTest = (AthleteDreamEvent)value;
        Helpers.TryGetNumericValue(dict, "event_amount", 1, out m_eventAmount);
        Helpers.TryGetNumericValue(dict, "condition", 0, out value);
        m_condition = (AthleteDreamCondition)value;
        Helpers.TryGetNumericValue(dict, "condition_value", 0, out m_conditionValue);
        Helpers.TryGetTypedValue(dict, "quote_key", out m_quoteStringKey);
        Helpers.TryGetTypedValue(dict, "units_key", out m_unitsStringKey);
    }
    #endregion Methods
}
