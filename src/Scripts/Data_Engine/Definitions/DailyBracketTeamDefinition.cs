/*
 * Holds the serialized data for one team that can be placed in the daily bracket: a school, a team
 * rating, ten athletes with a level and a legend bonus each, and eight plays with a level each.
 * All values come from Unity-serialized fields, since dictionary deserialisation throws. Callers
 * read them through getters that pack related fields into new arrays. The athlete arrays share one
 * fixed position order, and the play arrays share their own order, so the same index pairs an id
 * with its level or bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////
//Daily Bracket (T20-1272)
//Definition for a team that can be loaded into the daily bracket
/////////////////////////////////////////////////////////////////

[Serializable]
public class DailyBracketTeamDefinition : DatabaseDefinition
{

	#region Serialized Fields
	/// <summary>
	/// The attribute ties this id to DailyBracketSchoolDatabase loaded from
	/// "Data/DailyBracketSchoolDatabase"; it is exposed read-only through SchoolId.
	/// </summary>
	[SerializeField, DatabaseDefinitionReference(typeof(DailyBracketSchoolDatabase), "Data/DailyBracketSchoolDatabase")]
	protected int m_schoolId = 0;       //Id of the school that this team represents
	[SerializeField]
	protected float m_athleteLevelOffset = 0;
	[SerializeField]
	protected int m_prestigeOffset = 0;
	[SerializeField]
	protected float m_athleteAvgRarity = 0.0f;
	[SerializeField]
	protected float m_teamRating = 0.0f;
	
	/// <summary>
	/// Ten athlete ids, one per position, each referencing AthleteDatabase. Their declaration
	/// order, QB through DT, is the order GetAthleteIds returns them in.
	/// </summary>
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteQB = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteRB = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteWR = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteTE = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteC = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteMLB = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteOLB = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteCB = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteS = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(AthleteDatabase), "Data/AthleteDatabase")]
	protected int m_athleteDT = 0;

	/// <summary>
	/// Eight play ids referencing PlayDatabase, returned in order play1 to play8 by GetPlayIds.
	/// </summary>
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play1 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play2 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play3 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play4 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play5 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play6 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play7 = 0;
	[SerializeField, DatabaseDefinitionReference(typeof(PlayDatabase), "Data/PlayDatabase")]
	protected int m_play8 = 0;

	/// <summary>
	/// Per-position levels in the same position order as the athlete id fields, returned by
	/// GetAthleteLevelOffsets.
	/// </summary>
	[SerializeField]
	protected int m_QBLevel = 0;
	[SerializeField]
	protected int m_RBLevel = 0;
	[SerializeField]
	protected int m_WRLevel = 0;
	[SerializeField]
	protected int m_TELevel = 0;
	[SerializeField]
	protected int m_CLevel = 0;
	[SerializeField]
	protected int m_MLBLevel = 0;
	[SerializeField]
	protected int m_OLBLevel = 0;
	[SerializeField]
	protected int m_CBLevel = 0;
	[SerializeField]
	protected int m_SLevel = 0;
	[SerializeField]
	protected int m_DTLevel = 0;

	/// <summary>
	/// Per-play levels, one for each of the eight play ids above, returned by GetPlayLevels.
	/// </summary>
	[SerializeField]
	protected int m_play1Level = 0;
	[SerializeField]
	protected int m_play2Level = 0;
	[SerializeField]
	protected int m_play3Level = 0;
	[SerializeField]
	protected int m_play4Level = 0;
	[SerializeField]
	protected int m_play5Level = 0;
	[SerializeField]
	protected int m_play6Level = 0;
	[SerializeField]
	protected int m_play7Level = 0;
	[SerializeField]
	protected int m_play8Level = 0;

	/// <summary>
	/// Per-position legend bonuses, again in QB-through-DT order, returned by
	/// GetAthleteLegendBonuses.
	/// </summary>
	[SerializeField]
	protected int m_QBLegendBonus = 0;
	[SerializeField]
	protected int m_RBLegendBonus = 0;
	[SerializeField]
	protected int m_WRLegendBonus = 0;
	[SerializeField]
	protected int m_TELegendBonus = 0;
	[SerializeField]
	protected int m_CLegendBonus = 0;
	[SerializeField]
	protected int m_MLBLegendBonus = 0;
	[SerializeField]
	protected int m_OLBLegendBonus = 0;
	[SerializeField]
	protected int m_CBLegendBonus = 0;
	[SerializeField]
	protected int m_SLegendBonus = 0;
	[SerializeField]
	protected int m_DTLegendBonus = 0;
	#endregion Serialized Fields

	#region Properties
	public int SchoolId
	{
		get { return m_schoolId; }
	}
	public float TeamRating
	{
		get { return m_teamRating; }
	}
	#endregion Properties

	#region Methods
	/// <summary>
	/// Deserialise from a dictionary
	/// </summary>
	/// <param name="dict"></param>
	public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
	{
		// Calling this always throws, so this definition cannot be built from a dictionary.
		throw new NotSupportedException();
	}

	/// <summary>
	/// Builds a new ten-element array on each call in the order QB, RB, WR, TE, C, MLB, OLB, CB, S,
	/// DT. Index 0 is the QB and index 9 the DT. Callers may change the array without altering this
	/// definition.
	/// </summary>
	public int[] GetAthleteIds()
	{
		return new int[] { m_athleteQB, m_athleteRB, m_athleteWR, m_athleteTE, m_athleteC, m_athleteMLB, m_athleteOLB, m_athleteCB, m_athleteS, m_athleteDT };
	}

	/// <summary>
	/// Uses the same ten-slot order as GetAthleteIds, so element i belongs to athlete i. For
	/// example, index 2 is m_WRLevel, which matches m_athleteWR.
	/// </summary>
	public int[] GetAthleteLevelOffsets()
	{
		return new int[] { m_QBLevel, m_RBLevel, m_WRLevel, m_TELevel, m_CLevel, m_MLBLevel, m_OLBLevel, m_CBLevel, m_SLevel, m_DTLevel };
	}

	/// <summary>
	/// Uses the same order again. For example, index 4 is m_CLegendBonus for m_athleteC.
	/// </summary>
	public int[] GetAthleteLegendBonuses()
    {
		return new int[] { m_QBLegendBonus, m_RBLegendBonus, m_WRLegendBonus, m_TELegendBonus, m_CLegendBonus, m_MLBLegendBonus, m_OLBLegendBonus, m_CBLegendBonus, m_SLegendBonus, m_DTLegendBonus };
    }

	/// <summary>
	/// Returns a new eight-element array on each call, with index 0 holding m_play1.
	/// </summary>
	public int[] GetPlayIds()
	{
		return new int[] { m_play1, m_play2, m_play3, m_play4, m_play5, m_play6, m_play7, m_play8 };
	}

	/// <summary>
	/// Index-aligned with GetPlayIds, so element 7 is m_play8Level for m_play8.
	/// </summary>
	public int[] GetPlayLevels()
	{
		return new int[] { m_play1Level, m_play2Level, m_play3Level, m_play4Level, m_play5Level, m_play6Level, m_play7Level, m_play8Level };
	}

	/// <summary>
	/// Returns the serialized m_prestigeOffset as it is stored.
	/// </summary>
	public int GetPrestigeLevelOffset()
	{
		return m_prestigeOffset;
	}

	#endregion Methods
}
