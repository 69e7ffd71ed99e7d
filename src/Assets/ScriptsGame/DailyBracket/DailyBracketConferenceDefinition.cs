/*
 * Serializable conference record that holds a bracket count and a list of team ids, both filled by
 * Unity serialization and read through getters. Building it from a dictionary is refused with
 * NotSupportedException.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class DailyBracketConferenceDefinition : DatabaseDefinition
{

    [SerializeField]
    private int m_numBrackets;
    [SerializeField]
    private List<int> m_teamIds;

    public int NumBrackets
    {
        get
        {
            return m_numBrackets;
        }
    }

    /// <summary>
    /// The stored list itself is returned, so any change a caller makes to it also changes this
    /// definition.
    /// </summary>
    public List<int> ValidTeams
    {
        get
        {
            return m_teamIds;
        }
    }

    public override void DeserialiseFromDictionary(System.Collections.Generic.IDictionary<string, object> dict)
    {
        throw new System.NotSupportedException();
    }
}
