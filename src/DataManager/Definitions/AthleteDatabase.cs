/*
 * Asset database of athlete definitions that saves to a fixed file under Unity's persistent data
 * path and can gather every definition for a given position.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AthleteDatabase", menuName = "College Football/Database/Athlete Database")]
public class AthleteDatabase : SerializableDatabase<AthleteDefinition>
{
    public static string StoragePath
    {
        get { return Application.persistentDataPath + "/AthleteDatabase.db"; }
    }

    public override string Path
    {
        get { return StoragePath; }
    }

    public override string DataKey
    {
        get { return "athlete_database"; }
    }

    /// <summary>
    /// Adds matches to the caller's list in stored order and never clears it first, so repeated
    /// calls pile up; a null list throws at the first match.
    /// </summary>
    public void GetDefinitionsByPosition(ref List<AthleteDefinition> athleteList, AthletePosition position)
    {
        for (int i = 0; i < m_definitions.Count; i++)
        {
            AthleteDefinition current = m_definitions[i];
            if(current.Position == position)
            {
                athleteList.Add(current);
            }
        }
    }
} 
