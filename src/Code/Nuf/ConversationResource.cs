using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// A talking heads conversation of the conversation database, found by its key: the moments
/// (character and line) shown one after the other by the tutorial and story screens.
/// </summary>
[System.Serializable]
public class ConversationResource : DatabaseDefinition
{
    [SerializeField]
    private string m_key;

    [SerializeField]
    private List<ConversationMoment> m_moments = new List<ConversationMoment>();

    public string Key { get { return m_key; } }

    public List<ConversationMoment> ConversationMoments { get { return m_moments; } }

    /// <summary>
    /// Stands in for a conversation missing from the database: one moment, without a character,
    /// that shows the key itself, so the missing text is seen.
    /// </summary>
    public void PlaceholderInitialise(string key)
    {
        m_key = key;
        m_moments = new List<ConversationMoment> { new ConversationMoment(string.Empty, key) };
    }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        dict.TryGetNumericValue("id", m_id, out m_id);
        dict.TryGetTypedValue("key", string.Empty, out m_key);

        m_moments = new List<ConversationMoment>();
        List<object> moments;
        if (dict.TryGetTypedValue("moments", out moments))
        {
            for (int i = 0; i < moments.Count; i++)
            {
                IDictionary<string, object> moment = moments[i] as IDictionary<string, object>;
                if (moment != null)
                {
                    m_moments.Add(ConversationMoment.CreateFromDictionary(moment));
                }
            }
        }
    }
}
