using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// One line of a talking heads conversation: the character who speaks (the Resources path of the
/// portrait, empty for none) and the language key of what is said.
/// </summary>
[System.Serializable]
public class ConversationMoment
{
    [SerializeField]
    private string m_character;

    [SerializeField]
    private string m_locKey;

    public ConversationMoment()
    {
    }

    public ConversationMoment(string character, string locKey)
    {
        m_character = character;
        m_locKey = locKey;
    }

    public string Character { get { return m_character; } }

    public string LocKey { get { return m_locKey; } }

    public static ConversationMoment CreateFromDictionary(IDictionary<string, object> data)
    {
        string character;
        string locKey;
        data.TryGetTypedValue("character", string.Empty, out character);
        data.TryGetTypedValue("text", string.Empty, out locKey);
        return new ConversationMoment(character, locKey);
    }
}
