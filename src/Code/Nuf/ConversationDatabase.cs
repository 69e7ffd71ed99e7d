using UnityEngine;

/// <summary>
/// The talking heads conversations of the tutorial and the story screens, found by key.
/// The game keeps it as the asset Resources/Data/ConversationDatabase.
/// </summary>
[CreateAssetMenu(fileName = "ConversationDatabase", menuName = "College Football/Database/Conversation Database")]
public class ConversationDatabase : Database<ConversationResource>
{
    /// <summary>
    /// The conversation with the given key, or null if the database has none.
    /// </summary>
    public ConversationResource GetConversation(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        for (int i = 0; i < m_definitions.Count; i++)
        {
            if (m_definitions[i] != null && m_definitions[i].Key == key)
            {
                return m_definitions[i];
            }
        }

        return null;
    }
}
