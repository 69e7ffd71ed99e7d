/*
 * A play database saved as a file under Application.persistentDataPath under the key
 * "play_database". MapHighlightSequences hands a highlight sequence database to every play
 * definition, and does nothing when that database is null.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayDatabase", menuName = "College Football/Database/Play Database")]
public class PlayDatabase : SerializableDatabase<PlayDefinition>
{
    public static string StoragePath { get { return Application.persistentDataPath + "/PlayDatabase.db"; } }
    public override string Path { get { return StoragePath; } }

    public override string DataKey { get { return "play_database"; } }

    public void MapHighlightSequences(HighlightSequenceDatabase highlightSequenceDatabase)
    {
	    if (highlightSequenceDatabase == null)
	    {
		    return;
	    }
		for (int i = 0; i < m_definitions.Count; i++)
        {
            m_definitions[i].MapHighlightSequences(highlightSequenceDatabase);
        }
    }
}
