/*
 * Holds one athlete's match state: four base stats from its AthleteInstance, additive stat
 * modifiers, the clash opponent and result, match skills and dream progress. Initialise must run
 * first, since it builds the skill array most methods loop over and registers each skill with
 * MatchSkillManager. SetToMatchAthleteCard then loads base stats and binds the card the display
 * methods write to, each of which returns early when none is bound. Per play, PlayBegins snapshots
 * clash status and PostPlayUpdate accumulates dream progress and updates skills; PostMatchUpdate
 * adds match-level progress and pushes the total to the AthleteInstance.
 */
using System;
using UnityEngine;
using MelriLor.Core;

public class MatchAthlete
{
    private AthleteInstance m_athlete;
	private int m_teamIndex;
    private MatchAthlete m_clashOpponent;
    /// <summary>
    /// Sign of the last clash result stored by SetClashResultIndicator; above zero counts as a
    /// clash win for dream tracking, and ClearClashes resets it to 0.
    /// </summary>
    private int m_clashWonOrLost;
    /// <summary>
    /// Rounded base plus modifier for the style last shown by UpdateStatValue.
    /// </summary>
    private int m_currentClashValue;
    /// <summary>
    /// Clash status snapshot taken by PlayBegins and handed to every skill in PostPlayUpdate.
    /// </summary>
    private bool m_wasInClashAtStartOfMostRecentPlay;
    public bool SkillsSuppressed;
	
	private MatchAthleteCard m_currentAthleteCardInstance;
    public AthleteInstance MyAthleteInstance { get { return m_athlete; } }
    public int TeamIndex { get { return m_teamIndex; } }
    public bool HasClashOpponent { get { return m_clashOpponent != null; } }
    public int ClashWonOrLost { get { return m_clashWonOrLost; } }
    public int CurrentClashValue { get { return m_currentClashValue; } }
    public MatchAthleteSkill[] AthleteSkills { get { return m_athleteSkills; } }
    public int NumSkills { get { return m_athleteSkills.Length; } }
    public bool DreamComplete { get { return m_dreamComplete; } }
    public float DreamProgressionToPush { get { return m_dreamProgressionToPush; } }

	#region Runtime Effects API
	
	private AthleteDefinition m_athleteDefinition;
    private GameObject m_athleteCardModel;
	/// <summary>
	/// Both arrays hold four slots, one per stat style, read through AthleteStyleToArrayIndex as 0
	/// to 3; modifiers are summed on top of the base values.
	/// </summary>
	private float[] m_baseStats;
	private float[] m_statModifiers;
    /// <summary>
    /// Set to −1 by ClearClashes; the card receives it through SetClashIndex and
    /// PushBasicInfoToCard.
    /// </summary>
    private int m_clashIndex;
    private MatchAthleteSkill[] m_athleteSkills;
    private AthleteDream m_myDream;
    private bool m_dreamComplete;
    /// <summary>
    /// Dream progress gathered during plays and at match end, then handed to the AthleteInstance in
    /// PostMatchUpdate.
    /// </summary>
    private float m_dreamProgressionToPush;

    public MatchAthlete()
	{
		m_baseStats = new float[4];
		m_statModifiers = new float[4];
	}

    /// <summary>
    /// Copies the dream and its completion flag from the instance, then wraps each current skill
    /// and registers it with the MatchSkillManager singleton. Until this runs the skill array is
    /// null, so GetSkill, NumSkills and the skill loops throw.
    /// </summary>
    public void Initialise(AthleteInstance theAthlete, int teamIndex)
	{
		m_athlete = theAthlete;
		m_teamIndex = teamIndex;
		m_athleteDefinition = m_athlete.Definition;
        m_myDream = theAthlete.GetDream();
        m_dreamComplete = theAthlete.IsDreamComplete();

        AthleteSkill[] athleteSkills = theAthlete.GetCurrentSkills();
        m_athleteSkills = new MatchAthleteSkill[athleteSkills.Length];
        for (int skillCounter = 0; skillCounter < athleteSkills.Length; skillCounter++)
        {
            m_athleteSkills[skillCounter] = new MatchAthleteSkill(this, athleteSkills[skillCounter]);
            MatchSkillManager.Instance.AddSkill(m_athleteSkills[skillCounter]);
        }
	}

	/// <summary>
	/// A null card unbinds the display and leaves the base stats as they were, which is zero if
	/// none were ever loaded.
	/// </summary>
	public void SetToMatchAthleteCard(MatchAthleteCard theCard)
	{
        m_currentAthleteCardInstance = theCard;
        if (m_currentAthleteCardInstance == null)
        {
            return;
        }

        GrabStatAuto(AthleteStyle.InsideRun);
        GrabStatAuto(AthleteStyle.OutsideRun);
        GrabStatAuto(AthleteStyle.ShortPass);
        GrabStatAuto(AthleteStyle.LongPass);
	}

    public MatchAthleteCard GetCurrentAthleteCard()
    {
        return m_currentAthleteCardInstance;
    }

    public MatchAthleteSkill GetSkill(int skillIndex)
    {
        if (skillIndex < m_athleteSkills.Length)
        {
            return m_athleteSkills[skillIndex];
        }
        return null;
    }

	private void GrabStatAuto(AthleteStyle whichStyle)
	{	
		// Indexes by the style's int value, so these four styles are expected to be 0 to 3, the
		// same slots AthleteStyleToArrayIndex returns.
		m_baseStats[(int)whichStyle] = GetNonZeroStatProportion(whichStyle);
	}

	/// <summary>
	/// A stat of zero or less makes the shared definition reroll its stats; the stat is then read
	/// once more and returned whatever its value.
	/// </summary>
	private float GetNonZeroStatProportion(AthleteStyle whichStyle)
	{
		float statValue = m_athlete.GetStat(whichStyle);
		
		if(statValue <= 0)
		{
			m_athleteDefinition.RandomiseStats();
			statValue = m_athlete.GetStat(whichStyle);
		}
		
		return statValue;
	}

    public void PushBasicInfoToCard()
    {
        if (m_currentAthleteCardInstance == null)
        {
            return;
        }
        
        m_currentAthleteCardInstance.SetClashIndex(m_clashIndex);
        m_currentAthleteCardInstance.NameText.text = m_athleteDefinition.Name.LastName.ToUpper();
        m_currentAthleteCardInstance.PositionText.text = m_athleteDefinition.Position.ToString();
        // Only the background whose index equals the rarity's int value is shown; null entries are
        // skipped.
        for (int counter = 0; counter < m_currentAthleteCardInstance.Backgrounds.Length; counter++)
        {
            if (m_currentAthleteCardInstance.Backgrounds[counter] != null)
            {
                m_currentAthleteCardInstance.Backgrounds[counter].SetActive(counter == (int)m_athleteDefinition.Rarity);
            }
        }
    }
	
	/// <summary>
	/// With no clash opponent, the card shows the athlete as uninvolved and the stored clash value
	/// is left unchanged. Otherwise the card gets the clash stat and its difference from base: base
	/// 42.4 with modifier +5.3 shows 48 and +6.
	/// </summary>
	public void UpdateStatValue(AthleteStyle forStyle)
	{
        if (m_currentAthleteCardInstance == null)
        {
            return;
        }
        
		if(m_clashOpponent == null)
        {
            m_currentAthleteCardInstance.SetNotInvolvedInClash();
			return;
		}

        m_currentClashValue = GetClashStat(forStyle);
        m_currentAthleteCardInstance.SetStatText(forStyle, m_currentClashValue, m_currentClashValue - GetBaseStat(forStyle));
	}

    public void SetClashIndex(int clashIndex)
    {
        m_clashIndex = clashIndex;
        if (m_currentAthleteCardInstance != null)
        {
            m_currentAthleteCardInstance.SetClashIndex(clashIndex);
        }
    }

    /// <summary>
    /// With no bound card the result isn't recorded either, so ClashWonOrLost keeps its previous
    /// value.
    /// </summary>
    public void SetClashResultIndicator(int positiveOrNegativeOrZero, float indentDelay)
    {
        if (m_currentAthleteCardInstance == null)
        {
            return;
        }

        m_clashWonOrLost = positiveOrNegativeOrZero;
        m_currentAthleteCardInstance.SetPendingClashResult(positiveOrNegativeOrZero, indentDelay);
    }

    /// <summary>
    /// Stat modifiers survive this call; ClearModifiers resets those separately.
    /// </summary>
    public void ClearClashes()
    {
        m_clashOpponent = null;
        m_clashWonOrLost = 0;
        m_clashIndex = -1;
        SkillsSuppressed = false;
    }

    public void ClearModifiers()
    {
        for (int counter = (int)AthleteStyle.InsideRun; counter <= (int)AthleteStyle.LongPass; counter++)
        {
            m_statModifiers[counter] = 0.0f;
        }
    }

    /// <summary>
    /// Styles outside the four stats, such as AllStyles, map to −1 and report 0; stored values are
    /// rounded to the nearest int.
    /// </summary>
    public int GetBaseStat(AthleteStyle theStyle)
    {
        int styleIndex = AthleteStyleToArrayIndex(theStyle);
        if(styleIndex < 0)
        {
            return 0;
        }
        return Mathf.RoundToInt(m_baseStats[styleIndex]);
    }

    public int GetClashStat(AthleteStyle theStyle)
    {
        int styleIndex = AthleteStyleToArrayIndex(theStyle);
        if (styleIndex < 0)
        {
            return 0;
        }
        return Mathf.RoundToInt(m_baseStats[styleIndex] + m_statModifiers[styleIndex]);
    }

    public void PushClashOpponent(MatchAthlete theOpponent)
    {
        m_clashOpponent = theOpponent;
    }

	public MatchAthlete GetClashOpponent()
	{
		return m_clashOpponent;
	}

    public void PushStyleModifier(AthleteStyle theStyle, float modifierValue, bool isMultiplier)
    {
        PushModifier(m_statModifiers, theStyle, modifierValue, isMultiplier);
    }

    /// <summary>
    /// Needs to run at the start of a play so PostPlayUpdate can tell whether the athlete began
    /// that play in a clash.
    /// </summary>
    public void PlayBegins()
    {
        m_wasInClashAtStartOfMostRecentPlay = HasClashOpponent;
    }

    public void PostPlayUpdate()
    {
        //team 0 is the user team always, so use that for dream tracking and leaderboard rankings
        if(AppManager.CurrentMatchMeta.IsFriendlyOpponent == false && m_teamIndex == 0)
        {
            //if we're tracking dream progression, and this athlete's dream can progress
            if(m_dreamComplete == false)
            {
                // Progress only counts when it is positive and the dream's condition holds, and it
                // stays pending until PostMatchUpdate.
                float dreamProgress = GetPlayEventAmount(m_myDream.EventToTest);
                if (dreamProgress > 0 && IsDreamConditionMet())
                {
                    m_dreamProgressionToPush += dreamProgress;
                }
            }
        }

        // Skills are updated for every athlete, whatever the team or match type.
        for (int skillCounter = 0; skillCounter < m_athleteSkills.Length; skillCounter++)
        {
            m_athleteSkills[skillCounter].PostPlayUpdateSkill(m_wasInClashAtStartOfMostRecentPlay);
        }
    }

    /// <summary>
    /// Conditions not handled below return true. So does a CurrentPlayStyle check for a style value
    /// missing from the inner switch, since its break drops to the final return.
    /// </summary>
    private bool IsDreamConditionMet()
    {
        switch(m_myDream.Condition)
        {
        case AthleteDreamCondition.CurrentPlayStyle:
        {
            AthleteStyle theStyle = PlaySelectionSubManager.Instance.MostRecentPlayResolution.PlayStyle;
            AthleteStyle styleToCheckFor = (AthleteStyle)m_myDream.ConditionValue;
            switch(styleToCheckFor)
            {
            case AthleteStyle.InsideRun:
            case AthleteStyle.OutsideRun:
            case AthleteStyle.ShortPass:
            case AthleteStyle.LongPass:
            case AthleteStyle.Kneel:
            {
                //basic style types just need to be checked against the play style
                return (theStyle == styleToCheckFor);
            }

            case AthleteStyle.AnyRun:
            {
                return (theStyle == AthleteStyle.InsideRun || theStyle == AthleteStyle.OutsideRun);
            }

            case AthleteStyle.AnyPass:
            {
                return (theStyle == AthleteStyle.ShortPass || theStyle == AthleteStyle.LongPass);
            }

            // Punt and field goal styles log a warning and never satisfy the condition.
            case AthleteStyle.Punt:
            case AthleteStyle.FieldGoal:
            {
                Log.Warning("IsDreamConditionMet called for skill [" + m_myDream.QuoteStringKey + "] on " + PlaySelectionSubManager.Instance.GetCurrentMatchPlayInstance().MyPlayInstance.Definition.Name + " with AthleteDreamCondition.CurrentPlayStyle of " + theStyle);
                return false;
            }

            case AthleteStyle.AllStyles:
            {
                return true;
            }
            }
            break;
        }

        case AthleteDreamCondition.DuringQuarter:
        {
            int currentQuarter = MatchFlowManager.Instance.QuarterIndex + 1; //+1 because the quarter index is 0-based
            return (currentQuarter == m_myDream.ConditionValue);
        }

        case AthleteDreamCondition.DuringDown:
        {
            int currentDown = MatchFlowManager.Instance.DownsCount;
            return (currentDown == m_myDream.ConditionValue);
        }

        // Passes only against a tournament opponent; with ConditionValue 3, tiers 1 to 3 pass and
        // tier 4 fails.
        case AthleteDreamCondition.LeaderboardTier:
        {
            //must be a ranked online match and the current tier index must be at least as good as the required level
            if(AppManager.CurrentMatchMeta.IsTournamentOpponent == true && (AppManager.MultiplayerManager.CurrentTier <= m_myDream.ConditionValue))
            {
                return true;
            }
            return false;
        }

        case AthleteDreamCondition.AgainstBetterOpponent:
        {
            if(AppManager.CurrentMatchMeta.Opponent.TeamRating > AppManager.User.TeamRating)
            {
                return true;
            }
            return false;
        }

        // Team index 1 is read as the opponent, so this holds when that team has scored nothing.
        case AthleteDreamCondition.MatchWasShutout:
        {
            if(MatchFlowManager.Instance.TeamScores[1] == 0)
            {
                return true;
            }
            return false;
        }

        case AthleteDreamCondition.MatchWasComeBack:
        {
            return MatchFlowManager.Instance.UserEverLosing;
        }

        case AthleteDreamCondition.NoCondition:
        {
            return true;
        }

        }
        return true;
    }

    /// <summary>
    /// Without a clash opponent only SkillUsed can count. Match-level events give 0 here and are
    /// counted by GetMatchEventAmount instead.
    /// </summary>
    private float GetPlayEventAmount(AthleteDreamEvent theEvent)
    {
        if(HasClashOpponent == false && theEvent != AthleteDreamEvent.SkillUsed)
        {
            return 0;
        }

        switch(theEvent)
        {
            case AthleteDreamEvent.MatchWins:
            case AthleteDreamEvent.MatchesPlayed:
            case AthleteDreamEvent.BracketWins:
            {
                return 0;
            }
            case AthleteDreamEvent.PointsScored:
            {
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.NumPointsScored;
            }
            case AthleteDreamEvent.YardsMade:
            {
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.Yardage;
            }
            case AthleteDreamEvent.YardsLost:
            {
                // Negated so a loss counts positively: yardage −7 gives 7, while a gain gives a
                // negative amount that the caller discards.
                return -PlaySelectionSubManager.Instance.MostRecentPlayResolution.Yardage;
            }
            case AthleteDreamEvent.PlaySuccesses:
            {
                return PlaySelectionSubManager.Instance.WasMostRecentResolutionAnyKindOfSuccess() ? 1.0f : 0.0f;
            }
            case AthleteDreamEvent.PlayFailures:
            {
                return PlaySelectionSubManager.Instance.WasMostRecentResolutionAnyKindOfSuccess() == false ? 1.0f : 0.0f;
            }
            case AthleteDreamEvent.PlayCriticalFailures:
            {
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.TheResult == PlayResult.CriticalFailure ? 1.0f : 0.0f;
            }
            case AthleteDreamEvent.SkillUsed:
            {
                return NumCurrentlyActiveSkills() > 0 ? 1.0f : 0.0f;
            }
            case AthleteDreamEvent.ClashWins:
            {
                return (ClashWonOrLost > 0) ? 1.0f : 0.0f;
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Adds the match-level amount under the same condition rules, then pushes the whole
    /// accumulated total, per-play progress included, to the AthleteInstance. Returns true only
    /// when the instance reports its dream complete after that push. Non-user athletes and already
    /// completed dreams return false without pushing.
    /// </summary>
    public bool PostMatchUpdate(int scoreDiff, bool isUser)
    {
        //currently only tracking for the user...
        if(isUser == true && m_dreamComplete == false)
        {
            float dreamProgress = GetMatchEventAmount(m_myDream.EventToTest, scoreDiff);
            if (dreamProgress > 0 && IsDreamConditionMet())
            {
                m_dreamProgressionToPush += dreamProgress;
            }

            MyAthleteInstance.IncrementDreamProgress(m_dreamProgressionToPush);
            if (this.MyAthleteInstance.IsDreamComplete())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A positive score difference counts as a win; BracketWins also needs a daily bracket opponent
    /// and a current bracket round of 3 or more.
    /// </summary>
    private float GetMatchEventAmount(AthleteDreamEvent theEvent, int scoreDiff)
    {
        switch (theEvent)
        {
            case AthleteDreamEvent.MatchWins:
            {
                return (scoreDiff > 0) ? 1.0f : 0.0f;
            }
            case AthleteDreamEvent.MatchesPlayed:
            {
                return 1.0f;
            }
            case AthleteDreamEvent.BracketWins:
            {
                return (scoreDiff > 0 && AppManager.CurrentMatchMeta.IsDailyBracketOpponent && AppManager.DailyBracketManager.CurrentRound >= 3) ? 1.0f : 0.0f;
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Adds the same charge to each of this athlete's skills.
    /// </summary>
    public void PushSkillCharge(int chargeAmount)
    {
        for(int skillCounter = 0; skillCounter < m_athleteSkills.Length; skillCounter++)
        {
            m_athleteSkills[skillCounter].AddCharge(chargeAmount);
        }
    }

    /// <summary>
    /// Accumulates rather than replaces. A plain value of 3 adds 3, while a multiplier of 0.1 adds
    /// a tenth of the base, so 5 for a base of 50. AllStyles applies to all four stats, and any
    /// other style outside the four changes nothing.
    /// </summary>
    private void PushModifier(float[] toArray, AthleteStyle theStyle, float modifierValue, bool isMultiplier)
    {
        int styleIndex = AthleteStyleToArrayIndex(theStyle);
        for (int counter = (int)AthleteStyle.InsideRun; counter <= (int)AthleteStyle.LongPass; counter++)
        {
            if(theStyle == AthleteStyle.AllStyles || counter == styleIndex)
            {
                float valueToModify = isMultiplier ? (m_baseStats[counter] * modifierValue) : modifierValue;
                toArray[counter] += valueToModify;
            }
        }
    }

    private int AthleteStyleToArrayIndex(AthleteStyle the_style)
    {
        switch (the_style)
        {
            case AthleteStyle.InsideRun: { return 0; }
            case AthleteStyle.OutsideRun: { return 1; }
            case AthleteStyle.ShortPass: { return 2; }
            case AthleteStyle.LongPass: { return 3; }
        }

        return -1;
    }

    private bool CanUseSkill(int skill)
    {
        if (SkillsSuppressed)
        {
            return false;
        }

        bool canUseSkill = false;

        return canUseSkill;
    }

    /// <summary>
    /// Counts skills whose IsCurrentlyActive is true; a count above zero makes SkillUsed dream
    /// progress worth 1.
    /// </summary>
    public int NumCurrentlyActiveSkills()
    {
        int numActiveSkills = 0;
        for (int skillCounter = 0; skillCounter < m_athleteSkills.Length; skillCounter++)
        {
            if(m_athleteSkills[skillCounter].IsCurrentlyActive)
            {
                numActiveSkills++;
            }
        }
        return numActiveSkills;
    }
	#endregion
}
