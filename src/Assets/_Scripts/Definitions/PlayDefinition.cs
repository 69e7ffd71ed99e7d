/*
 * Holds the tuning data for one football play: identity, category, rarity, formation, cooldown,
 * success and critical percentages, yardage ranges per outcome, three attacker and three defender
 * positions, and five groups of highlight sequences. DeserialiseFromDictionary fills every field
 * from a string-keyed dictionary and turns pipe-separated highlight id strings into int arrays.
 * Those ids become HighlightSequenceDefinition lists only when MapHighlightSequences is later
 * given a HighlightSequenceDatabase, so the five list properties stay null until that call. The
 * category helpers group plays for callers, and GetAverageYardsForLevel gives the midpoint of the
 * success range raised by the per-level yardage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// Marked [Serializable] so BinaryFormatter can write instances; that formatter skips the
/// [NonSerialized] definition lists, so after such a load only the id arrays remain and
/// MapHighlightSequences has to run again.
/// </summary>
[Serializable]
public class PlayDefinition : DatabaseDefinition
{
	[Header("Play Meta")] 
	[SerializeField][Tooltip("Play Name")] private	string		m_name;
	[SerializeField][Tooltip("Play Type")] private	AthleteStyle	m_category;
	[SerializeField][Tooltip("Play Rarity")] private	PlayRarity	m_rarity;
	[SerializeField][Tooltip("Play Team Formation")] private	PlayFormation	m_formation;
	[SerializeField][Tooltip("Use Formation Editor to design")] private string m_formationDesign;
	/// <summary>
	/// Read with a fallback of -1 when the data has no "cooldown" entry; this class stores the
	/// value and does not interpret it.
	/// </summary>
	[SerializeField][Tooltip("Number of Plays before this Play becomes available again")] private	int			m_cooldown;
	[Header("Play Stats")]
	[SerializeField] private	int			m_expectedValue;
	/// <summary>
	/// Extra yards per level above 1; GetAverageYardsForLevel here and
	/// PlayInstance.GetYardageRangeForResult both add it (level - 1) times, and only to
	/// success-type results.
	/// </summary>
	[SerializeField][Tooltip("Average Yards this Play yields")] private float m_successYardagePerLevel;
	[SerializeField][Tooltip("Base Success Percentage")] 		  private	int			m_successPercent;
	/// <summary>
	/// Stored only; nothing in this class clamps SuccessPercent or any modifier against this
	/// ceiling.
	/// </summary>
	[SerializeField][Tooltip("Maximum Success Percentage can reach from modifiers")] private	int			m_maxSuccessPercent;
	[SerializeField][Tooltip("Base Critical Success Percentage")] private	int			m_critSuccess;
	[SerializeField][Tooltip("Base Critical Failure Percentage")] private	int			m_critFailure;
	[SerializeField][Tooltip("Base Minimum Yards gained by Success")] 		  private	float		m_successYardsMin;
	[SerializeField][Tooltip("Base Maximum Yards gained by Success")] 		  private	float		m_successYardsMax;
	[SerializeField][Tooltip("Base Minimum Yards gained by Failure")] 		  private	float		m_failYardsMin;
	[SerializeField][Tooltip("Base Maximum Yards gained by Failure")] 		  private	float		m_failYardsMax;
	[SerializeField][Tooltip("Base Minimum Yards gained by Critical Success")]  private float		m_critSuccessYardsMin;
	[SerializeField][Tooltip("Base Maximum Yards gained by Critical Success")]  private float		m_critSuccessYardsMax;
	[SerializeField][Tooltip("Base Minimum Yards gained by Critical Failure")]  private float		m_critFailYardsMin;
	[SerializeField][Tooltip("Base Maximum Yards gained by Critical Failure")]  private float		m_critFailYardsMax;
	[Header("Play Clash")]
	[SerializeField][Tooltip("Clash 1 Attacker")] private	AthletePosition		m_offAthlete1;
	[SerializeField][Tooltip("Clash 2 Attacker")] private	AthletePosition		m_offAthlete2;
	[SerializeField][Tooltip("Clash 3 Attacker")] private	AthletePosition		m_offAthlete3;
	[SerializeField][Tooltip("Clash 1 Defender")] private	AthletePosition		m_defAthlete1;
	[SerializeField][Tooltip("Clash 2 Defender")] private	AthletePosition		m_defAthlete2;
	[SerializeField][Tooltip("Clash 3 Defender")] private	AthletePosition		m_defAthlete3;

	[Header("Play Highlights")]
    [SerializeField]
    [DatabaseDefinitionReference(typeof(HighlightSequenceDatabase), "Data/HighlightSequenceDatabase")]
    private int[] m_highlightSequencesCriticalSuccessIds = null;
    /// <summary>
    /// Resolved form of the ids above, built by MapHighlightSequences; [NonSerialized] keeps it out
    /// of both Unity and binary serialization, so it must be rebuilt after any load.
    /// </summary>
    [NonSerialized]
    private List<HighlightSequenceDefinition> m_highlightSequencesCriticalSuccess = null;

    [SerializeField]
    [DatabaseDefinitionReference(typeof(HighlightSequenceDatabase), "Data/HighlightSequenceDatabase")]
    private int[] m_highlightSequencesScoreIds = null;
    [NonSerialized]
    private List<HighlightSequenceDefinition> m_highlightSequencesScore = null;

    [SerializeField]
    [DatabaseDefinitionReference(typeof(HighlightSequenceDatabase), "Data/HighlightSequenceDatabase")]
    private int[] m_highlightSequencesCriticalScoreIds = null;
    [NonSerialized]
    private List<HighlightSequenceDefinition> m_highlightSequencesCriticalScore = null;

    [SerializeField]
    [DatabaseDefinitionReference(typeof(HighlightSequenceDatabase), "Data/HighlightSequenceDatabase")]
    private int[] m_highlightSequencesCriticalFailureIds = null;
    [NonSerialized]
    private List<HighlightSequenceDefinition> m_highlightSequencesCriticalFailure = null;

	[SerializeField]
    [DatabaseDefinitionReference(typeof(HighlightSequenceDatabase), "Data/HighlightSequenceDatabase")]
    private int[] m_highlightSequencesSackIds = null;
    [NonSerialized]
    private List<HighlightSequenceDefinition> m_highlightSequencesSack = null;

	public string							Name				{ get { return m_name; } }
	public AthleteStyle					Category			{ get { return m_category; } }
	public PlayRarity						Rarity				{ get { return m_rarity; } }
	public PlayFormation					Formation			{ get { return m_formation; } }
	public string							FormationDesign		{ get { return m_formationDesign; } }
	public int								Cooldown			{ get { return m_cooldown; } }
	public int								ExpectedValue		{ get { return m_expectedValue; } }
	public float								YardagePerLevel		{ get { return m_successYardagePerLevel; } }
	public int								SuccessPercent		{ get { return m_successPercent; } }
	public int								MaxSuccessPercent	{ get { return m_maxSuccessPercent;} }
	public int								CriticalSuccessPercent { get { return m_critSuccess; } }
	public int								CriticalFailPercent { get { return m_critFailure; } }
	public float								SuccessYardsMin		{ get { return m_successYardsMin; } }	
	public float								SuccessYardsMax		{ get { return m_successYardsMax; } }
	public float								FailYardsMin		{ get { return m_failYardsMin; } }
	public float								FailYardsMax		{ get { return m_failYardsMax; } }
	public float								CritSuccessYardsMin	{ get { return m_critSuccessYardsMin; } }	
	public float								CritSuccessYardsMax	{ get { return m_critSuccessYardsMax; } }
	public float								CritFailYardsMin	{ get { return m_critFailYardsMin; } }
	public float								CritFailYardsMax	{ get { return m_critFailYardsMax; } }
	public AthletePosition					OffensiveAthlete1	{ get { return m_offAthlete1; } }
	public AthletePosition					OffensiveAthlete2	{ get { return m_offAthlete2; } }
	public AthletePosition					OffensiveAthlete3	{ get { return m_offAthlete3; } }
	public AthletePosition					DefensiveAthlete1	{ get { return m_defAthlete1; } }
	public AthletePosition					DefensiveAthlete2	{ get { return m_defAthlete2; } }
	public AthletePosition					DefensiveAthlete3	{ get { return m_defAthlete3; } }

	/// <summary>
	/// These five getters return null until MapHighlightSequences has run with a non-null database,
	/// and an empty list afterwards for a group with no ids.
	/// </summary>
	public List<HighlightSequenceDefinition>	HighlightSequencesCriticalSuccess	{ get { return m_highlightSequencesCriticalSuccess; } }
	public List<HighlightSequenceDefinition>	HighlightSequencesScore				{ get { return m_highlightSequencesScore; } }
	public List<HighlightSequenceDefinition>	HighlightSequencesCriticalScore		{ get { return m_highlightSequencesCriticalScore; } }
	public List<HighlightSequenceDefinition>	HighlightSequencesCriticalFailure	{ get { return m_highlightSequencesCriticalFailure; } }
	public List<HighlightSequenceDefinition>	HighlightSequencesSack				{ get { return m_highlightSequencesSack; } }

    /// <summary>
    /// Resolves all five id arrays against the given database; it reads the arrays as they stand,
    /// so it must follow DeserialiseFromDictionary or any other load that sets the ids.
    /// </summary>
    public void MapHighlightSequences(HighlightSequenceDatabase highlightSequenceDatabase)
    {
        // A null database leaves every list as it was, which is null before the first successful
        // call.
        if (highlightSequenceDatabase == null)
        {
            return;
        }
        // A fresh list on each call means mapping twice replaces the previous result instead of
        // appending duplicates.
        m_highlightSequencesCriticalSuccess = new List<HighlightSequenceDefinition>();
        MapHighlightSequences(highlightSequenceDatabase, m_highlightSequencesCriticalSuccessIds, ref m_highlightSequencesCriticalSuccess);

        m_highlightSequencesScore = new List<HighlightSequenceDefinition>();
        MapHighlightSequences(highlightSequenceDatabase, m_highlightSequencesScoreIds, ref m_highlightSequencesScore);

        m_highlightSequencesCriticalScore = new List<HighlightSequenceDefinition>();
        MapHighlightSequences(highlightSequenceDatabase, m_highlightSequencesCriticalScoreIds, ref m_highlightSequencesCriticalScore);

        m_highlightSequencesCriticalFailure = new List<HighlightSequenceDefinition>();
        MapHighlightSequences(highlightSequenceDatabase, m_highlightSequencesCriticalFailureIds, ref m_highlightSequencesCriticalFailure);

		m_highlightSequencesSack = new List<HighlightSequenceDefinition>();
        MapHighlightSequences(highlightSequenceDatabase, m_highlightSequencesSackIds, ref m_highlightSequencesSack);
    }

    /// <summary>
    /// Turns a pipe-separated id string into the target array, replacing whatever the array held
    /// before.
    /// </summary>
    private void ParseHighlightSequenceData(string sequenceIdString, ref int[] sequenceDefinitions)
    {
        // Null or empty input sets the array to null, which MapHighlightSequences treats as no
        // ids.
        if (string.IsNullOrEmpty(sequenceIdString))
        {
            sequenceDefinitions = null;
            return;
        }

        // Example: "12|40|7" splits into three parts and yields {12, 40, 7}; a single id with no
        // pipe yields a one-element array.
        string[] sequenceData = sequenceIdString.Split('|');
        sequenceDefinitions = new int[sequenceData.Length];
        for (int i = 0; i < sequenceData.Length; i++)
        {
            // Convert.ToInt32 throws FormatException for a non-numeric piece, including the empty
            // piece produced by "12||7", and OverflowException past int range; the exception
            // propagates out of DeserialiseFromDictionary.
            sequenceDefinitions[i] = Convert.ToInt32(sequenceData[i]);
        }
    }

    /// <summary>
    /// Appends to the supplied list the definition for each id, in the order of the id array; a
    /// null id array leaves the list empty.
    /// </summary>
    private void MapHighlightSequences(HighlightSequenceDatabase highlightSequenceDatabase, int[] sequenceIds, ref List<HighlightSequenceDefinition> sequenceDefinitions)
    {
        if (sequenceIds == null)
        {
            return;
        }

        for (int i = 0; i < sequenceIds.Length; i++)
        {
            HighlightSequenceDefinition sequenceDefinition = highlightSequenceDatabase.GetDefinition(sequenceIds[i]);
            // Ids for which the database returns null are dropped; repeated ids are kept, so one
            // sequence can appear more than once.
            if (sequenceDefinition != null)
            {
                sequenceDefinitions.Add(sequenceDefinition);
            }
        }
    }

	/// <summary>
	/// Fills every field from a dictionary of play data; each numeric read passes a fallback value:
	/// -1 for id, cooldown and expected value, 0 for the stats, and named enum members for
	/// category, rarity, formation and positions.
	/// </summary>
	public override void DeserialiseFromDictionary(IDictionary<string, object> playData)
	{
		// ID
		Helpers.TryGetNumericValue(playData, "id", -1, out m_id);

		// The Play Name
		Helpers.TryGetTypedValue(playData, "name", out m_name);

		// The category
		int category = (int)AthleteStyle.OutsideRun;
		// The local starts as OutsideRun and is passed as its own fallback, so OutsideRun stays
		// when "category" cannot be read.
		Helpers.TryGetNumericValue(playData, "category", category, out category);
		// The int-to-enum cast does not validate, so an out-of-range number becomes an undefined
		// AthleteStyle value rather than an error; the same holds for rarity, formation and the
		// six positions.
		m_category = (AthleteStyle)category;

		// Play rarity
		int rarity = (int) PlayRarity.Ordinary;
		Helpers.TryGetNumericValue(playData, "rarity", rarity, out rarity);
		m_rarity = (PlayRarity) rarity;

		// Play cooldown
		Helpers.TryGetNumericValue(playData, "cooldown", -1, out m_cooldown);

		// The expected value compared to all plays
		Helpers.TryGetNumericValue(playData, "expected_value", -1, out m_expectedValue);


		// The amount of yardage expected from this play
		Helpers.TryGetNumericValue(playData, "success_yardage_per_level", 0.0f, out m_successYardagePerLevel);
		
		// The play formation
		int formation = (int) PlayFormation.Pistol;
		Helpers.TryGetNumericValue(playData, "formation", formation, out formation);
		m_formation = (PlayFormation) formation;

        // Read as a raw string with no fallback argument and no parsing here.
        Helpers.TryGetTypedValue(playData, "formation_design", out m_formationDesign);

		//The Play Base Success stat
		Helpers.TryGetNumericValue(playData, "success_percent", 0, out m_successPercent);

		//The Play Max Success stat
		Helpers.TryGetNumericValue(playData, "max_success_percent", 0, out m_maxSuccessPercent);
		
		//The Crit Success stat
		Helpers.TryGetNumericValue(playData, "crit_success", 0, out m_critSuccess);
		
		//The Crit Failure stat
		Helpers.TryGetNumericValue(playData, "crit_failure", 0, out m_critFailure);
		
		//The Min Success Yards
		Helpers.TryGetNumericValue(playData, "success_yards_min", 0.0f, out m_successYardsMin);
		
		//The Max Success Yards
		Helpers.TryGetNumericValue(playData, "success_yards_max", 0.0f, out m_successYardsMax);

		//The Min Failure Yards
		Helpers.TryGetNumericValue(playData, "fail_yards_min", 0.0f, out m_failYardsMin);
		
		//The Max Failure Yards
		Helpers.TryGetNumericValue(playData, "fail_yards_max", 0.0f, out m_failYardsMax);

		//The Min Crit Success Yards
		Helpers.TryGetNumericValue(playData, "crit_success_yards_min", 0.0f, out m_critSuccessYardsMin);

		//The Max Crit Success Yards
		Helpers.TryGetNumericValue(playData, "crit_success_yards_max", 0.0f, out m_critSuccessYardsMax);
    
		//The Min Crit Failure Yards
		Helpers.TryGetNumericValue(playData, "crit_fail_yards_min", 0.0f, out m_critFailYardsMin);

		//The Max Crit Failure Yards
		Helpers.TryGetNumericValue(playData, "crit_fail_yards_max", 0.0f, out m_critFailYardsMax);

		//The Clash Attacker 1
		int style = (int)AthletePosition.Other;
		// One local, style, is reused for all six positions; each call overwrites it before its
		// own cast, so the reads do not affect each other.
		Helpers.TryGetNumericValue(playData, "off_athlete_1", (int)AthletePosition.Other, out style);
		m_offAthlete1 = (AthletePosition)style;

		//The Clash Attacker 2
		Helpers.TryGetNumericValue(playData, "off_athlete_2", (int)AthletePosition.Other, out style);
		m_offAthlete2 = (AthletePosition)style;

		//The Clash Attacker 3
		Helpers.TryGetNumericValue(playData, "off_athlete_3", (int)AthletePosition.Other, out style);
		m_offAthlete3 = (AthletePosition)style;

		//The Clash Defender 1
		Helpers.TryGetNumericValue(playData, "def_athlete_1", (int)AthletePosition.Other, out style);
		m_defAthlete1 = (AthletePosition)style;

		//The Clash Defender 2
		Helpers.TryGetNumericValue(playData, "def_athlete_2", (int)AthletePosition.Other, out style);
		m_defAthlete2 = (AthletePosition)style;

		//The Clash Defender 3
		Helpers.TryGetNumericValue(playData, "def_athlete_3", (int)AthletePosition.Other, out style);
		m_defAthlete3 = (AthletePosition)style;

        string sequenceIdCriticalSuccess;
        // Each highlight group is parsed only when its key is present; otherwise its id array
        // keeps the value it already had.
        if (Helpers.TryGetTypedValue(playData, "highlight_sequences_critical_success_ids", null, out sequenceIdCriticalSuccess))
        {
            ParseHighlightSequenceData(sequenceIdCriticalSuccess, ref m_highlightSequencesCriticalSuccessIds);
        }
        
        string sequenceIdSccore;
        if (Helpers.TryGetTypedValue(playData, "highlight_sequences_score_ids", null, out sequenceIdSccore))
        {
            ParseHighlightSequenceData(sequenceIdSccore, ref m_highlightSequencesScoreIds);
        }
        
        string sequenceIdCriticalScore;
        if (Helpers.TryGetTypedValue(playData, "highlight_sequences_critical_score_ids", null, out sequenceIdCriticalScore))
        {
            ParseHighlightSequenceData(sequenceIdCriticalScore, ref m_highlightSequencesCriticalScoreIds);
        }

        string sequenceIdCriticalFailure;
        if (Helpers.TryGetTypedValue(playData, "highlight_sequences_critical_failure_ids", null, out sequenceIdCriticalFailure))
        {
            ParseHighlightSequenceData(sequenceIdCriticalFailure, ref m_highlightSequencesCriticalFailureIds);
        }

		 string sequenceIdSack;
        if (Helpers.TryGetTypedValue(playData, "highlight_sequences_sack_ids", null, out sequenceIdSack))
        {
            ParseHighlightSequenceData(sequenceIdSack, ref m_highlightSequencesSackIds);
        }
	}
	
	/// <summary>
	/// Only short and long passes count as passing; every other category returns false.
	/// </summary>
	public bool IsPassingPlay()
	{
		return Category == AthleteStyle.ShortPass || Category == AthleteStyle.LongPass;
	}
	
	public bool IsRunningPlay()
	{
		return Category == AthleteStyle.InsideRun || Category == AthleteStyle.OutsideRun;
	}

	/// <summary>
	/// Punt, field goal and one-point kick are kicking plays; Punt also counts in IsGuaranteedPlay,
	/// so the two checks overlap.
	/// </summary>
	public bool IsKickingPlay()
	{
		return (Category == AthleteStyle.Punt || Category == AthleteStyle.FieldGoal || Category == AthleteStyle.OnePointKick);
	}

	public bool IsGuaranteedPlay()
	{
		return (Category == AthleteStyle.Punt || Category == AthleteStyle.Kneel);
	}

    /// <summary>
    /// Midpoint of the base success range plus (level - 1) steps of YardagePerLevel. Example: min
    /// 2, max 6, per-level 1.5, level 3 gives (2 + 6) * 0.5 + 2 * 1.5 = 7; level 1 gives just the
    /// midpoint 4, and level 0 subtracts one step.
    /// </summary>
    public float GetAverageYardsForLevel(int level)
    {
        return ((SuccessYardsMin + SuccessYardsMax) * 0.5f + (level - 1) * YardagePerLevel);
    }
}
