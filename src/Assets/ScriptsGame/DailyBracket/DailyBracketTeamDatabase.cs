/*
 * Builds playable CFOpponent teams by joining bracket team definitions with their school
 * definitions. GenerateOpponent scales each athlete's level from a strength value, by default the
 * manager's current bracket number, derives evolution levels from those, and hands both to the
 * opponent with the definition's plays and the school's visuals. Three search helpers generate
 * every team at strength 0 and return the index of the first match. Two reusable arrays carry
 * results from ComputeAthleteLevels to ComputeAthleteEvos and on into Initialise, so the two steps
 * must run in that order.
 */
using UnityEngine;

// Database of the teams in the daily brackets tournaments
[CreateAssetMenu(fileName = "DailyBracketTeamDatabase", menuName = "College Football/Resources/Daily Bracket Team Database")]
public class DailyBracketTeamDatabase : Database<DailyBracketTeamDefinition>
{
    /// <summary>
    /// Scratch buffers overwritten on every GenerateOpponent call and resized when a team
    /// definition has a different number of level offsets.
    /// </summary>
    private int[] m_athleteLevels = new int[10];
    private int[] m_evoLevels = new int[10];

    /// <summary>
    /// Returns null when the school database or the team definition is missing. When only the
    /// school definition is missing, a new CFOpponent is still returned, but Initialise is never
    /// called on it.
    /// </summary>
    public CFOpponent GenerateOpponent(int bracketTeamId, int strength = -1)
    {
        DailyBracketSchoolDatabase schoolDatabase = AppManager.DatabaseManager.DailyBracketSchoolDatabase;
        if(schoolDatabase == null)
        {
            return null;
        }

        // Get bracket team information
        DailyBracketTeamDefinition bracketTeamDefinition = GetDefinition(bracketTeamId);
        if(bracketTeamDefinition != null)
        {
            CFOpponent opponent = new CFOpponent();

            // Get school information
            DailyBracketSchoolDefinition schoolDefinition = schoolDatabase.GetDefinition(bracketTeamDefinition.SchoolId);
            if(schoolDefinition != null)
            {
                // A negative strength, including the default -1, falls back to the current bracket
                // number, so later brackets give higher athlete levels.
                if(strength < 0)
                {
                    strength = AppManager.DailyBracketManager.CurrentBracketTournament;
                }
                ComputeAthleteLevels(bracketTeamDefinition, strength);
                ComputeAthleteEvos();

                int prestigeIndex = bracketTeamDefinition.GetPrestigeLevelOffset();

                // Create opponent
                opponent.Initialise(
                    bracketTeamDefinition.Id,
                    schoolDefinition.Name,
                    bracketTeamDefinition.GetAthleteIds(),
                    m_athleteLevels,
                    m_evoLevels,
                    bracketTeamDefinition.GetAthleteLegendBonuses(),
                    bracketTeamDefinition.GetPlayIds(),
                    bracketTeamDefinition.GetPlayLevels(),
                    schoolDefinition.Design, schoolDefinition.Color, schoolDefinition.Logo,
                    prestigeIndex,
                    bracketTeamDefinition.TeamRating);
            }

            return opponent;
        }
        return null;
    }

    /// <summary>
    /// Returns the index of the first team in which any athlete has a skill whose name starts with
    /// skillName, ignoring case, since IndexOf equal to 0 means a prefix match. Every team is
    /// generated in full for the check, and 0 is returned both for a match on the first team and
    /// when nothing matches.
    /// </summary>
    public int GetOpponentWithSkill(string skillName)
    {
        string lowercaseSkillName = skillName.ToLower();

        MelriLor.Core.Log.Debug("*********************\nSearching for skill " + lowercaseSkillName);
        for (int t = 0; t < m_definitions.Count; t++)
        {
            CFOpponent team = GenerateOpponent(t, 0);

            bool sf = false;
            for (int a = 0; a < team.Team.Athletes.Length; a++)
            {
                AthleteInstance athlete = team.Team.Athletes[a];

                string str = " " + a + " > " + athlete.Definition.FullName + "\n    ";

                AthleteSkill[] skills = athlete.GetCurrentSkills();
                for (int i = 0; i < skills.Length; i++)
                {
                    str += " : " + skills[i].Name;

                    string skillname = skills[i].Name.ToLower();
                    if (0 == skillname.IndexOf(lowercaseSkillName))
                    {
                        MelriLor.Core.Log.Debug("    Found in: " + team.Name + "\n          " + athlete.Definition.FullName);
                        sf = true;
                    }
                }
            }

            // The whole team is scanned before returning, so every matching athlete in it is
            // logged.
            if (sf == true) return t;
        }

        MelriLor.Core.Log.Debug("*********************\nNOT FOUND - PICK 0");
        return 0;

    }

    /// <summary>
    /// Same scan as GetOpponentWithSkill, but matches athleteName anywhere in the athlete's full
    /// name, ignoring case, and returns at the first hit.
    /// </summary>
    public int GetOpponentWithAthlete(string athleteName)
    {
        string lowercaseAthleteName = athleteName.ToLower();

        MelriLor.Core.Log.Debug("*********************\nSearching for name " + lowercaseAthleteName);
        for (int t = 0; t < m_definitions.Count; t++)
        {
            CFOpponent team = GenerateOpponent(t, 0);

            for (int a = 0; a < team.Team.Athletes.Length; a++)
            {
                AthleteInstance athlete = team.Team.Athletes[a];

                if( athlete.Definition.FullName.ToLower().IndexOf(lowercaseAthleteName) >= 0)
                {
                    MelriLor.Core.Log.Debug("    Found in: " + team.Name + "\n          " + athlete.Definition.FullName);
                    return t;
                }
            }
        }

        MelriLor.Core.Log.Debug("*********************\nNOT FOUND - PICK 0");
        return 0;

    }

    /// <summary>
    /// Needs an exact case-insensitive match of the school name; each candidate is generated in
    /// full to read its name, and 0 doubles as the not-found result.
    /// </summary>
    public int GetOpponentByNameSlowly(string teamName)
    {
        string lowercaseSearchString = teamName.ToLower();

        MelriLor.Core.Log.Debug("*********************\nSearching for team " + lowercaseSearchString);
        for (int i = 0; i < m_definitions.Count; i++)
        {
            CFOpponent team = GenerateOpponent(i, 0);

            string lowercaseTeamName = team.Name.ToLower();

            if (lowercaseTeamName == lowercaseSearchString)
            {
                MelriLor.Core.Log.Debug("\n("+i+") - " + lowercaseTeamName);
                return i;
            }
        }

        MelriLor.Core.Log.Debug("*********************\nNOT FOUND - PICK 0");
        return 0;

    }

    // Compute ability levels of an opponent team
    private void ComputeAthleteLevels(DailyBracketTeamDefinition teamDefinition, int strength)
    {
        int[] levelOffsets = teamDefinition.GetAthleteLevelOffsets();

        // The buffer follows the offset count, so the athlete count comes from the definition
        // rather than the initial size of 10.
        if( m_athleteLevels.Length != levelOffsets.Length )
        {
            m_athleteLevels = new int[levelOffsets.Length];
        }

        for (int i = 0; i < levelOffsets.Length; i++)
        {
            // Levels never go below 1, e.g. strength 2 with offsets -3 and 5 gives 1 (clamped up
            // from -1) and 7.
            int level = strength + levelOffsets[i];
            m_athleteLevels[i] = level >= 1 ? level : 1;
        }
    }
    
    // Evos are derived from the athlete ability levels
    private void ComputeAthleteEvos()
    {
        // Reads the output of ComputeAthleteLevels and copies its length, so it must run after it.
        if ( m_evoLevels.Length != m_athleteLevels.Length )
        {
            m_evoLevels = new int[m_athleteLevels.Length];
        }

        for (int i = 0; i < m_athleteLevels.Length; i++)
        {
            // Integer division, so levels 1 to 9 give evo 0, 10 to 19 give 1, and 27 gives 2.
            m_evoLevels[i] = m_athleteLevels[i] / 10;
        }
    }
}
