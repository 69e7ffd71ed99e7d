using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// The team the user plays against: a daily bracket or campaign school built from the bracket
/// team database, or a team that the server sent (a bracket round, a tournament rival, an
/// alliance member). Its athletes take their legend bonus from this opponent.
///
/// LoadFromDictionary reads the keys that CFPlayer reads (id, name, team_design, team_color,
/// team_logo, prestige_level, team_rating, alliance_*) and: legend_bonuses (one percentage per
/// position), athletes (as the user's), team (athlete ids), plays ({ id, level }), playbook (play
/// ids), or bracket_team_id with strength to build the team from the bracket team database.
/// </summary>
public class CFOpponent : CFPlayer
{
    #region Fields
    private PlayCollection m_playCollection = new PlayCollection();
    #endregion Fields

    #region Methods
    /// <summary>
    /// Builds the opponent from a bracket team's definition: its athletes at the given levels and
    /// evolutions, its plays at their levels, its school's uniform and its prestige and rating.
    /// </summary>
    public void Initialise(int id, string name, int[] athleteIds, int[] athleteLevels, int[] evoLevels, int[] legendBonuses,
        int[] playIds, int[] playLevels, int teamDesign, int teamColor, int teamLogo, int prestigeLevel, float teamRating)
    {
        m_id = id;
        m_name = name ?? string.Empty;
        m_teamDesign = teamDesign;
        m_teamColor = teamColor;
        m_teamLogo = teamLogo;
        m_prestigeLevel = prestigeLevel;
        m_teamRating = teamRating;

        SetLegendBonuses(legendBonuses);

        List<object> athletes = new List<object>();
        for (int i = 0; athleteIds != null && i < athleteIds.Length; i++)
        {
            Dictionary<string, object> athlete = new Dictionary<string, object>();
            athlete["id"] = (long)athleteIds[i];
            athlete["level"] = (long)ValueAt(athleteLevels, i, 1);
            athlete["evo_level"] = (long)ValueAt(evoLevels, i, 0);
            athletes.Add(athlete);
        }
        LoadTeam(athletes, null);

        List<object> plays = new List<object>();
        for (int i = 0; playIds != null && i < playIds.Length; i++)
        {
            Dictionary<string, object> play = new Dictionary<string, object>();
            play["id"] = (long)playIds[i];
            play["level"] = (long)ValueAt(playLevels, i, 1);
            plays.Add(play);
        }
        LoadPlays(plays, null);
    }

    /// <summary>
    /// Reads the opponent from the server's data (see the class comment). A full load starts
    /// from an empty team; a partial one only changes what the data names.
    /// </summary>
    public void LoadFromDictionary(IDictionary<string, object> data, bool partial)
    {
        if (data == null)
        {
            return;
        }

        int bracketTeamId = -1;
        if (CFUtilities.TryGetNumericValue(data, "bracket_team_id", ref bracketTeamId) && bracketTeamId >= 0)
        {
            int strength = -1;
            CFUtilities.TryGetNumericValue(data, "strength", ref strength);
            CopyFrom(AppManager.DatabaseManager.DailyBracketTeamDatabase.GenerateOpponent(bracketTeamId, strength));
        }
        else if (!partial)
        {
            m_athleteCollection = new AthleteCollection();
            m_team = new AthleteTeam();
            m_playCollection = new PlayCollection();
            m_playBook = new PlayBook();
        }

        LoadCommonFromData(data, partial);

        List<object> legendBonuses;
        if (Helpers.TryGetTypedValue(data, "legend_bonuses", out legendBonuses) && legendBonuses != null)
        {
            int[] bonuses = new int[legendBonuses.Count];
            for (int i = 0; i < bonuses.Length; i++)
            {
                bonuses[i] = Convert.ToInt32(legendBonuses[i]);
            }
            SetLegendBonuses(bonuses);
            RefreshAthleteLegendBonuses();
        }

        List<object> athletes;
        List<object> team;
        Helpers.TryGetTypedValue(data, "team", out team);
        if (Helpers.TryGetTypedValue(data, "athletes", out athletes) && athletes != null)
        {
            LoadTeam(athletes, team);
        }
        else if (team != null)
        {
            m_team = new AthleteTeam();
            m_team.LoadFromData(team, m_athleteCollection);
        }

        List<object> plays;
        List<object> playbook;
        Helpers.TryGetTypedValue(data, "playbook", out playbook);
        if (Helpers.TryGetTypedValue(data, "plays", out plays) && plays != null)
        {
            LoadPlays(plays, playbook);
        }
        else if (playbook != null)
        {
            m_playBook.LoadFromData(playbook, m_playCollection);
        }
    }

    /// <summary>
    /// A test opponent: every athlete in the database, a random one for each position, and the
    /// first plays of the play database.
    /// </summary>
    public void DebugLoad()
    {
        m_id = 0;
        m_name = "Debug Opponent";

        m_athleteCollection = new AthleteCollection();
        m_athleteCollection.DebugLoad();
        m_team = new AthleteTeam();
        m_team.DebugLoad(m_athleteCollection);
        RefreshAthleteLegendBonuses();

        List<object> plays = new List<object>();
        PlayDatabase playDatabase = AppManager.DatabaseManager.PlayDatabase;
        if (playDatabase != null)
        {
            foreach (PlayDefinition definition in playDatabase)
            {
                Dictionary<string, object> play = new Dictionary<string, object>();
                play["id"] = (long)definition.Id;
                play["level"] = 1L;
                plays.Add(play);
            }
        }
        LoadPlays(plays, null);
    }

    /// <summary>
    /// Makes this opponent the same team as another (a generated one).
    /// </summary>
    private void CopyFrom(CFOpponent other)
    {
        if (other == null)
        {
            return;
        }

        m_id = other.m_id;
        m_name = other.m_name;
        m_teamDesign = other.m_teamDesign;
        m_teamColor = other.m_teamColor;
        m_teamLogo = other.m_teamLogo;
        m_prestigeLevel = other.m_prestigeLevel;
        m_teamRating = other.m_teamRating;
        m_athleteCollection = other.m_athleteCollection;
        m_team = other.m_team;
        m_playCollection = other.m_playCollection;
        m_playBook = other.m_playBook;
        SetLegendBonuses(other.m_legendBonuses);
        RefreshAthleteLegendBonuses();
    }

    /// <summary>
    /// Reads the athletes (a list of athlete data) and lines up the team: the given athlete ids,
    /// or the athletes in the order given, one per position.
    /// </summary>
    private void LoadTeam(IList<object> athletes, IList<object> teamIds)
    {
        m_athleteCollection = new AthleteCollection();
        m_athleteCollection.LoadFromData(athletes);

        m_team = new AthleteTeam();
        if (teamIds != null)
        {
            m_team.LoadFromData(teamIds, m_athleteCollection);
        }
        else
        {
            for (int i = 0; i < m_athleteCollection.Count; i++)
            {
                AthleteInstance athlete = m_athleteCollection.GetAthlete(i);
                if (m_team.GetAthlete(athlete.Position) == null)
                {
                    m_team.InsertAthlete(athlete);
                }
            }
        }

        RefreshAthleteLegendBonuses();
    }

    /// <summary>
    /// Reads the plays (a list of { id, level }) and fills the playbook: the given play ids, or
    /// the first plays of the list.
    /// </summary>
    private void LoadPlays(IList<object> plays, IList<object> playbookIds)
    {
        m_playCollection = new PlayCollection();
        m_playCollection.LoadFromData(plays, false);

        if (playbookIds == null)
        {
            List<object> ids = new List<object>();
            for (int i = 0; i < m_playCollection.Count && ids.Count < PlayBook.NumRegularPlays; i++)
            {
                PlayInstance play = m_playCollection.GetPlay(i);
                if (!PlayBook.IsSpecialTeamsPlay(play))
                {
                    ids.Add((long)play.Definition.Id);
                }
            }
            playbookIds = ids;
        }

        m_playBook = new PlayBook();
        m_playBook.LoadFromData(playbookIds, m_playCollection);
    }

    private void SetLegendBonuses(int[] bonuses)
    {
        Array.Clear(m_legendBonuses, 0, m_legendBonuses.Length);
        for (int i = 0; bonuses != null && i < bonuses.Length && i < m_legendBonuses.Length; i++)
        {
            m_legendBonuses[i] = bonuses[i];
        }
    }

    private static int ValueAt(int[] values, int index, int defaultValue)
    {
        return values != null && index < values.Length ? values[index] : defaultValue;
    }
    #endregion Methods
}
