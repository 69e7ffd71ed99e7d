/*
 * Serializable school record whose name and integer design, color and logo values are filled by
 * Unity serialization. DailyBracketTeamDatabase.GenerateOpponent passes these values into each
 * opponent it builds. Building the record from a dictionary is refused with NotSupportedException.
 */
using UnityEngine;


[System.Serializable]
public class DailyBracketSchoolDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_name;
    [SerializeField]
    private int m_design;
    [SerializeField]
    private int m_color;
    [SerializeField]
    private int m_logo;

    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public int Design
    {
        get
        {
            return m_design;
        }
    }

    public int Color
    {
        get
        {
            return m_color;
        }
    }

    public int Logo
    {
        get
        {
            return m_logo;
        }
    }

    public override void DeserialiseFromDictionary(System.Collections.Generic.IDictionary<string, object> dict)
    {
        throw new System.NotSupportedException();
    }
}
