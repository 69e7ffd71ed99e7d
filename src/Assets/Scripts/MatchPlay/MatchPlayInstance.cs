/*
 * Holds the live state of one play card during a match: its clash pairings, a table of additive
 * probability and yardage modifiers, the four outcome proportions built from them, its cooldown
 * and its AI scores. SetToPlayInstance binds the play and team and fills three clash slots, after
 * which match code feeds modifiers in through ResolveClashes, AssignMoraleModifier, the
 * Add*Modifier methods and SetDefensivePlayModifiersAndUpdate. UpdateProbabilities folds the play
 * definition and those modifiers into Current and Base proportions, which CalculateScore, the
 * popout and the yardage helpers then read. ResetModifiers clears modifier values and their skill
 * records together, so modifiers must be assigned again after each reset.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;

/// <summary>
/// This is the instantaneous "play" object during a match. If you want information about what the play does (for ex, programs will to look at the play's formation in order to configure the mating system, for ai purposes) see PlayDefinition. 
/// </summary>
public class MatchPlayInstance
{
    /// <summary>
    /// Indexed by ProbModifierEnum; success and critical slots hold fractions (0.05 for five
    /// percent), while the Yardage_ slots hold whole yards, because AddPercentageModifier divides
    /// by 100 and AddYardageModifier does not.
    /// </summary>
    private float[] ProbabilityModifiers;

    // special extra info, cleared whenever the above are cleared.
    private List<List<ModifierRecordEntry>> ModifierRecords;

    /// <summary>
    /// Set by SetToPlayInstance; most methods read its Definition, so SetToPlayInstance must run
    /// before them.
    /// </summary>
    public PlayInstance MyPlayInstance;
    /// <summary>
    /// Three slots whose objects are created by SetToPlayInstance through LoadClash or ClearClash;
    /// LetAthletesKnowAboutClashes and ResolveClashes read every slot, so they need
    /// SetToPlayInstance to have run first.
    /// </summary>
    public SingleClash[] ClashArray;

    /// <summary>
    /// Set to the definition's full Cooldown by MarkUsed; ReduceCooldown and AddCooldown leave any
    /// value at or below zero untouched.
    /// </summary>
    public int CooldownTimeRemaining;
    public int PlaybookIndex;

    /// <summary>
    /// The four Current values are written together by CalculatePieChartProps and split the whole
    /// outcome space, so they add up to 1.
    /// </summary>
    [HideInInspector] public float CurrentCritSuccessProp;
    [HideInInspector] public float CurrentSuccessProp;
    [HideInInspector] public float CurrentFailProp;
    [HideInInspector] public float CurrentCritFailProp;

    /// <summary>
    /// Same split as the Current values, but built from the definition's own percentages, without
    /// skill, clash or morale modifiers or the defensive critical multiplier.
    /// </summary>
    public float BaseCritSuccessProp;
    public float BaseSuccessProp;
    public float BaseFailProp;
    public float BaseCritFailProp;

    /// <summary>
    /// CalculateScore fills both scores; the base score leaves out coach preferences, the modified
    /// score applies the owning player's AI control values, and GetAiScore picks one of them.
    /// </summary>
    private float m_aiScoreBase = 0f;
    private float m_aiScoreModified = 0f;
    /// <summary>
    /// Treated as 0 or 1: the opposing team is read at 1 minus this value, and 0 maps to the user
    /// in GetOwningPlayer.
    /// </summary>
    private int m_teamIndex;

    [HideInInspector]
    public bool CurrentlyDisabled = false;

    /// <summary>
    /// Scales both critical proportions in UpdateProbabilities; set by
    /// SetDefensivePlayModifiersAndUpdate and returned to 1 by ResetModifiers.
    /// </summary>
    private float m_defensivePlayCriticalMultiplier = 1f;

    // variables cached from the params
    private float m_successBonusPerMoraleDifference;
    /// <summary>
    /// Read once from the match params in the constructor; it is in percentage points and goes
    /// through AddPercentageModifier.
    /// </summary>
    private float m_successBonusPerClashWin;
    /// <summary>
    /// Converted from percentage points per yard to a fraction in the constructor, so a param of 2
    /// is stored as 0.02.
    /// </summary>
    private float m_successPenaltyPerYardUnderTen;

    // Ever_Been_Used: only set to true when a play has been chosen to run (whether this succeeds or not).
    private bool m_everBeenUsed = false;
    public bool EverBeenUsed { get { return m_everBeenUsed; } }

    /// <summary>
    /// MAX is the slot count: the arrays are sized by it and every loop stops at it, so new entries
    /// must go before MAX.
    /// </summary>
    public enum ProbModifierEnum
    {
        Base_Distance = 0,
        Base_Clashes,
        Base_FriendlySkills,
        Base_EnemySkills,
        Base_Morale,
        Base_DefensivePlay,
        CritSuccess_FriendlySkills,
        CritSuccess_EnemySkills,
        CritFail_FriendlySkills,
        CritFail_EnemySkills,
        Yardage_FriendlySkills,
        Yardage_EnemySkills,
        Yardage_DefensivePlay,
        MAX
    }

    /// <summary>
    /// ChangeAmount keeps the caller's units, percentage points or yards, not the fraction stored
    /// in ProbabilityModifiers.
    /// </summary>
    public class ModifierRecordEntry
    {
        public MatchAthleteSkill SkillInstance;
        public float ChangeAmount;

        public ModifierRecordEntry(MatchAthleteSkill theSkill, float theAmount)
        {
            SkillInstance = theSkill;
            ChangeAmount = theAmount;
        }
    }

    public class SingleClash
    {
        public MatchAthlete OffenseAthlete;
        public MatchAthlete DefenseAthlete;

        public SingleClash()
        {
        }
    }

    public MatchPlayInstance()
    {
        // Both tables are sized from the enum so that every slot index is valid from construction
        // on.
        ProbabilityModifiers = new float[(int)ProbModifierEnum.MAX];

        ModifierRecords = new List<List<ModifierRecordEntry>>();

        for (int index = 0; index < (int)ProbModifierEnum.MAX; index++)
        {
            ModifierRecords.Add(new List<ModifierRecordEntry>());
        }

        // Runs after the lists exist, since ResetModifiers clears each list by index.
        ResetModifiers();

        // Reads match params through AppManager, so the database must be loaded before any
        // instance is built.
        m_successBonusPerMoraleDifference = AppManager.DatabaseManager.MatchParams.SuccessBonusPerMoraleDifference;
        m_successBonusPerClashWin = AppManager.DatabaseManager.MatchParams.SuccessBoostPctPerClash;
        m_successPenaltyPerYardUnderTen = AppManager.DatabaseManager.MatchParams.GoalLineDefensePctPerYardUnderTen * 0.01f;

        ClashArray = new SingleClash[3];
    }

    /// <summary>
    /// Once we set a playinstance, we can look at the athletes in it and figure out the clashes.
    /// </summary>
    public void SetToPlayInstance(PlayInstance thePlayInstance, int teamIndex)
    {
        MyPlayInstance = thePlayInstance;
        m_teamIndex = teamIndex;

        // Special teams plays have no clashes; their slots are emptied rather than removed, so
        // later loops still find an object in each slot.
        if (CFUtilities.IsSpecialTeamsPlay(thePlayInstance.Definition.Category) == true)
        {
            ClearClash(0);
            ClearClash(1);
            ClearClash(2);
        }
        else
        {
            // Offensive athletes come from this team and defensive ones from the team at 1 minus
            // m_teamIndex.
            LoadClash(0, MyPlayInstance.Definition.OffensiveAthlete1, MyPlayInstance.Definition.DefensiveAthlete1);
            LoadClash(1, MyPlayInstance.Definition.OffensiveAthlete2, MyPlayInstance.Definition.DefensiveAthlete2);
            LoadClash(2, MyPlayInstance.Definition.OffensiveAthlete3, MyPlayInstance.Definition.DefensiveAthlete3);
        }
    }

    /// <summary>
    /// Returns whether or not this is a field goal play
    /// </summary>
    public bool IsFieldGoalOrOnePointKick()
    {
        switch (MyPlayInstance.Definition.Category)
        {
            case AthleteStyle.FieldGoal:
            case AthleteStyle.OnePointKick:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Regular means not special teams, the same test SetToPlayInstance uses to skip clashes.
    /// </summary>
    public bool IsRegularPlay()
    {
        if (CFUtilities.IsSpecialTeamsPlay(MyPlayInstance.Definition.Category) == true)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    ///  Mark as used
    /// </summary>
    public void MarkUsed()
    {
        m_everBeenUsed = true;
        // Each use restarts the cooldown at the play's full Cooldown.
        CooldownTimeRemaining = MyPlayInstance.Definition.Cooldown;
    }

    public void ReduceCooldown(bool toZero)
    {
        // An expired cooldown keeps its value, so neither branch below can take it under zero.
        if (CooldownTimeRemaining <= 0)
        {
            return;
        }
        if (toZero == true)
        {
            CooldownTimeRemaining = 0;
        }
        else
        { 
            CooldownTimeRemaining--;
        }
    }

    public void AddCooldown(int amountToAdd)
    {
        // Only a running cooldown changes; the sum is clamped to 0 through the full Cooldown, so
        // with a full cooldown of 4 and 3 remaining, adding 5 gives 4.
        if (CooldownTimeRemaining <= 0)
        {
            return;
        }
        CooldownTimeRemaining = Mathf.Clamp(CooldownTimeRemaining + amountToAdd, 0, MyPlayInstance.Definition.Cooldown);
    }

    /// <summary>
    /// Scores this play for AI play selection from field position, clock and score. It first
    /// derives a preferred minimum of points and a yardage target, then scores by category: kneel
    /// gets zero, punts zero or less, kicks use their success proportions, and other plays use the
    /// chance to gain the target weighted by capped yardage. UpdateProbabilities should run first,
    /// because the Current proportions are read throughout.
    /// </summary>
    public void CalculateScore(float distanceToEndzone, float distanceToFirstDown, float secondsLeftInHalf, int pointsDifference)
    {
        PlayDefinition playDefinition = MyPlayInstance.Definition;

        if (CurrentlyDisabled == true) {
            ClearAiScores();
            MatchDebugMenu.PushDebug(MyPlayInstance.Definition.Name + " is disabled --> 0f");
            return;
        }

        bool heavyTimeShortage = false;
        bool protectLead = false;
        float yardsToGo = 0;
        int minimumPointsPreferred = 0;
        int pointsUrgency = 1;

        // Team 0 reads the user's control values, any other index the opponent's.
        CF.UserData.AIControlValues behaviourControlValues = GetOwningPlayer().MyAiControlValues;

        // A conversion wants at least one point, raised to two when the margin is exactly two
        // either way and QuarterIndex is 3 or the game is in overtime.
        if (PlaySelectionSubManager.Instance.IsConversionPlay == true) {
            minimumPointsPreferred = 1;
            if (pointsDifference == -2 || pointsDifference == 2) { // only urgency for a 2 pointer
                if (MatchFlowManager.Instance.QuarterIndex == 3 || MatchFlowManager.Instance.IsOvertime == true) {
                    minimumPointsPreferred = 2;
                }
            }
        }
        else {
            if (secondsLeftInHalf < 30f && MatchFlowManager.Instance.IsOvertime == false) // no situation currently where this has any meaning in OT
            {
                heavyTimeShortage = true;
                minimumPointsPreferred = 1;
            }
            // Leading turns on lead protection; level or trailing by 1 to 3 sets urgency 3,
            // trailing by 4 or more sets urgency 6.
            if (MatchFlowManager.Instance.QuarterIndex == 3 || MatchFlowManager.Instance.IsOvertime == true) // 2nd half urgency (or just run out the clock!)
            {
                if (pointsDifference > 0) {
                    protectLead = true;
                }
                else if (pointsDifference > -4) {
                    pointsUrgency = 3;
                }
                else {
                    pointsUrgency = 6;
                }
            }
        }
        // Only an existing points preference is raised to the urgency: under 30 seconds left,
        // QuarterIndex 3 and trailing by 7 makes the minimum 6, which later rules out field goals.
        if (minimumPointsPreferred > 0 && minimumPointsPreferred < pointsUrgency) {
            minimumPointsPreferred = pointsUrgency;
        }
        // Wanting points makes the whole distance to the endzone the target; otherwise 3rd down
        // targets 30 percent of the first down distance (10 yards gives 3), 4th down all of it,
        // and earlier downs keep 0.
        if (minimumPointsPreferred > 0) {
            yardsToGo = distanceToEndzone;
        }
        else if (MatchFlowManager.Instance.DownsCount == 3) {
            yardsToGo = distanceToFirstDown * 0.3f;
        }
        else if (MatchFlowManager.Instance.DownsCount == 4)
        {
            yardsToGo = distanceToFirstDown;
        }

        // decide what the play is worth and fall through into the rollup

        if (playDefinition.Category == AthleteStyle.Kneel) {
            ClearAiScores();
        }
        else if (playDefinition.Category == AthleteStyle.Punt) {
            if (minimumPointsPreferred > 0)
            {
                ClearAiScores();
            }
            else if (MatchFlowManager.Instance.DownsCount < 4) 
            {
                // no punts on 1st-3rd downs
                ClearAiScores();
            }
            else if (distanceToEndzone < AppManager.DatabaseManager.MatchParams.FieldGoalYardageForAutomaticFail - 10f) {
                // coach should not want to punt in field goal range
                ClearAiScores();
            }
            else if (heavyTimeShortage == true || MatchFlowManager.Instance.IsOvertime == true) {
                ClearAiScores();
            }
            else 
            {
                // Only punts from beyond 40 yards score; at 70 yards the factor is 30 and the
                // score is 30 / 60 * -10 = -5, so a punt never scores above a cleared play.
                float distanceFromEndzoneFactor = distanceToEndzone - 40f;
                if (distanceFromEndzoneFactor <= 0f)
                {
                    ClearAiScores();
                }
                else
                {
                    SetBothAiScores(distanceFromEndzoneFactor / 60f * -10f); // penalty grows with the distance beyond 40 yards from the endzone
                }
            }
            MatchDebugMenu.PushDebug(MyPlayInstance.Definition.Name + " = punt at " + distanceToEndzone + " on " + MatchFlowManager.Instance.DownsCount + "th down --> " + AiScoresString());
        }
        else if (playDefinition.Category == AthleteStyle.FieldGoal) {
            // Urgency above three points, such as needing a touchdown, rules out field goals
            // entirely.
            if (minimumPointsPreferred > 3 || pointsUrgency > 3)
            {
                ClearAiScores();
            }
            else if (minimumPointsPreferred == 0 && MatchFlowManager.Instance.DownsCount < 4) // only on 4th down or when points are wanted
            {
                ClearAiScores();
            }
            else if (distanceToEndzone >= 50f)
            {
                ClearAiScores();
            }
            else 
            {
                // Longer makeable kicks score higher: 0.6 success, 0.1 critical success and 20
                // yards give 0.7 * 20 * 2 = 28, and a coach preference of 0.5 leaves the modified
                // score at 28.
                m_aiScoreBase = (CurrentSuccessProp + CurrentCritSuccessProp) * distanceToEndzone * 2f;
                float coachFieldGoal = behaviourControlValues.GetFloat(AIControlFloat.FieldGoalPreference);
                m_aiScoreModified = m_aiScoreBase * coachFieldGoal * 2f;
            }
            MatchDebugMenu.PushDebug(MyPlayInstance.Definition.Name + " = field goal at " + distanceToEndzone + " on " + MatchFlowManager.Instance.DownsCount + "th down --> " + AiScoresString());
        }
        else if (playDefinition.Category == AthleteStyle.OnePointKick) {
            if (minimumPointsPreferred > 1) { // 1 = all plays allowed, 2 = 2 point play preferred, so FG & PAT disallowed
                ClearAiScores();
            }
            else {
                // 0.8 success and 0.1 critical success give 0.9 * 1.5 = 1.35; the coach preference
                // doubles around 0.5 in the same way as for field goals.
                m_aiScoreBase = (CurrentSuccessProp + CurrentCritSuccessProp) * 1.5f;
                float coachPat = behaviourControlValues.GetFloat(AIControlFloat.PATPreference);
                m_aiScoreModified = m_aiScoreBase * coachPat * 2f;
            }
            MatchDebugMenu.PushDebug(MyPlayInstance.Definition.Name + " --> " + AiScoresString());
        }
        else { // all regular offensive plays and 2 point conversion plays
            if (PlaySelectionSubManager.Instance.IsConversionPlay == true) { // 2 point conversion
                // Three yards is the target; heavyTimeShortage is only set outside the conversion
                // branch, so here a tied game scales the chance by 0.3.
                float averageChance = GetChanceOfMakingYards(3f);
                if (pointsDifference == 0) {
                    averageChance = heavyTimeShortage ? 0f : averageChance * 0.3f;
                }
                SetBothAiScores(averageChance);

                MatchDebugMenu.PushDebug(MyPlayInstance.Definition.Name + "  (ConversionPlay) --> " + AiScoresString());
            }
            else { // normal play
                // Each term is the chance that this result's yardage range reaches yardsToGo,
                // times how often the result happens.
                float probabilityOfYardsForResult = GetScaledChanceOfMakingYardsByResult(yardsToGo, PlayResult.Success) * CurrentSuccessProp;
                float probabilityOfYardsForCritResult = GetScaledChanceOfMakingYardsByResult(yardsToGo, PlayResult.CriticalSuccess) * CurrentCritSuccessProp;
                
                // Capping at distanceToEndzone stops yardage past the endzone from counting: an
                // average of 15 yards with 8 to go counts as 8.
                float cappedScoreByResult = CappedYardageScoreModified(probabilityOfYardsForResult, PlayResult.Success, distanceToEndzone);
                float cappedScoreByCritResult = CappedYardageScoreModified(probabilityOfYardsForCritResult, PlayResult.CriticalSuccess, distanceToEndzone);

                float baseFactor = 1f;
                float modifiedFactor = 1f;

                if (minimumPointsPreferred > 0) {
                    // no modifications for 'preferring' points
                }
                else { 
                    // Critical failure risk lowers the score to a floor of 0.1; with 0.1 critical
                    // failure and a lead to protect the base factor is 1 - 0.1 * 3 = 0.7, and
                    // AvoidTurnover scales the same risk for the modified factor.
                    baseFactor = Mathf.Max(0.1f, 1f - CurrentCritFailProp * (protectLead ? 3f : 2f));
                    float riskFactorForNoTO = CurrentCritFailProp * 2f * behaviourControlValues.AvoidTurnover;
                    modifiedFactor = Mathf.Max(0.1f, 1f - riskFactorForNoTO * (protectLead ? 3f : 2f));
                }

                m_aiScoreBase = (cappedScoreByResult + cappedScoreByCritResult) * baseFactor;
                m_aiScoreModified = (cappedScoreByResult + cappedScoreByCritResult) * modifiedFactor;

                MatchDebugMenu.PushDebug(MyPlayInstance.Definition.Name + "  (" + cappedScoreByResult + " + " + cappedScoreByCritResult + ") * " + baseFactor + ":" + modifiedFactor + " --> " + AiScoresString());
            }

            // Scores below zero are raised to zero before the coach's pass or run preference is
            // applied.
            if (m_aiScoreBase < 0f) {
                m_aiScoreBase = 0f;
            }
            if (m_aiScoreModified < 0f) {
                m_aiScoreModified = 0f;
            }

            // A FavorPlay of 0.5 leaves both kinds unchanged; 0.75 multiplies passing plays by 1.5
            // and running plays by 0.5.
            float coachPassOrRun = behaviourControlValues.GetFloat(AIControlFloat.FavorPlay);
            if (MyPlayInstance.Definition.IsPassingPlay() == true) {
                m_aiScoreModified *= coachPassOrRun * 2f;
            }
            else {
                m_aiScoreModified *= (1f - coachPassOrRun) * 2f;
            }
        }
    }

    // Yardage range of the play for the result, with skill yardage modifiers applied to successful results.
    public void GetYardageRangeForResultModified(PlayResult theResult, out float minYardage, out float maxYardage)
    {
        MyPlayInstance.GetYardageRangeForResult(theResult, out minYardage, out maxYardage);
        // A negative value at either end leaves the whole range unshifted, so a success range of
        // -2 to 5 keeps those values.
        if (minYardage < 0f || maxYardage < 0f)
        {
            // negative ranges are never modified by skills
            return;
        }

        if (theResult == PlayResult.CriticalSuccess || theResult == PlayResult.Success)
        {
            // The shift is the sum of the three Yardage_ slots, added to both ends, so the range
            // moves without changing width.
            float yardage = GetYardageModifier();

            minYardage += yardage;
            maxYardage += yardage;
        }
    }

    public float GetYardageModifier()
    {
        return ProbabilityModifiers[(int)ProbModifierEnum.Yardage_FriendlySkills] + ProbabilityModifiers[(int)ProbModifierEnum.Yardage_EnemySkills] + ProbabilityModifiers[(int)ProbModifierEnum.Yardage_DefensivePlay];
    }

    /// <summary>
    /// Midpoint of the modified range; on a regular play a success is raised to at least one yard,
    /// so a 0 to 1 range shifted by -3 averages -2.5 and returns 1.
    /// </summary>
    public float GetAverageYardageForResult(PlayResult theResult)
    {
        float minYardage, maxYardage;
        GetYardageRangeForResultModified(theResult, out minYardage, out maxYardage);
        float yardage = (minYardage + maxYardage) * 0.5f;
        if (IsRegularPlay() == true)
        {
            if (theResult == PlayResult.CriticalSuccess || theResult == PlayResult.Success)
            {
                return Mathf.Max(1f, yardage);
            }
        }
        return yardage;
    }

    /// <summary>
    /// Midpoint of the definition's range, with no skill yardage applied.
    /// </summary>
    public float GetAverageYardageForResultUnmodified(PlayResult theResult)
    {
        float minYardage, maxYardage;
        MyPlayInstance.GetYardageRangeForResult(theResult, out minYardage, out maxYardage);
        return (minYardage + maxYardage) * 0.5f;
    }

    /// <summary>
    /// Overall chance of gaining yardsNeeded, weighting each success result's reach by its
    /// proportion; failure results add nothing.
    /// </summary>
    private float GetChanceOfMakingYards(float yardsNeeded)
    {
        Log.Debug("\n" + MyPlayInstance.Definition.Name + " " + yardsNeeded + " " + GetScaledChanceOfMakingYardsByResult(yardsNeeded, PlayResult.Success) + " (" + CurrentSuccessProp + "), " + GetScaledChanceOfMakingYardsByResult(yardsNeeded, PlayResult.CriticalSuccess) + " (" + CurrentCritSuccessProp + ")");
        return CurrentSuccessProp * GetScaledChanceOfMakingYardsByResult(yardsNeeded, PlayResult.Success) + CurrentCritSuccessProp * GetScaledChanceOfMakingYardsByResult(yardsNeeded, PlayResult.CriticalSuccess);
    }

    /// <summary>
    /// Treats yardage as spread evenly over the modified range: needing 5 in a 2 to 8 range gives
    /// (8 - 5) / 6 = 0.5; below the range gives 1, beyond it 0.
    /// </summary>
    private float GetScaledChanceOfMakingYardsByResult(float yardsNeeded, PlayResult theResult)
    {
        float minYardage, maxYardage;
        GetYardageRangeForResultModified(theResult, out minYardage, out maxYardage);
        if (yardsNeeded < minYardage) {
            return 1f;
        }
        if (yardsNeeded > maxYardage) {
            return 0f;
        }
        return (maxYardage - yardsNeeded) / (maxYardage - minYardage);
    }

    // caps the yardage value of a result so that very long plays are not overvalued when choosing plays
    private float CappedYardageScoreModified(float probability, PlayResult theResult, float cap)
    {
        return probability * Mathf.Min(cap, GetAverageYardageForResult(theResult));
    }

    /// <summary>
    /// Clears every slot, its skill records and the defensive critical multiplier; clash, morale,
    /// distance and defensive values must be assigned again afterwards.
    /// </summary>
    public void ResetModifiers()
    {
        for (int index = 0; index < (int)ProbModifierEnum.MAX; ++index)
        {
            ProbabilityModifiers[index] = 0f;
            ModifierRecords[index].Clear();
        }

        m_defensivePlayCriticalMultiplier = 1f;
    }

    public void AddYardageModifier(ProbModifierEnum whichEnum, float YardageToAdd)
    {
        AddYardageModifier(whichEnum, YardageToAdd, null);
    }

    public void AddYardageModifier(ProbModifierEnum whichEnum, float YardageToAdd, MatchAthleteSkill whichSkill)
    {
        // Yards are stored unscaled, unlike percentage modifiers.
        ProbabilityModifiers[(int)whichEnum] += YardageToAdd;
        if (whichSkill == null)
        {
            return;
        }
        // Without a skill the value still counts toward the slot but leaves no record, so it never
        // appears in the popout.
        ModifierRecords[(int)whichEnum].Add(new ModifierRecordEntry(whichSkill, YardageToAdd));
    }

    public void AddPercentageModifier(ProbModifierEnum whichEnum, float PctToAdd)
    {
        AddPercentageModifier(whichEnum, PctToAdd, null);
    }

    public void AddPercentageModifier(ProbModifierEnum whichEnum, float PctToAdd, MatchAthleteSkill whichSkill)
    {
        // Percentage points become a fraction, 5 becoming 0.05, while the record keeps 5 for
        // display.
        ProbabilityModifiers[(int)whichEnum] += PctToAdd * 0.01f;
        if (whichSkill == null)
        {
            return;
        }
        ModifierRecords[(int)whichEnum].Add(new ModifierRecordEntry(whichSkill, PctToAdd));
    }

    /// <summary>
    /// Clashes and morale are always listed and distance only when it rounds to a nonzero percent;
    /// then friendly skill records follow in the good color and enemy ones in the bad color.
    /// </summary>
    public void PopulatePlayPopout(MatchPlayCardPopout thePopout)
    {
        thePopout.ResetEntries();

        PushStandardModifier(thePopout, ProbModifierEnum.Base_Clashes, "PD_PlayerClashes", "PD_SuccessRate");
        PushStandardModifier(thePopout, ProbModifierEnum.Base_Morale, "PD_TeamMorale", "PD_SuccessRate");

        if (Mathf.RoundToInt(100f * ProbabilityModifiers[(int)ProbModifierEnum.Base_Distance]) != 0)
        {
            PushStandardModifier(thePopout, ProbModifierEnum.Base_Distance, "PD_DefensiveGoalLineAdvantage", "PD_SuccessRate");
        }

        PushModifiersToPopout(thePopout, ProbModifierEnum.Base_FriendlySkills, "PD_SuccessRate", 1);
        PushModifiersToPopout(thePopout, ProbModifierEnum.CritSuccess_FriendlySkills, "PD_BreakawayRatio", 1);
        PushModifiersToPopout(thePopout, ProbModifierEnum.CritFail_FriendlySkills, "PD_HandoverRatio", 1);
        PushModifiersToPopout(thePopout, ProbModifierEnum.Yardage_FriendlySkills, "PD_Yardage", 1);

        PushModifiersToPopout(thePopout, ProbModifierEnum.Base_EnemySkills, "PD_SuccessRate", -1);
        PushModifiersToPopout(thePopout, ProbModifierEnum.CritSuccess_EnemySkills, "PD_BreakawayRatio", -1);
        PushModifiersToPopout(thePopout, ProbModifierEnum.CritFail_EnemySkills, "PD_HandoverRatio", -1);
        PushModifiersToPopout(thePopout, ProbModifierEnum.Yardage_EnemySkills, "PD_Yardage", -1);

        thePopout.FinaliseEntries();
    }

    /// <summary>
    /// Exact comparison: any slot that is not exactly zero counts.
    /// </summary>
    private bool CheckModifiers(params ProbModifierEnum[] enumList)
    {
        for (int index = 0; index < enumList.Length; ++index)
        {
            if (ProbabilityModifiers[(int)enumList[index]] != 0f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only skill slots count; distance, clash, morale and defensive play slots are ignored.
    /// </summary>
    public bool AtLeastOneSkillAffectingOffense()
    {
        return CheckModifiers(ProbModifierEnum.Base_FriendlySkills, ProbModifierEnum.Base_EnemySkills,
                              ProbModifierEnum.CritSuccess_FriendlySkills, ProbModifierEnum.CritSuccess_EnemySkills,
                              ProbModifierEnum.CritFail_FriendlySkills, ProbModifierEnum.CritFail_EnemySkills,
                              ProbModifierEnum.Yardage_FriendlySkills, ProbModifierEnum.Yardage_EnemySkills);
    }

    private void PushStandardModifier(MatchPlayCardPopout thePopout, ProbModifierEnum whichEnum, string headingKey, string descriptionKey)
    {
        // Fraction to whole percent: 0.05 shows as "+5%", and zero shows as "+0%" with the color
        // for a clamped sign of 0.
        int amountAsInt = Mathf.RoundToInt(ProbabilityModifiers[(int)whichEnum] * 100f);
        string translatedDescription = AppManager.DatabaseManager.LanguageDatabase.Translate(descriptionKey);
        string translatedHeading = AppManager.DatabaseManager.LanguageDatabase.Translate(headingKey);

        string description = ((amountAsInt >= 0) ? "+" : string.Empty) + amountAsInt + "% " + translatedDescription;
        thePopout.AddEntry(translatedHeading, description, string.Empty, thePopout.GetColorGoodOrBad(Mathf.Clamp(amountAsInt, -1, 1)));
    }

    private void PushModifiersToPopout(MatchPlayCardPopout thePopout, ProbModifierEnum whichEnum, string descriptionKey, int colorGoodOrBad)
    {
        List<ModifierRecordEntry> thePair = ModifierRecords[(int)whichEnum];
        if (thePair == null || thePair.Count == 0)
        {
            return;
        }

        Color theColor = thePopout.GetColorGoodOrBad(colorGoodOrBad);
        string translatedDescription = AppManager.DatabaseManager.LanguageDatabase.Translate(descriptionKey);

        // add all entries (these are our offensive/defensive skill modifiers
        string unit = "% ";
        // Yardage slots hold yards, so their entries are labelled in yards instead of percent.
        switch (whichEnum)
        {
            case ProbModifierEnum.Yardage_FriendlySkills:
            case ProbModifierEnum.Yardage_EnemySkills:
            case ProbModifierEnum.Yardage_DefensivePlay:
                {
                    unit = " YDS ";
                }
                break;
        }

        for (int i = 0; i < thePair.Count; ++i)
        {
            if (thePair[i].ChangeAmount != 0f)
            {
                int niceAmount = Mathf.RoundToInt(thePair[i].ChangeAmount);
                // Amounts that round to zero show as plus or minus one, so a real modifier never
                // reads as 0; 0.4 becomes +1.
                if (niceAmount == 0)
                {
                    niceAmount = (thePair[i].ChangeAmount > 0f) ? 1 : -1;
                }

                MatchAthleteSkill whichSkill = thePair[i].SkillInstance;

                string description = ((niceAmount > 0) ? "+" : string.Empty) + niceAmount + unit + translatedDescription;
                string footer = string.Empty;

                if (whichSkill != null && whichSkill.MyMatchAthlete != null)
                {
                    footer = "(" + whichSkill.MyMatchAthlete.MyAthleteInstance.Definition.Name.LastName + ")";
                }

                string translatedHeading = AppManager.DatabaseManager.LanguageDatabase.Translate(whichSkill.MyAthleteSkill.NameStringKey);
                // Alliance boosts replace the translated skill name with their level.
                if (whichSkill.SkillType == MatchAthleteSkill.SkillOwnerType.AllianceBoost)
                {
                    translatedHeading = "Alliance Boost (Level " + whichSkill.MyAthleteSkill.Level + ")";
                }

                thePopout.AddEntry(translatedHeading, description, footer, theColor);
            }
        }
    }

    /// <summary>
    /// Builds a text breakdown such as "50% + 5%(clash) - 3%(debuff)" from the definition's percent
    /// and each base slot that rounds to a nonzero percent.
    /// </summary>
    public string GetProbabilityString()
    {
        string retStr = MyPlayInstance.Definition.SuccessPercent.ToString() + "%";

        retStr = AppendStringIfModifierExists(retStr, ProbModifierEnum.Base_Distance);
        retStr = AppendStringIfModifierExists(retStr, ProbModifierEnum.Base_Clashes);
        retStr = AppendStringIfModifierExists(retStr, ProbModifierEnum.Base_FriendlySkills);
        retStr = AppendStringIfModifierExists(retStr, ProbModifierEnum.Base_EnemySkills);
        retStr = AppendStringIfModifierExists(retStr, ProbModifierEnum.Base_Morale);
        retStr = AppendStringIfModifierExists(retStr, ProbModifierEnum.Base_DefensivePlay);

        return retStr;
    }

    private string AppendStringIfModifierExists(string inStr, ProbModifierEnum theEnum)
    {
        // Fraction to whole percent; the sign is written as a separate operator, and zero percent
        // is left out.
        int amountAsInt = Mathf.RoundToInt(100 * ProbabilityModifiers[(int)theEnum]);
        if (amountAsInt > 0)
        {
            return inStr + " + " + amountAsInt + "%" + ProbModifierEnumToString(theEnum);
        }
        else if (amountAsInt < 0)
        {
            return inStr + " - " + (-amountAsInt) + "%" + ProbModifierEnumToString(theEnum);
        }
        return inStr;
    }

    private string ProbModifierEnumToString(ProbModifierEnum theEnum)
    {
        switch (theEnum)
        {
            case ProbModifierEnum.Base_Distance:
                return "(dist)";
            case ProbModifierEnum.Base_Clashes:
                return "(clash)";
            case ProbModifierEnum.Base_FriendlySkills:
                return "(buff)";
            case ProbModifierEnum.Base_EnemySkills:
                return "(debuff)";
            case ProbModifierEnum.Base_Morale:
                return "(morale)";
            case ProbModifierEnum.Base_DefensivePlay:
                return "(defPlay)";
        }
        return string.Empty;
    }

    /// <summary>
    /// Turns the definition percentages plus current modifiers into the four Current and four Base
    /// proportions; call it again after modifiers change.
    /// </summary>
    public void UpdateProbabilities()
    {
        float modifiedSuccessPercent = MyPlayInstance.Definition.SuccessPercent;

        if (IsFieldGoalOrOnePointKick() == true)
        {
            float yardsToGoal = MatchFlowManager.Instance.GetDistanceToGoal();
            // Kick chance falls with the square of the distance over the automatic fail yardage:
            // at half that yardage it is 1 - 0.25 = 0.75 of the at-zero percent, then the
            // defensive play value is added in percent.
            float probabilityFactor = yardsToGoal / AppManager.DatabaseManager.MatchParams.FieldGoalYardageForAutomaticFail;
            modifiedSuccessPercent = AppManager.DatabaseManager.MatchParams.FieldGoalSuccessPctAtZero * (1f - probabilityFactor * probabilityFactor) + 100f * ProbabilityModifiers[(int) ProbModifierEnum.Base_DefensivePlay];
            // Kicks and punts drop all modifiers here, so only the defensive play value read above
            // affects them, and the critical multiplier returns to 1.
            ResetModifiers();
        }
        else if (MyPlayInstance.Definition.Category == AthleteStyle.Punt)
        {
            ResetModifiers();
        }
        else
        {
            // Regular plays refresh the distance slot on each update; the other slots keep
            // whatever callers added.
            AssignDistanceModifier();
        }

        float successPercentAsDecimal = modifiedSuccessPercent * 0.01f;
        float criticalSuccessPercentAsDecimal = MyPlayInstance.Definition.CriticalSuccessPercent * 0.01f;
        float criticalFailPercentAsDecimal =  MyPlayInstance.Definition.CriticalFailPercent * 0.01f;

        float SuccessProportion = successPercentAsDecimal + ProbabilityModifiers[(int)ProbModifierEnum.Base_Distance] + 
                                    ProbabilityModifiers[(int)ProbModifierEnum.Base_Clashes] + 
                                    ProbabilityModifiers[(int)ProbModifierEnum.Base_FriendlySkills] + 
                                    ProbabilityModifiers[(int)ProbModifierEnum.Base_EnemySkills] + 
                                    ProbabilityModifiers[(int)ProbModifierEnum.Base_Morale] + 
                                    ProbabilityModifiers[(int)ProbModifierEnum.Base_DefensivePlay];
        // Success is kept between 2 percent and the play's MaxSuccessPercent.
        SuccessProportion = Mathf.Clamp(SuccessProportion, 0.02f, MyPlayInstance.Definition.MaxSuccessPercent * 0.01f);

        float CriticalSuccessProportion = criticalSuccessPercentAsDecimal + 
                                            ProbabilityModifiers[(int)ProbModifierEnum.CritSuccess_FriendlySkills] + 
                                            ProbabilityModifiers[(int)ProbModifierEnum.CritSuccess_EnemySkills];
        // Critical success is a share of success rather than of all outcomes; the defensive
        // multiplier scales it before it is clamped to 0 through 1.
        CriticalSuccessProportion = Mathf.Clamp(CriticalSuccessProportion * m_defensivePlayCriticalMultiplier, 0f, 1f);

        float CriticalFailProportion = criticalFailPercentAsDecimal + 
                                        ProbabilityModifiers[(int)ProbModifierEnum.CritFail_FriendlySkills] + 
                                        ProbabilityModifiers[(int)ProbModifierEnum.CritFail_EnemySkills];
        CriticalFailProportion = Mathf.Clamp(CriticalFailProportion * m_defensivePlayCriticalMultiplier, 0f, 1f);

        CalculatePieChartProps(SuccessProportion, CriticalSuccessProportion, CriticalFailProportion);
        // Base proportions use the unmodified definition percentages, except that kicks use the
        // distance-based percent computed above.
        CalculatePieChartBaseProps(successPercentAsDecimal, criticalSuccessPercentAsDecimal, criticalFailPercentAsDecimal);
    }

    public void SetDefensivePlayModifiersAndUpdate(float probPctModifier, float defensivePlayCriticalMultiplier)
    {
        // Stored as given, with no division by 100, unlike AddPercentageModifier.
        ProbabilityModifiers[(int)ProbModifierEnum.Base_DefensivePlay] = probPctModifier;
        m_defensivePlayCriticalMultiplier = defensivePlayCriticalMultiplier;
        // For kicks and punts, UpdateProbabilities then resets all modifiers, including this
        // multiplier.
        UpdateProbabilities();
    }

    private void CalculatePieChartProps(float SuccessProportion, float CriticalSuccessProportion, float CriticalFailProportion)
    {
        // Splits success and failure into critical shares: 0.6 success with 0.2 critical gives
        // 0.12 critical and 0.48 plain; 0.4 failure with 0.25 critical gives 0.1 and 0.3.
        float totalSuccessProp = SuccessProportion;

        CurrentCritSuccessProp = totalSuccessProp * CriticalSuccessProportion;
        CurrentSuccessProp = totalSuccessProp - CurrentCritSuccessProp;

        float totalFailProp = 1f - totalSuccessProp;

        CurrentCritFailProp = totalFailProp * CriticalFailProportion;
        CurrentFailProp = totalFailProp - CurrentCritFailProp;
    }

    public float[] GetPieChartProps()
    {
        // Order is critical fail, fail, success, critical success; a new array is built on each
        // call.
        return new float[] { CurrentCritFailProp, CurrentFailProp, CurrentSuccessProp, CurrentCritSuccessProp };
    }

    /// <summary>
    /// Same split as CalculatePieChartProps, written to the Base fields instead.
    /// </summary>
    private void CalculatePieChartBaseProps(float SuccessProportion, float CriticalSuccessProportion, float CriticalFailProportion)
    {
        float totalSuccessProp = SuccessProportion;

        BaseCritSuccessProp = totalSuccessProp * CriticalSuccessProportion;
        BaseSuccessProp = totalSuccessProp - BaseCritSuccessProp;

        float totalFailProp = 1f - totalSuccessProp;

        BaseCritFailProp = totalFailProp * CriticalFailProportion;
        BaseFailProp = totalFailProp - BaseCritFailProp;
    }

    public float[] GetPieChartPropsForBase()
    {
        return new float[] { BaseCritFailProp, BaseFailProp, BaseSuccessProp, BaseCritSuccessProp };
    }

    private void LoadClash(int clashIndex, AthletePosition offensePosition, AthletePosition defensePosition)
    {
        // The slot object is reused once created; only its athletes are replaced on each load.
        if (ClashArray[clashIndex] == null)
        {
            ClashArray[clashIndex] = new SingleClash();
        }

        ClashArray[clashIndex].OffenseAthlete = MatchFlowManager.Instance.TheTeams[m_teamIndex].GetMatchAthleteByPosition(offensePosition);
        // The defender comes from the other team, so m_teamIndex must be 0 or 1.
        ClashArray[clashIndex].DefenseAthlete = MatchFlowManager.Instance.TheTeams[1 - m_teamIndex].GetMatchAthleteByPosition(defensePosition);
    }

    private void ClearClash(int clashIndex)
    {
        if (ClashArray[clashIndex] == null)
        {
            ClashArray[clashIndex] = new SingleClash();
        }
        ClashArray[clashIndex].OffenseAthlete = null;
        ClashArray[clashIndex].DefenseAthlete = null;
    }

    public void LetAthletesKnowAboutClashes()
    {
        // Only slots with both athletes set are paired, so special teams plays tell no one.
        for (int i = 0; i < 3; ++i)
        {
            if (ClashArray[i].OffenseAthlete != null && ClashArray[i].DefenseAthlete != null) {
                ClashArray[i].OffenseAthlete.SetClashIndex(i);
                ClashArray[i].OffenseAthlete.PushClashOpponent(ClashArray[i].DefenseAthlete);
                ClashArray[i].DefenseAthlete.SetClashIndex(i);
                ClashArray[i].DefenseAthlete.PushClashOpponent(ClashArray[i].OffenseAthlete);
            }
        }
    }

    public void ResolveClashes()
    {
        float probabilityChange = 0f;
        for (int index = 0; index < 3; ++index)
        {
            if (ClashArray[index].OffenseAthlete != null && ClashArray[index].DefenseAthlete != null)
            {
                int testResult = ClashArray[index].OffenseAthlete.CurrentClashValue - ClashArray[index].DefenseAthlete.CurrentClashValue;
                // The second argument rises by 0.2 per slot, giving 0.2, 0.4 and 0.6.
                ClashArray[index].OffenseAthlete.SetClashResultIndicator(testResult, index * 0.2f + 0.2f);
                ClashArray[index].DefenseAthlete.SetClashResultIndicator(-testResult, index * 0.2f + 0.2f);

                // Each win adds the bonus, each loss subtracts it, ties add nothing: with a bonus
                // of 5, two wins and one loss add 5, stored as 0.05.
                if (testResult > 0) {
                    probabilityChange += m_successBonusPerClashWin;
                } else if (testResult < 0) {
                    probabilityChange -= m_successBonusPerClashWin;
                }
            }
        }

        // Adds to the slot rather than setting it, so the clash result builds on whatever the slot
        // holds since the last ResetModifiers.
        AddPercentageModifier(MatchPlayInstance.ProbModifierEnum.Base_Clashes, probabilityChange);
    }

    public void AssignMoraleModifier()
    {
        // Sets rather than adds: a morale difference of 20 with a bonus of 0.5 gives 20 * 0.01 *
        // 0.5 = 0.1.
        float theDifferenceInMorale = MatchFlowManager.Instance.TheTeams[m_teamIndex].GetMoraleLevel() - MatchFlowManager.Instance.TheTeams[1 - m_teamIndex].GetMoraleLevel();
        ProbabilityModifiers[(int)ProbModifierEnum.Base_Morale] = theDifferenceInMorale * 0.01f * m_successBonusPerMoraleDifference;
    }

    public void AssignDistanceModifier()
    {
        float distanceToGoal = MatchFlowManager.Instance.GetDistanceToGoal();
        // Inside 10 yards the penalty grows per yard: 4 yards with a stored 0.02 per yard gives
        // (10 - 4) * -0.02 = -0.12.
        if (distanceToGoal < 10f)
        {
            ProbabilityModifiers[(int)ProbModifierEnum.Base_Distance] = (10f - distanceToGoal) * -m_successPenaltyPerYardUnderTen;
        }
        else
        {
            ProbabilityModifiers[(int)ProbModifierEnum.Base_Distance] = 0f;
        }
    }

    public HighlightSequenceDefinition GetHighlightForResult(PlayResult result, bool scored)
    {
        // Scored plays pick from the score lists, critical success from its own; otherwise success
        // has no highlight, failure uses the sack list, and any other result returns null.
        if (scored == true)
        {
            if (result == PlayResult.CriticalSuccess)
            {
                return MyPlayInstance.Definition.HighlightSequencesCriticalScore.GetRandom();
            }
            return MyPlayInstance.Definition.HighlightSequencesScore.GetRandom();
        }

        switch (result)
        {
            case PlayResult.Success:
                return null;
            case PlayResult.CriticalSuccess:
                return MyPlayInstance.Definition.HighlightSequencesCriticalSuccess.GetRandom();
            case PlayResult.CriticalFailure:
                return MyPlayInstance.Definition.HighlightSequencesCriticalFailure.GetRandom();
            case PlayResult.Failure:
                return MyPlayInstance.Definition.HighlightSequencesSack.GetRandom();
        }
        return null;
    }

    // Formation is currently a string
    public string Formation
    {
        get
        {
            if (MyPlayInstance == null)
            {
                return string.Empty;
            }
            return MyPlayInstance.Definition.FormationDesign;
        }
    }

    private CFPlayer GetOwningPlayer()
    {
        // Team 0 is the user; any other index is this match's opponent.
        if (m_teamIndex == 0) {
            return AppManager.User;
        }
        return AppManager.CurrentMatchMeta.Opponent;
    }

    public float GetAiScore(bool forOffense)
    {
        // Offense gets the coach-adjusted score, otherwise the base score.
        return forOffense ? m_aiScoreModified : m_aiScoreBase;
    }

    public void OverrideAiScore(bool forOffense, float newValue)
    {
        if (forOffense == true) {
            m_aiScoreModified = newValue;
        }
        else {
            m_aiScoreBase = newValue;
        }
    }

    private void SetBothAiScores(float newValue)
    {
        m_aiScoreModified = newValue;
        m_aiScoreBase = newValue;
    }

    private void ClearAiScores()
    {
        m_aiScoreModified = 0f;
        m_aiScoreBase = 0f;
    }

    private string AiScoresString() {
        // Modified score first, then base, for debug output.
        return m_aiScoreModified.ToString() + ":" + m_aiScoreBase.ToString();
    }
}
