using UnityEngine;


// Database for the conferences for the daily brackets

[CreateAssetMenu(fileName = "DailyBracketConferenceDatabase", menuName = "College Football/Resources/Daily Bracket Conference Database")]
public class DailyBracketConferenceDatabase : Database<DailyBracketConferenceDefinition>
{
    public DailyBracketConferenceDefinition GetDefinitionForBracket(int bracket)
    {
        int numBracketsSoFar = 0;
        for(int i=0; i<m_definitions.Count; ++i)
        {
            DailyBracketConferenceDefinition definition = m_definitions[i];
            numBracketsSoFar += definition.NumBrackets;
            
            if(bracket < numBracketsSoFar)
            {
                return definition;
            }
        }

        // Unless something has gone wrong, we won't get here
        // As a failsafe, get the last definition
        return m_definitions[m_definitions.Count-1];
    }
}
