using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Used internally during a match, instantiated at the start of the match.
/// Most athletes will be suiting up with non-active skills, but for those
/// athletes with skills, they will have MatchAthleteSkills.
/// 
/// We ask each MatchAthleate in play for its current MatchAthleteSkills ( skills that are not expired yet)
/// and then as things progress, they may get get activated if their condition checks pass.
/// When not active, they provide modifier boosts to dice rolls.
/// </summary>
public class MatchAthleteSkill : System.IComparable<MatchAthleteSkill>
{
    public enum SkillOwnerType
    {
        Athlete,
        AllianceBoost,
        MAX
    }
    
    // Parent
    private MatchAthlete m_matchAthlete;
    private AthleteSkill m_athleteSkill;

    // Decides in which order skills are activated
    public int PriorityValue;

    // Skill charger levels if any
    private int            m_skillChargeLevel;
    private int            m_skillChargeThreshold;

    // Are conditions currently met?
    public bool ShouldBeActive;

    // Has this skill been applied? 
    public bool IsCurrentlyActive;

    // Specific pleased state
    private AthleteSkillDuration UserActivatedSkillDurationType;
    private int UserActivatedSkillDurationValue;

    // The original value of the athlete skill usually comes from itself.
    // If it is a user activated skill it always conditions on a play
    // If it is a passive skill it conditions on at least one player on team/opponent
    // or if no conditions are given, it is the typical case of using this skill every play.
    private AthleteSkillConditionCheck m_conditionCheckAdjusted; 

    // Keep track of how many times a passive skill's effect was applied.
    private int m_numTimesActivated;

    // Can turn off for wasted skills
    public bool IsSuppressed;

    private SkillOwnerType m_skillType;
    private int m_whichTeam;

    public MatchAthleteSkill(MatchAthlete matchAthlete, AthleteSkill theSkill)
    {
        m_skillType = SkillOwnerType.Athlete;
        
        m_matchAthlete = matchAthlete;
        m_athleteSkill = theSkill;

        PriorityValue = theSkill.Priority;

        m_skillChargeLevel = 0;
        m_skillChargeThreshold = theSkill.GetTriggerConditionValue(AthleteSkillTriggerCondition.Skill_ChargesAboveThreshold, 0);

        if (matchAthlete == null) {
            m_skillChargeLevel = 0;
            m_skillChargeThreshold = 0;
        }

        // For passive skills, we may adjust the condition check due
        // to the targets of the skill (which opposes the logic for user activated skills).
        m_conditionCheckAdjusted = theSkill.ConditionCheck;
        UserActivatedSkillDurationType = theSkill.DurationType;

        if (m_conditionCheckAdjusted == AthleteSkillConditionCheck.Passive )
        {
            // If this class of passive skill targets a play then it triggers on a Play.
            // e.g. will get things like defense +5 when playing passrun, but not when attacking

            // Otherwise, trigger this skill once at the start of the match
            m_conditionCheckAdjusted = DoesTargetPlays() ?
                  AthleteSkillConditionCheck.AfterPlay       // planning_results against athletes in play
                : AthleteSkillConditionCheck.MatchStart;
        }
        else if( (int)m_conditionCheckAdjusted >= (int)AthleteSkillConditionCheck.MAX )
        {
            Log.Debug("Skill : " + theSkill.Name + " condition check changed from " + m_conditionCheckAdjusted + " to PlaySelection");
            m_conditionCheckAdjusted = AthleteSkillConditionCheck.ClashesAssigned;
        }
    }

    public MatchAthlete MyMatchAthlete
    {
        get { return m_matchAthlete; }
    }

    public AthleteSkill MyAthleteSkill
    {
        get { return m_athleteSkill; }
    }

    public int SkillChargeLevel
    {
        get { return m_skillChargeLevel; }
    }

    public int SkillChargeThreshold
    {
        get { return m_skillChargeThreshold; }
    }

    public bool UserActivatedSkill
    {
        get { return m_skillChargeThreshold > 0; }
    }

    public AthleteSkillConditionCheck ConditionCheckAdjusted
    {
        get { return m_conditionCheckAdjusted; }
    }

    public SkillOwnerType SkillType
    {
        get { return m_skillType; }
    }

	// Did we create an alliance boost skill (not a match athlete skill)
    public void SetAllianceBoostSkill(int teamIndex)
    {
        m_skillType = SkillOwnerType.AllianceBoost;
        m_whichTeam = teamIndex;
    }

    // does this play revolve around a clashToBePlayed
    private bool DoesTargetPlays()
    {
        switch (MyAthleteSkill.TargetType)
        {
            case AthleteSkillTarget.AllFriendlyPlays:
            case AthleteSkillTarget.AllOpponentPlays:
            case AthleteSkillTarget.Play:
                return true;
        }
        return false;
    }

    public int CompareTo(MatchAthleteSkill compareSkill)
    {
        // A null value means that this object is greater.
        if (compareSkill == null)
        {
            return 1;
        }

        return PriorityValue.CompareTo(compareSkill.PriorityValue);
    }

    public bool IsMatchAthleteCurrentlyInPlay()
    {
        // Null matchathlete implies we're creating an artificial MatchAthleteSkill that covers general situations like boosting the
        // pass rush ( when defensive star is included, we create a general one to enhance the pass rush).

        if (MyMatchAthlete == null)
        {
            return true;
        }

        return null != MyMatchAthlete.GetCurrentAthleteCard();
    }

    // For alliance boosts, need to check team and neutral position are compatible
    public bool IsAllianceBoostActivateable()
    {
        if (TeamIndex() == MatchFlowManager.Instance.GetPossessionTeamIndex() == (m_athleteSkill.Category == AthleteSkillCategory.CoachOffense))
        {
            return true;
        }
        return false;
    }

    public void FullyChargeSkill()
    {
        if (MyAthleteSkill.IsPassive) {
            return;
        }
        m_skillChargeLevel = m_skillChargeThreshold;
    }

    public void AddCharge(int chargeAmount)
    {
        // Charges stop accumulating once the skill is in effect, once it is fully expended,
        // the user can charge it up again.
        if (UserActivatedSkillDurationValue > 0) {
            return;
        }

        if (m_skillChargeLevel >= m_skillChargeThreshold) {
            return;
        }

        m_skillChargeLevel = Mathf.Clamp(m_skillChargeLevel + chargeAmount, 0, m_skillChargeThreshold);

        // Automatic play if a skill is available
        if (this.MyMatchAthlete.TeamIndex == 0 &&
            m_skillChargeLevel >= m_skillChargeThreshold &&
            AppManager.User.MyAiControlValues.DisableAutoplayOnSkillAvailable &&
            PlaySelectionSubManager.Instance.MostRecentPlayResolution.TheResult != PlayResult.CriticalFailure) {
            SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
        }
        UpdateCardIfAny(); //Display a change on the charge level
    }

    public void PostPlayUpdateSkill(bool athleteWasInClash)
    {
        NotifySkillDurationIncrement(AthleteSkillDuration.Plays);

        if (UserActivatedSkillDurationValue > 0)
        {
            return;   // user activated skills don't get charged if they are currently in effect
        }

        // Charge this skill as long as it's not active and was used this play
        if (m_skillChargeLevel < m_skillChargeThreshold && athleteWasInClash)
        {
            
            AddCharge(1);
        }
    }

    public void NotifySkillDurationIncrement(AthleteSkillDuration durationType)
    {
        // Passive skills are immune to this duration system
        if (MyAthleteSkill.IsPassive) {
			return;
        }

        // User activated skills
        if (UserActivatedSkillDurationValue > 0 && durationType == UserActivatedSkillDurationType)
        {
            // Decrement timer and check for expiry
            UserActivatedSkillDurationValue--;
            if (UserActivatedSkillDurationValue == 0)
            {
                Log.Debug("Skill deactivated - " + MyAthleteSkill.Name);
                ShouldBeActive = false;
                IsCurrentlyActive = false;
            }
        }   
    }

    public bool CheckShouldBeActive()
    {
        // Trim these if they are no longer in play ( e.g. because of fail-risky-play penalty )
        if (SkillType == SkillOwnerType.Athlete && !IsMatchAthleteCurrentlyInPlay())  // if it was in play but isn't anymore, reset the skill
        {
            return false;
        }

        // ALWAYS 'ASK' IF THE ALLIANCE BOOST APPLIES
        {
            // If skill is an alliance boost, only activate on the right end of the interface
            if (SkillType == SkillOwnerType.AllianceBoost && !IsAllianceBoostActivateable())
            {
                return false;
            }
        }

        // These are activated by the user during the planning phase
        if (m_skillChargeThreshold > 0)
        {
            if (UserActivatedSkillDurationValue > 0) {
				return true;
            }
            return false;
        }

        if (AreAllConditionsMet()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Once we know all the skill conditions are met, this is the code that applies its effects and turns itself on.
    /// </summary>
    public void CheckActivate()
    {
        if (IsSuppressed) {
            return;
        }

        // Once the skill is active, it stays that way,
        // so once the conditions are met, activate it.
        if (ShouldBeActive && !IsCurrentlyActive)
        {
            IsCurrentlyActive = true;

            // Nonactivateable skill
            ApplySkillEffects(OneTimeEffect: false);
        }
    }

    // What team does this skill belong to.
    // Note that we are creating a sentinel MatchAthleteSkill inside the team that does
    // not have a particular team.
    public int TeamIndex()
    {
        if (MyMatchAthlete == null) {
            return m_whichTeam;
        }
        return MyMatchAthlete.TeamIndex;
    }

    public MatchAthlete GetClashOpponent()
    {
        if (MyMatchAthlete == null) {
            return null;
        }
        return MyMatchAthlete.GetClashOpponent();
    }

    public void ApplySkillEffects(bool OneTimeEffect)
    {
        List<MatchAthlete>     athleteTargets = new List<MatchAthlete>();
        List<MatchPlayInstance> playTargets = new List<MatchPlayInstance>();
        MatchTeam              teamTargets = null;

        // for offensive/defensive modifiers. Since the offensiveness of the play doesn't tell us
        // which is on offense or defense, we need to calculate that separately.
        bool myTeamIsOnOffense = true;

        // This is for SuccessRateModifiers which are special, like "boost successRate for risky plays".
        switch (MyAthleteSkill.TargetType)
        {
            // Cases where this MatchAthlete/team is NOT on offense.
            case AthleteSkillTarget.ClashOpponent:
            case AthleteSkillTarget.OpponentPosition:
            case AthleteSkillTarget.OpposingTeam:
            case AthleteSkillTarget.AllOpponentPlays:
                myTeamIsOnOffense = false;
                break;

            // Cases where this MatchAthlete/team IS on offense. could be explicit (AllOffense, AllFriendlyPlays) or could have an override to pass it all the way down (Play, Team)
            case AthleteSkillTarget.AllOffense:
            case AthleteSkillTarget.Play:
                myTeamIsOnOffense = (MatchFlowManager.Instance.GetPossessionTeamIndex() == TeamIndex());
                break;

            // Cases where this MatchAthlete/team IS NOT on offense.
            case AthleteSkillTarget.AllDefence:
                myTeamIsOnOffense = !(MatchFlowManager.Instance.GetPossessionTeamIndex() == TeamIndex());
                break;

            // If we're boosting the whole team or "everything", need to break it down and it's the boost's responsibility
            // to iterate over things differently.
            default:
                break;
        }

        // Step 1: determine targets
        switch (MyAthleteSkill.TargetType)
        {
            case AthleteSkillTarget.Self:
                athleteTargets.Add(MyMatchAthlete);
                break;

            case AthleteSkillTarget.ClashOpponent:
                var opponent = GetClashOpponent();
                if (opponent != null) {
                    athleteTargets.Add(opponent);
                }
                break;

            case AthleteSkillTarget.Position:
            case AthleteSkillTarget.OpponentPosition:
                var foundPossiblePosition = MatchFlowManager.Instance.GetActiveMatchAthleteByPosition((AthletePosition)MyAthleteSkill.TargetSelector);
                if (foundPossiblePosition != null) {
                    athleteTargets.Add(foundPossiblePosition);
                }
                break;

            case AthleteSkillTarget.Team:
            case AthleteSkillTarget.OpposingTeam:
            {
                    teamTargets = MatchFlowManager.Instance.TheTeams[TeamIndex()];

                if (MyAthleteSkill.TargetType == AthleteSkillTarget.OpposingTeam) {
                    teamTargets = MatchFlowManager.Instance.TheTeams[1 - TeamIndex()];
                }
            }
            break;

            case AthleteSkillTarget.AllOffense:
                MatchFlowManager.Instance.TheTeams[MatchFlowManager.Instance.GetPossessionTeamIndex()].AddAllActiveMatchAthletesToList(athleteTargets);
                break;

            case AthleteSkillTarget.AllDefence:
                MatchFlowManager.Instance.TheTeams[(1 - MatchFlowManager.Instance.GetPossessionTeamIndex())].AddAllActiveMatchAthletesToList(athleteTargets);
                break;

            case AthleteSkillTarget.AllFriendlyPlays:
                MatchFlowManager.Instance.TheTeams[TeamIndex()].AddAllPlaysToList(playTargets);
                break;

            case AthleteSkillTarget.AllOpponentPlays:
                MatchFlowManager.Instance.TheTeams[1 - TeamIndex()].AddAllPlaysToList(playTargets);
                break;

            case AthleteSkillTarget.Play:
                if (PlaySelectionSubManager.Instance.CurrentMatchPlayInstance != null) {
                    playTargets.Add(PlaySelectionSubManager.Instance.CurrentMatchPlayInstance);
                }
                break;
            default:
                break;
        }

        // if we're targeting a team, need to add all athletes from that team. We can easily handle it here without having a separate
        // condition for this.
        if (teamTargets != null) {
            teamTargets.AddAllActiveMatchAthletesToList(athleteTargets);
        }

        // --- EFFECTS ---
        var modifierValue = MyAthleteSkill.EffectAmount;
        var isMultiplier = MyAthleteSkill.EffectApplication == AthleteSkillEffectApplication.AddMultiplierOfTargetStat;

        // - Step 1: Do each effect -
        // - Persistent effects -
        if (!OneTimeEffect)
        {
            // --- Athlete stat modifications ---
            bool didStatChange = false;

            if (MyAthleteSkill.Effect == AthleteSkillEffect.AllStats ||
                MyAthleteSkill.Effect == AthleteSkillEffect.ShortPass) {
                PushStyleModifierToTargets(AthleteStyle.ShortPass, modifierValue, isMultiplier, athleteTargets); didStatChange = true;
            }

            if ( MyAthleteSkill.Effect == AthleteSkillEffect.AllStats ||
                 MyAthleteSkill.Effect == AthleteSkillEffect.LongPass) {
                PushStyleModifierToTargets (AthleteStyle.LongPass,  modifierValue, isMultiplier, athleteTargets);
                didStatChange = true;
            }

            if (MyAthleteSkill.Effect == AthleteSkillEffect.AllStats ||
                MyAthleteSkill.Effect == AthleteSkillEffect.InsideRun) {
                PushStyleModifierToTargets(AthleteStyle.InsideRun, modifierValue, isMultiplier, athleteTargets);
                didStatChange = true;
            }

            if (MyAthleteSkill.Effect == AthleteSkillEffect.AllStats ||
                MyAthleteSkill.Effect == AthleteSkillEffect.OutsideRun) {
                PushStyleModifierToTargets(AthleteStyle.OutsideRun, modifierValue, isMultiplier, athleteTargets);
                didStatChange = true;
            }

            if (didStatChange) {
                return;
            }

            // ---- Persistent MatchPlayInstance modifications ----
            if (MyAthleteSkill.Effect == AthleteSkillEffect.SuccessRate) {
                foreach (var play in playTargets) {
                    play.AddPercentageModifier(myTeamIsOnOffense ? MatchPlayInstance.ProbModifierEnum.Base_FriendlySkills : MatchPlayInstance.ProbModifierEnum.Base_EnemySkills, modifierValue, this);    
                }

                return;
            }

            if (MyAthleteSkill.Effect == AthleteSkillEffect.CriticalSuccessRate ||
                MyAthleteSkill.Effect == AthleteSkillEffect.BothCriticalRates) {
                foreach (var play in playTargets) {
                    if (play == null) {
                        MatchDebugMenu.PushDebug("!!! NULL PLAY IN PLAYTARGETS");
                    }

                    play.AddPercentageModifier(myTeamIsOnOffense ? MatchPlayInstance.ProbModifierEnum.CritSuccess_FriendlySkills : MatchPlayInstance.ProbModifierEnum.CritSuccess_EnemySkills, modifierValue, this);
                }
                didStatChange = false;
            }

            if (MyAthleteSkill.Effect == AthleteSkillEffect.CriticalFailureRate ||
                MyAthleteSkill.Effect == AthleteSkillEffect.BothCriticalRates) {
                foreach (var play in playTargets) {
                    play.AddPercentageModifier(myTeamIsOnOffense ? MatchPlayInstance.ProbModifierEnum.CritFail_FriendlySkills : MatchPlayInstance.ProbModifierEnum.CritFail_EnemySkills, modifierValue, this);
                }
                didStatChange = false;
            }

            if (didStatChange) {
                return;
            }

            if (MyAthleteSkill.Effect == AthleteSkillEffect.PlayYards) {
                foreach (var play in playTargets) {
                    play.AddYardageModifier(myTeamIsOnOffense ? MatchPlayInstance.ProbModifierEnum.Yardage_FriendlySkills : MatchPlayInstance.ProbModifierEnum.Yardage_EnemySkills, modifierValue, this);
                }

                return;
            }
        }

        // - One time effects
        if (OneTimeEffect)
        {
            // --- Special account-level effects ---
            if (MyAthleteSkill.Effect == AthleteSkillEffect.Morale) {
                Log.Debug("AddMorale " + modifierValue);
                teamTargets.AddMoraleLevel(modifierValue);
                return;
            }

            // --- Skill charge ---
            if (MyAthleteSkill.Effect == AthleteSkillEffect.PlayCooldown) {
                foreach (var play in playTargets) {
                    play.AddCooldown((int)modifierValue);
                }
            }

            if (MyAthleteSkill.Effect == AthleteSkillEffect.ChargeSkill) {
                foreach (var athlete in athleteTargets) {
                    athlete.PushSkillCharge((int)modifierValue);
                }
            }
        }
    }

    public void UpdateCardIfAny()
    {
        var athleteCard = MyMatchAthlete.GetCurrentAthleteCard();
        if (athleteCard != null) {
            athleteCard.UpdateSkillIndicators();
        }
    }

    private void PushStyleModifierToTargets(AthleteStyle theStyle, float modifierValue, bool isMultiplier, List<MatchAthlete> athleteTargets)
    {
        float finalValue = modifierValue;

        if (MyAthleteSkill.EffectApplication == AthleteSkillEffectApplication.AddMultiplierOfMyStat) {
            finalValue *= MyMatchAthlete.GetBaseStat(theStyle);
        }

        for (int i = 0; i < athleteTargets.Count; ++i) {
            athleteTargets[i].PushStyleModifier(theStyle, finalValue, isMultiplier);
        }
    }

    public void ConfirmPassiveSkillUsedInPlay()
    {
        ++m_numTimesActivated;
    }
             
    /// <summary>
    ///  Primarily used when buying a skill.
    /// </summary>
    /// <returns>Status: did it activate</returns>
    public bool ActivateUserSkill()
    {
        ShouldBeActive  = true;
        IsCurrentlyActive = true;
        ++m_numTimesActivated;

        // Empty the skill charge, hacky for now
        m_skillChargeLevel = 0;

        // How long the skill stays in effect
        UserActivatedSkillDurationValue = MyAthleteSkill.DurationLength;

        Log.Debug("ActivateUserSkill " + MyAthleteSkill.Name + " : apply any one-off effects " + UserActivatedSkillDurationValue);
        ApplySkillEffects(OneTimeEffect: true);

        // Need to update interface if this skill changes
        if (MyMatchAthlete != null && IsMatchAthleteCurrentlyInPlay())
        {
            MyMatchAthlete.GetCurrentAthleteCard().UpdateSkillIndicators();
        }

        return IsCurrentlyActive;
    }

    /// <summary>
    /// For one-off activations, mainly used on sentinel passive MatchAthleteSkills that affect the whole game like crowd noise bonus
    /// </summary>
    public bool ActivateOneOffPassiveSkill()
    {
        if (IsCurrentlyActive) {
            return false;
        }

        ShouldBeActive = true;
        IsCurrentlyActive = true;
        ++m_numTimesActivated;

        Log.Debug("ActivateOneOffPassiveSkill " + this.MyAthleteSkill.Name + " : apply any one-off effects " + UserActivatedSkillDurationValue);
        ApplySkillEffects(true);

        // Need to update interface if this skill changes
        if (MyMatchAthlete != null && IsMatchAthleteCurrentlyInPlay()) {
            MyMatchAthlete.GetCurrentAthleteCard().UpdateSkillIndicators();
        }

        return IsCurrentlyActive;
    }

    public bool AreAllConditionsMet()
    {
        var conditions = MyAthleteSkill.TriggerConditions;
        for (int i = 0; i < conditions.Length; ++i)
        {
            if (!IsConditionMet(conditions[i])) {
                return false;
            }
        }

        return true;
    }

    public int GetConditionValue(AthleteSkillTriggerCondition whichCondition)
    {
        var conditions = MyAthleteSkill.TriggerConditions;
        for (int i = 0; i < conditions.Length; ++i)
        {
            if (conditions[i].Condition == whichCondition) {
                return conditions[i].Value;
            }
        }

        return -1;
    }

    private bool IsConditionMet(AthleteSkill.TriggerCondition theCondition)
    {
        // ===== Result-dependent stuff =====
        switch (theCondition.Condition)
        {
            case AthleteSkillTriggerCondition.Play_Result_AnySuccess:
            case AthleteSkillTriggerCondition.Play_Result_AnyFailure:
            case AthleteSkillTriggerCondition.Play_Result_CritSuccess:
            case AthleteSkillTriggerCondition.Play_Result_CritFailure:
            case AthleteSkillTriggerCondition.Play_Result_PointsScored:
            case AthleteSkillTriggerCondition.Play_Result_YardsGainedAtLeast:
            case AthleteSkillTriggerCondition.Play_Result_YardsGainedLessThan:
                // Multi-point PAT: if the conversion team isn't on offense, we mistakenly apply skills for the play of the team on offense.
                // This guards against that.

                 int posteamWhenPlayStarted = PlaySelectionSubManager.Instance.MostRecentPlayResolution.PossessionTeam;
                if (posteamWhenPlayStarted < 0 || MatchFlowManager.Instance.GetPossessionTeamIndex() != posteamWhenPlayStarted) {
                    return false;
                }
                break;
        }

        switch (theCondition.Condition)
        {
            case AthleteSkillTriggerCondition.Skill_ChargesAboveThreshold:
                return (m_skillChargeLevel >= m_skillChargeThreshold);

            case AthleteSkillTriggerCondition.Skill_NotActivated:
                return (m_numTimesActivated == 0);

            case AthleteSkillTriggerCondition.Skill_Activation_Team_Position:
            case AthleteSkillTriggerCondition.Skill_Activation_Opponent_Opponent:
            case AthleteSkillTriggerCondition.Skill_Activation_Either_Position:
            {
                    var foundPositionAthlete = MatchFlowManager.Instance.GetActiveMatchAthleteByPosition((AthletePosition)theCondition.Value);

                if (foundPositionAthlete == null) {
                        Log.Debug( MyAthleteSkill.Name + " fails to find athlete " + (AthletePosition)theCondition.Value);
                        return false;
                }

                return (foundPositionAthlete.NumCurrentlyActiveSkills() > 0);
            }

            case AthleteSkillTriggerCondition.Skill_Activation_Team_Skill:
            {
                var myTeamIndex = MyMatchAthlete.TeamIndex;
                return (MatchFlowManager.Instance.TheTeams[myTeamIndex].NumCurrentlyActiveSkillsOnTeam() > 0);
            }
            case AthleteSkillTriggerCondition.Skill_Activation_Opponent_Skill:
            {
                var myTeamIndex = MyMatchAthlete.TeamIndex;
                return (MatchFlowManager.Instance.TheTeams[1-myTeamIndex].NumCurrentlyActiveSkillsOnTeam() > 0);
            }
            case AthleteSkillTriggerCondition.Skill_Activation_Either_Skill:
            {
                var numSkillsActive = (MatchFlowManager.Instance.TheTeams[0].NumCurrentlyActiveSkillsOnTeam() +
                                       MatchFlowManager.Instance.TheTeams[1].NumCurrentlyActiveSkillsOnTeam());
                return (numSkillsActive > 0);
            }

            case AthleteSkillTriggerCondition.Skill_Activation_This_Athlete:
            {
               return (MyMatchAthlete.NumCurrentlyActiveSkills() > 0);
            }
                
            case AthleteSkillTriggerCondition.Skill_Activation_Clash_Opponent:
            {
                var clashOpponent = GetClashOpponent();
                if (clashOpponent == null) {
                        return false;
                }

                return (clashOpponent.NumCurrentlyActiveSkills() > 0);
            }

            case AthleteSkillTriggerCondition.Time_Always:
                return true;

            case AthleteSkillTriggerCondition.Time_Half:
                int actualHalf = (MatchFlowManager.Instance.QuarterIndex < 2) ? 1 : MatchFlowManager.Instance.QuarterIndex < 4 ? 2 : 3;  // 1st 2nd OT
                return (theCondition.Value == actualHalf);

            case AthleteSkillTriggerCondition.Time_Quarter:
                int actualQuarter = MatchFlowManager.Instance.QuarterIndex + 1;
                return (theCondition.Value == actualQuarter);

            case AthleteSkillTriggerCondition.Time_MinutesPassedAtLeast:
                var minutesElapsed = (int)MatchFlowManager.Instance.GetSecondsElapsed() / 60;
                return theCondition.Value <= minutesElapsed;

            case AthleteSkillTriggerCondition.Time_MinutesRemainingAtLeast:
                var minutesRemaining = (int)MatchFlowManager.Instance.GetSecondsRemaining() / 60;
                return theCondition.Value <= minutesRemaining;

            case AthleteSkillTriggerCondition.Athlete_UsedByPlay:
                return MyMatchAthlete.HasClashOpponent;

            case AthleteSkillTriggerCondition.Athlete_NotUsedByPlay:
                return !MyMatchAthlete.HasClashOpponent;

            case AthleteSkillTriggerCondition.Athlete_DreamComplete:
                return MyMatchAthlete.MyAthleteInstance.IsDreamComplete();

            case AthleteSkillTriggerCondition.Athlete_IsLegend:
                return MyMatchAthlete.MyAthleteInstance.IsLegend;

            case AthleteSkillTriggerCondition.Clash_Won:
                return MyMatchAthlete.ClashWonOrLost > 0;

            case AthleteSkillTriggerCondition.Clash_Lost:
                return MyMatchAthlete.ClashWonOrLost < 0;

            case AthleteSkillTriggerCondition.Clash_Opponent_DreamComplete:
                var clashOpponentDream = GetClashOpponent();
                if (clashOpponentDream == null) {
                    return false;
                }

                return clashOpponentDream.MyAthleteInstance.IsDreamComplete();

            case AthleteSkillTriggerCondition.Clash_Opponent_IsLegend:
                var clashOpponentLegend = GetClashOpponent();
                if (clashOpponentLegend == null) {
                    return false;
                }

                return clashOpponentLegend.MyAthleteInstance.IsLegend;

            case AthleteSkillTriggerCondition.Clash_Opponent_SkillActive:
                var clashOpponentSkillActive = GetClashOpponent();
                if (clashOpponentSkillActive == null) {
                    return false;
                }

                return clashOpponentSkillActive.NumCurrentlyActiveSkills() > 0;

            case AthleteSkillTriggerCondition.Play_Type:                                       
                if (PlaySelectionSubManager.Instance.CurrentMatchPlayInstance == null) {
                    return false;
                }

                var matchPlayInstanceCategory = (int)PlaySelectionSubManager.Instance.CurrentMatchPlayInstance.MyPlayInstance.Definition.Category;

                // Skills reference general things like "Passrun = condition of pass or run play" while the play type enum
                // is specific.
                if (theCondition.Value == (int)AthleteSkillPlayTypeCheck.IsPassrun) {
                    return (matchPlayInstanceCategory == (int)PlayCategory.Pass || matchPlayInstanceCategory == (int)PlayCategory.Run);
                }
                
                if (theCondition.Value == (int)AthleteSkillPlayTypeCheck.IsPassOrRunPlay) {
                    return (matchPlayInstanceCategory == (int)PlayCategory.Punt || matchPlayInstanceCategory == (int)PlayCategory.FieldGoal);
                }

                if (theCondition.Value == (int)AthleteSkillPlayTypeCheck.Is_Anything) {
                    return true;
                }

                return (matchPlayInstanceCategory == theCondition.Value);

            case AthleteSkillTriggerCondition.Play_UsesPosition_Team:
            case AthleteSkillTriggerCondition.Play_UsesPosition_Opponent:
                // Here, the play condition is about the interaction with the athlete who holds
                // the right position.
                var foundClashParticipant = MatchFlowManager.Instance.GetActiveMatchAthleteByPosition((AthletePosition)theCondition.Value);

                if (foundClashParticipant == null) {
                    Log.Debug( MyAthleteSkill.Name + " fails to find athlete " + (AthletePosition)theCondition.Value);
                    return false;
                }

                return foundClashParticipant.HasClashOpponent;

            // - Success/failure type
            case AthleteSkillTriggerCondition.Play_Result_AnySuccess:
                return PlaySelectionSubManager.Instance.WasMostRecentResolutionAnyKindOfSuccess();

            case AthleteSkillTriggerCondition.Play_Result_AnyFailure:
                return !PlaySelectionSubManager.Instance.WasMostRecentResolutionAnyKindOfSuccess();

            case AthleteSkillTriggerCondition.Play_Result_CritSuccess:
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.TheResult == PlayResult.CriticalSuccess;

            case AthleteSkillTriggerCondition.Play_Result_CritFailure:
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.TheResult == PlayResult.CriticalFailure;


            // - Yards
            case AthleteSkillTriggerCondition.Play_Result_PointsScored:
                return MatchSkillManager.Instance.PointsScoredThatCouldAffectCurrentCheck > 0;

            case AthleteSkillTriggerCondition.Play_Result_YardsGainedAtLeast:
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.Yardage >= theCondition.Value;

            case AthleteSkillTriggerCondition.Play_Result_YardsGainedLessThan:
                return PlaySelectionSubManager.Instance.MostRecentPlayResolution.Yardage < theCondition.Value;

            case AthleteSkillTriggerCondition.Position_Team_DreamComplete:
            case AthleteSkillTriggerCondition.Position_Opponent_DreamComplete:
            {
                var foundPositionDreamAthlete = MatchFlowManager.Instance.GetActiveMatchAthleteByPosition((AthletePosition)theCondition.Value);

                if (foundPositionDreamAthlete == null) {
                    Log.Debug (MyAthleteSkill.Name + " fails to find athlete " + (AthletePosition)theCondition.Value);
                    return false;
                }

                return foundPositionDreamAthlete.MyAthleteInstance.IsDreamComplete();
            }

            case AthleteSkillTriggerCondition.Position_Team_IsLegend:
            case AthleteSkillTriggerCondition.Position_Opponent_IsLegend:
            {
                var foundPositionLegendAthlete = MatchFlowManager.Instance.GetActiveMatchAthleteByPosition((AthletePosition)theCondition.Value);

                if (foundPositionLegendAthlete == null) {
                    Log.Debug (MyAthleteSkill.Name + " fails to find athlete " + (AthletePosition)theCondition.Value);
                    return false;
                }

                return foundPositionLegendAthlete.MyAthleteInstance.IsLegend;
			}

            case AthleteSkillTriggerCondition.CurrentDown:
                return MatchFlowManager.Instance.DownsCount == theCondition.Value;

            case AthleteSkillTriggerCondition.YardsToEndzone_AboveOrAtThreshold:
                return Mathf.RoundToInt(MatchFlowManager.Instance.GetDistanceToGoal()) >= theCondition.Value;

            case AthleteSkillTriggerCondition.YardsToEndzone_BelowOrAtThreshold:
                return Mathf.RoundToInt(MatchFlowManager.Instance.GetDistanceToGoal()) <= theCondition.Value;
            
            case AthleteSkillTriggerCondition.YardsToFirstDown_AboveOrAtThreshold:
                return Mathf.RoundToInt(MatchFlowManager.Instance.GetDistanceToFirstDown()) >= theCondition.Value;

            case AthleteSkillTriggerCondition.YardsToFirstDown_BelowOrAtThreshold:
                return Mathf.RoundToInt(MatchFlowManager.Instance.GetDistanceToFirstDown()) <= theCondition.Value;

            // - Team-specific conditions -
            case AthleteSkillTriggerCondition.Team_Winning:
            {
				var myTeamIndex = MyMatchAthlete.TeamIndex;
				var scoreDifferential = MatchFlowManager.Instance.TeamScores[myTeamIndex] - MatchFlowManager.Instance.TeamScores[1 - myTeamIndex];
                return scoreDifferential > 0;
            }

            case AthleteSkillTriggerCondition.Team_Morale_AboveThreshold:
            {
                var myTeamIndex = MyMatchAthlete.TeamIndex;
                return MatchFlowManager.Instance.TheTeams[myTeamIndex].GetMoraleLevel() > theCondition.Value;
            }

            case AthleteSkillTriggerCondition.Team_Morale_BelowThreshold:
            {
                var myTeamIndex = MyMatchAthlete.TeamIndex;
                return MatchFlowManager.Instance.TheTeams[myTeamIndex].GetMoraleLevel() < theCondition.Value;
			}

            case AthleteSkillTriggerCondition.Team_Score_AboveThreshold:
                return MatchFlowManager.Instance.TeamScores[MyMatchAthlete.TeamIndex] > theCondition.Value;

            case AthleteSkillTriggerCondition.Team_Score_BelowThreshold:
                return MatchFlowManager.Instance.TeamScores[MyMatchAthlete.TeamIndex] < theCondition.Value;

            // - Opponent conditions -
            case AthleteSkillTriggerCondition.Opponent_Winning:
            {
				var myTeamIndex = MyMatchAthlete.TeamIndex;
				var scoreDifferential = MatchFlowManager.Instance.TeamScores[myTeamIndex] - MatchFlowManager.Instance.TeamScores[1 - myTeamIndex];
                return scoreDifferential < 0;
            }

			case AthleteSkillTriggerCondition.Opponent_Morale_AboveThreshold:
            {
				return MatchFlowManager.Instance.TheTeams[1-MyMatchAthlete.TeamIndex].GetMoraleLevel() > theCondition.Value;
			}

			case AthleteSkillTriggerCondition.Opponent_Morale_BelowThreshold:
            {
				return MatchFlowManager.Instance.TheTeams[1-MyMatchAthlete.TeamIndex].GetMoraleLevel() < theCondition.Value;
			}

            case AthleteSkillTriggerCondition.Opponent_Score_AboveThreshold:
				return MatchFlowManager.Instance.TeamScores[1-MyMatchAthlete.TeamIndex] > theCondition.Value;

            case AthleteSkillTriggerCondition.Opponent_Score_BelowThreshold:
				return MatchFlowManager.Instance.TeamScores[1-MyMatchAthlete.TeamIndex] < theCondition.Value;

            case AthleteSkillTriggerCondition.Previous_Play_Was_Turnover:
                return MatchFlowManager.Instance.WasPreviousPlayTurnover();

            case AthleteSkillTriggerCondition.Clash_Opponent_Is_Position:
                var foundClashOpponentPosition = GetClashOpponent();
                if (foundClashOpponentPosition == null) {
                    return false;
                }

                return (int)foundClashOpponentPosition.MyAthleteInstance.Definition.Position == theCondition.Value;

            case AthleteSkillTriggerCondition.OR:
                break;

                default:
                break;
        }

        return false;
    }
}
