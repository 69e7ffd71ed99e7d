using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// A coach skill (pep talk): a skill that the coach uses in a match from the pep talk popup,
/// unlocked at a prestige level. Its id is also the pep talk's wallet slot (pt0, pt1...).
/// </summary>
[Serializable]
public class CoachSkill : AthleteSkill
{
    #region Serialized Fields
    [SerializeField] private int m_requiredPrestige;
    #endregion Serialized Fields

    #region Properties
    public int RequiredPrestige { get { return m_requiredPrestige; } }
    #endregion Properties

    #region Methods
    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        base.DeserialiseFromDictionary(dict);
        Helpers.TryGetNumericValue(dict, "required_prestige", 0, out m_requiredPrestige);
    }
    #endregion Methods
}
