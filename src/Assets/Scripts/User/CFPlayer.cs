using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;
using CF.UserData;

/// <summary>
/// A side in a match: the user or an opponent. Holds the team (athletes and playbook), the
/// team's name and colours, its prestige and rating, its alliance and boost, the legend bonus
/// of each position and the values that drive the auto-play.
/// </summary>
public abstract class CFPlayer
{
    #region Constants
    /// <summary>
    /// Each legend gives the athletes of his position this many percent per star.
    /// </summary>
    public const int LegendBonusPercentPerStar = 2;
    #endregion Constants

    #region Fields
    protected long m_id;
    protected string m_name = string.Empty;
    protected int m_teamDesign;
    protected int m_teamColor;
    protected int m_teamLogo;
    protected int m_prestigeLevel;
    protected float m_teamRating;
    protected int m_allianceIcon;
    protected int m_allianceColor;
    protected AllianceBoostDefinition m_allianceBoost;
    protected int m_allianceBoostLevel;
    protected AthleteCollection m_athleteCollection = new AthleteCollection();
    protected AthleteTeam m_team = new AthleteTeam();
    protected PlayBook m_playBook = new PlayBook();
    protected AIControlValues m_aiControlValues = new AIControlValues();
    protected int[] m_legendBonuses = new int[(int)AthletePosition.Count];
    #endregion Fields

    #region Properties
    public long ID { get { return m_id; } }
    public string Name { get { return m_name; } }

    /// <summary>
    /// The uniform design, its colour set and the logo (indices in the ColorMap).
    /// </summary>
    public int TeamDesign { get { return m_teamDesign; } }
    public int TeamColor { get { return m_teamColor; } }
    public int TeamLogo { get { return m_teamLogo; } }

    public int PrestigeLevel { get { return m_prestigeLevel; } }
    public float TeamRating { get { return m_teamRating; } }

    /// <summary>
    /// The alliance's flag: icon and colour (indices in the AllianceColorMap).
    /// </summary>
    public int AllianceIcon { get { return m_allianceIcon; } }
    public int AllianceColor { get { return m_allianceColor; } }

    /// <summary>
    /// The alliance boost the team plays with, and its level (0 for none).
    /// </summary>
    public AllianceBoostDefinition AllianceBoost { get { return m_allianceBoost; } }
    public int AllianceBoostLevel { get { return m_allianceBoostLevel; } }

    public virtual AthleteCollection AthleteCollection { get { return m_athleteCollection; } }
    public virtual AthleteTeam Team { get { return m_team; } }
    public virtual PlayBook PlayBook { get { return m_playBook; } }

    /// <summary>
    /// The preferences and policies of the auto-play for this side.
    /// </summary>
    public AIControlValues MyAiControlValues { get { return m_aiControlValues; } }
    #endregion Properties

    #region Methods
    /// <summary>
    /// The percentage that the legends of this team add to the stats of athletes in a position.
    /// </summary>
    public int GetLegendBonusForPosition(AthletePosition position)
    {
        int index = (int)position;
        if (index < 0 || index >= m_legendBonuses.Length)
        {
            return 0;
        }

        return m_legendBonuses[index];
    }

    /// <summary>
    /// Works the legend bonus of each position out again from the legends in the collection,
    /// and has every athlete take his new bonus.
    /// </summary>
    public void UpdateLegendBonuses()
    {
        AthleteCollection collection = AthleteCollection;
        Array.Clear(m_legendBonuses, 0, m_legendBonuses.Length);
        for (int i = 0; i < collection.Count; i++)
        {
            AthleteInstance athlete = collection.GetAthlete(i);
            if (athlete != null && athlete.Definition != null && athlete.IsLegend)
            {
                int position = (int)athlete.Definition.Position;
                if (position >= 0 && position < m_legendBonuses.Length)
                {
                    m_legendBonuses[position] += ((int)athlete.Definition.Rarity + 1) * LegendBonusPercentPerStar;
                }
            }
        }

        RefreshAthleteLegendBonuses();
    }

    /// <summary>
    /// The athletes of the collection belong to this team, and take its legend bonus of their position.
    /// </summary>
    protected void RefreshAthleteLegendBonuses()
    {
        AthleteCollection collection = AthleteCollection;
        for (int i = 0; i < collection.Count; i++)
        {
            AthleteInstance athlete = collection.GetAthlete(i);
            if (athlete != null && athlete.Definition != null)
            {
                athlete.SetOwner(this);
                athlete.GetLegendBonusFromOwner();
            }
        }
    }

    /// <summary>
    /// Reads the fields that the user and the opponents share from the server's data. A partial
    /// update only changes what the data names.
    /// </summary>
    protected void LoadCommonFromData(IDictionary<string, object> data, bool partial)
    {
        if (!partial)
        {
            m_allianceBoost = null;
            m_allianceBoostLevel = 0;
        }

        ReadLong(data, "id", ref m_id);
        string name;
        if ((Helpers.TryGetTypedValue(data, "name", out name) || Helpers.TryGetTypedValue(data, "team_name", out name)) && name != null)
        {
            m_name = name;
        }

        CFUtilities.TryGetNumericValue(data, "team_design", ref m_teamDesign);
        CFUtilities.TryGetNumericValue(data, "team_color", ref m_teamColor);
        CFUtilities.TryGetNumericValue(data, "team_logo", ref m_teamLogo);
        CFUtilities.TryGetNumericValue(data, "prestige_level", ref m_prestigeLevel);
        CFUtilities.TryGetNumericValue(data, "team_rating", ref m_teamRating);
        CFUtilities.TryGetNumericValue(data, "alliance_icon", ref m_allianceIcon);
        CFUtilities.TryGetNumericValue(data, "alliance_color", ref m_allianceColor);

        int boostId = -1;
        if (CFUtilities.TryGetNumericValue(data, "alliance_boost", ref boostId))
        {
            AllianceBoostDatabase boosts = AppManager.DatabaseManager.AllianceBoostDatabase;
            m_allianceBoost = boosts != null && boostId >= 0 ? boosts.GetDefinition(boostId) : null;
        }
        CFUtilities.TryGetNumericValue(data, "alliance_boost_level", ref m_allianceBoostLevel);

        IDictionary<string, object> aiData;
        if (Helpers.TryGetTypedValue(data, "ai_control", out aiData) && aiData != null)
        {
            LoadAiControlValues(aiData);
        }
    }

    private void LoadAiControlValues(IDictionary<string, object> data)
    {
        bool flag;
        if (Helpers.TryGetTypedValue(data, "auto_use_skills", out flag)) m_aiControlValues.AutoUseSkills = flag;
        if (Helpers.TryGetTypedValue(data, "disable_on_turnover", out flag)) m_aiControlValues.DisableAutoplayOnTurnover = flag;
        if (Helpers.TryGetTypedValue(data, "disable_on_skill_available", out flag)) m_aiControlValues.DisableAutoplayOnSkillAvailable = flag;
        if (Helpers.TryGetTypedValue(data, "disable_on_4th_down", out flag)) m_aiControlValues.DisableAutoplayOn4thDown = flag;
        if (Helpers.TryGetTypedValue(data, "disable_on_touchdown", out flag)) m_aiControlValues.DisableAutoplayOnTouchdown = flag;
        if (Helpers.TryGetTypedValue(data, "disable_on_new_quarter", out flag)) m_aiControlValues.DisableAutoplayOnNewQuarter = flag;

        float value = m_aiControlValues.FieldGoalPreference;
        if (CFUtilities.TryGetNumericValue(data, "field_goal_preference", ref value)) m_aiControlValues.FieldGoalPreference = value;
        value = m_aiControlValues.PATPreference;
        if (CFUtilities.TryGetNumericValue(data, "pat_preference", ref value)) m_aiControlValues.PATPreference = value;
        value = m_aiControlValues.DefenseRiskiness;
        if (CFUtilities.TryGetNumericValue(data, "defense_riskiness", ref value)) m_aiControlValues.DefenseRiskiness = value;
        value = m_aiControlValues.FavorPlay;
        if (CFUtilities.TryGetNumericValue(data, "favor_play", ref value)) m_aiControlValues.FavorPlay = value;
        value = m_aiControlValues.AvoidTurnover;
        if (CFUtilities.TryGetNumericValue(data, "avoid_turnover", ref value)) m_aiControlValues.AvoidTurnover = value;
    }

    protected static bool ReadLong(IDictionary<string, object> data, string key, ref long value)
    {
        object raw;
        if (data == null || !data.TryGetValue(key, out raw) || raw == null)
        {
            return false;
        }

        try
        {
            value = Convert.ToInt64(raw);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    #endregion Methods
}
