using UnityEngine;

/// <summary>
/// One match of a campaign season, as laid out in the CampaignSeasonDatabase asset: the daily
/// bracket team the player faces and the story told after it. The opponent's helmet (design,
/// colour, logo) is its school's, so the map shows the same team that the match generates.
/// </summary>
[System.Serializable]
public class CampaignSeasonMatch
{
    #region Serialized Fields

    [SerializeField, DatabaseDefinitionReference(typeof(DailyBracketTeamDatabase), "Data/DailyBracketTeamDatabase")]
    private int m_opponentTeam;

    [SerializeField]
    private string m_postMatchStory;

    #endregion

    #region Properties

    /// <summary>
    /// Id of the opponent in the DailyBracketTeamDatabase.
    /// </summary>
    public int OpponentTeam
    {
        get { return m_opponentTeam; }
    }

    /// <summary>
    /// Key of the conversation shown after the match is won, empty for none.
    /// </summary>
    public string PostMatchStory
    {
        get { return m_postMatchStory; }
    }

    /// <summary>
    /// Uniform design of the opponent's school.
    /// </summary>
    public int OpponentTeamDesign
    {
        get
        {
            DailyBracketSchoolDefinition school = OpponentSchool;
            return school != null ? school.Design : 0;
        }
    }

    /// <summary>
    /// Colour scheme of the opponent's school.
    /// </summary>
    public int OpponentTeamColor
    {
        get
        {
            DailyBracketSchoolDefinition school = OpponentSchool;
            return school != null ? school.Color : 0;
        }
    }

    /// <summary>
    /// Logo of the opponent's school.
    /// </summary>
    public int OpponentTeamLogo
    {
        get
        {
            DailyBracketSchoolDefinition school = OpponentSchool;
            return school != null ? school.Logo : 0;
        }
    }

    #endregion

    #region Private Methods

    private DailyBracketSchoolDefinition OpponentSchool
    {
        get
        {
            DailyBracketTeamDatabase teamDatabase = AppManager.DatabaseManager.DailyBracketTeamDatabase;
            DailyBracketSchoolDatabase schoolDatabase = AppManager.DatabaseManager.DailyBracketSchoolDatabase;
            if (teamDatabase == null || schoolDatabase == null)
            {
                return null;
            }

            DailyBracketTeamDefinition team = teamDatabase.GetDefinition(m_opponentTeam);
            if (team == null)
            {
                return null;
            }

            return schoolDatabase.GetDefinition(team.SchoolId);
        }
    }

    #endregion
}
