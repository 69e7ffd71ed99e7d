/*
 * Holds one side of a match: ten MatchAthletes, up to twelve play instances, a morale value
 * mirrored onto the match UI bar, and an optional alliance-boost skill. InitialiseTeam and
 * InitialisePlaybook must run before the per-play calls that walk the athletes or the plays. After
 * each play, PostPlayUpdate feeds the latest play resolution into a temporary stats record, for
 * team 0 only. PostMatchTeamUpdate adds the result and score to that record, merges it into the
 * user's monthly and all-time stats, and runs each athlete's post-match update. Much of this reads
 * MatchFlowManager and PlaySelectionSubManager singletons, so they must exist.
 */
using System.Collections.Generic;

public class MatchTeam {
    /// <summary>
    /// The morale bar is fed morale times 0.01, so 100 shows as a full bar of 1.0.
    /// </summary>
    private float m_maximumMorale = 100;
	private int m_teamIndex;
	private AthleteTeam m_athleteTeam;
	private MatchAthlete[] m_athletes;
	private int m_numAthletes;
    public MatchPlayInstance[] ThisTeamsPlays;
    private float m_moraleLevel;
    /// <summary>
    /// Collects this match's stats until PostMatchTeamUpdate merges them into the user's stored
    /// totals.
    /// </summary>
    private UserStatsRecord m_tempStatsRecord = new UserStatsRecord();
    public UserStatsRecord TempStatsRecord {get{return m_tempStatsRecord;}}

    private AllianceBoostDefinition m_allianceBoost = null;
    public AllianceBoostDefinition AllianceBoost {get{return m_allianceBoost;}}
    private int m_allianceBoostLevel = 0;
    public int AllianceBoostLevel {get{return m_allianceBoostLevel;}}
    private MatchAthleteSkill m_AllianceSkill;
    public MatchAthleteSkill AllianceSkill {get{return m_AllianceSkill;}}

    /// <summary>
    /// Always builds exactly ten athletes, taken from the AthleteTeam by index 0 to 9. Resetting
    /// morale to 0 also updates the UI bar.
    /// </summary>
    public void InitialiseTeam(AthleteTeam theTeam, int teamIndex) {
        m_athleteTeam = theTeam;
        m_teamIndex = teamIndex;
        m_numAthletes = 10;
        m_athletes = new MatchAthlete[ m_numAthletes ];
        for(int athleteLoop = 0; athleteLoop < m_numAthletes; athleteLoop++) {
            m_athletes[athleteLoop] = new MatchAthlete();
            m_athletes[athleteLoop].Initialise(theTeam.GetAthlete(athleteLoop), teamIndex);
        }
        SetMoraleLevel(0);
    }

    /// <summary>
    /// A null boost clears only the boost reference; the level and any alliance skill created
    /// earlier are left as they were.
    /// </summary>
    public void SetAllianceBoost(AllianceBoostDefinition whichBoost, int whatLevel) {
        m_allianceBoost = whichBoost;
        if(whichBoost == null) {
            return;
        }
        m_allianceBoostLevel = whatLevel;
        CreateAllianceSkill();
    }
    /// <summary>
    /// Wraps an AthleteSkill built from the boost and level in a MatchAthleteSkill with a null
    /// first argument, tags it with this team's index, and registers it. Each call registers a new
    /// skill.
    /// </summary>
    private void CreateAllianceSkill() {
        if(m_allianceBoost == null) {
            return;
        }
        MelriLor.Core.Log.Debug("CreateAllianceSkill " + m_allianceBoost.DescriptionKey + " " + m_teamIndex);
        AthleteSkill fakeSkill = new AthleteSkill();
        fakeSkill.PopulateFromAllianceBoost(m_allianceBoost, m_allianceBoostLevel);
        m_AllianceSkill = new MatchAthleteSkill(null, fakeSkill);
        m_AllianceSkill.SetAllianceBoostSkill(m_teamIndex);
        MatchSkillManager.Instance.AddSkill(m_AllianceSkill);
    }

	public AthleteTeam		GetAthleteTeam() { return m_athleteTeam;}
    /// <summary>
    /// Indices of 10 or more give null, and callers must not pass a negative index.
    /// </summary>
    public MatchAthlete     GetMatchAthlete(int athleteIndex) {
        if(athleteIndex >= m_numAthletes) {
            return null;
        }
        return m_athletes[ athleteIndex ];
    }
    /// <summary>
    /// Returns the first athlete holding that position, or null if none does.
    /// </summary>
    public MatchAthlete     GetMatchAthleteByPosition(AthletePosition thePosition) {
        for(int i = 0; i < m_numAthletes; i++) {
            if(m_athletes[i].MyAthleteInstance.Position == thePosition) {
                return m_athletes[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Adds only the athletes on the side this team is currently playing. For example, when another
    /// team index is on offence, only this team's defensive positions are added.
    /// </summary>
    public void AddAllActiveMatchAthletesToList(List< MatchAthlete > theList) {
        bool offensive = MatchFlowManager.Instance.GetOffensiveTeamIndex() == m_teamIndex;
        for(int i = 0; i < m_numAthletes; i++) {
            MatchAthlete ma = m_athletes[i];
            if(CFUtilities.IsOffensivePosition(ma.MyAthleteInstance.Position) == offensive) {
                theList.Add(ma);
            }
        }
    }
    public void AddAllPlaysToList(List< MatchPlayInstance > theList) {
        for(int i = 0; i < ThisTeamsPlays.Length; i++) {
            theList.Add(ThisTeamsPlays[i]);
        }
    }

    /// <summary>
    /// A negative offensive team index means no side is active, so the count is 0.
    /// </summary>
    public int NumCurrentlyActiveSkillsOnTeam() {
        int currentTeam = MatchFlowManager.Instance.GetOffensiveTeamIndex();
        if(currentTeam < 0) {
            return 0;
        }
        bool offensive = currentTeam == m_teamIndex;
        int numSkills = 0;
        for(int i = 0; i < m_numAthletes; i++) {
            if(CFUtilities.IsOffensivePosition(m_athletes[i].MyAthleteInstance.Position) == offensive) {
                numSkills += m_athletes[i].NumCurrentlyActiveSkills();
            }
        }
        return numSkills;
    }

    /// <summary>
    /// Plays beyond the cap are dropped and the first twelve are kept in order.
    /// </summary>
    public void InitialisePlaybook(PlayBook thePlaybook) {
        int numPlays = thePlaybook.GetNumPlays();
        if(numPlays > 12) {
            // The playbook log is no larger than 12 entries, so if we find the
            // playbook contains any more, bail to prevent crashing (it is VERY ugly).
            // Ignore plays above a sensible limit
            MelriLor.Core.Log.Error("Playbook has " + numPlays + " entries!\n     Only using first 12.");
            numPlays = 12;
        }
        ThisTeamsPlays = new MatchPlayInstance[numPlays];
        for(int i = 0; i < numPlays; i++) {
            MatchPlayInstance createPlay = new MatchPlayInstance();
            createPlay.SetToPlayInstance(thePlaybook.GetPlay(i), m_teamIndex);
            ThisTeamsPlays[i] = createPlay;
        }
    }
    /// <summary>
    /// Requires InitialisePlaybook first, because ThisTeamsPlays is null until then.
    /// </summary>
    public void ReduceCooldowns(bool toZero) {
        for(int i=0; i < ThisTeamsPlays.Length; i++) {
            MatchPlayInstance currentPlay = ThisTeamsPlays[i];
            currentPlay.ReduceCooldown(toZero);
        }
    }

    public int GetNumRegularPlays() {
        return GetNumPlays(true);
    }

    public int GetNumSpecialPlays() {
        return GetNumPlays(false);
    }

    /// <summary>
    /// Splits plays by IsRegularPlay, so the regular and special counts always add up to
    /// GetNumTotalPlays.
    /// </summary>
    private int GetNumPlays(bool regular) {
        int ret = 0;
        for(int i=0; i < ThisTeamsPlays.Length; i++) {
            MatchPlayInstance currentPlay = ThisTeamsPlays[i];
            if(currentPlay.IsRegularPlay() == regular) {
                ret ++;
            }
        }
        return ret;
    }

    public void PlayBegins() {
        for(int i = 0; i < m_numAthletes; i++) {
            m_athletes[i].PlayBegins();
        }
    }

    /// <summary>
    /// The team's stats are accrued before its athletes are updated.
    /// </summary>
    public void PostPlayUpdate() {
        if(this.m_teamIndex == 0) {
            AutoAccruePlayStyleStat();
        }
        for(int i = 0; i < m_numAthletes; i++) {
            m_athletes[i].PostPlayUpdate();
        }
    }

    /// <summary>
    /// Every figure is filed under the style of the latest play and whether possession team 0 had
    /// the ball. The play adds 1 to its result bucket and 1 to TimesUsed, plus its rounded yardage
    /// when that is positive; for example, 7.6 yards adds 8.
    /// </summary>
    private void AutoAccruePlayStyleStat() {
        AthleteStyle theStyle = PlaySelectionSubManager.Instance.MostRecentPlayResolution.PlayStyle;
        StatsRecordPlayStyle styleBucket = CFUtilities.AthleteStyleToStatsPlayStyle(theStyle);
        StatsFieldForPlay resultBucket = CFUtilities.PlayResultToStatsRecord(PlaySelectionSubManager.Instance.MostRecentPlayResolution.TheResult);
        bool isMyTeam = PlaySelectionSubManager.Instance.MostRecentPlayResolution.PossessionTeam == 0;
        // only a limited run of stats need to be offence specific
        // overall run of stuff
        m_tempStatsRecord.AddValue(isMyTeam, styleBucket, resultBucket, 1);
        // yards. If you had 0 or negative yards gained, could just add the 1 added above
        int yardsHere = UnityEngine.Mathf.RoundToInt(PlaySelectionSubManager.Instance.MostRecentPlayResolution.Yardage);
        if(yardsHere > 0) {
            m_tempStatsRecord.AddValue(isMyTeam, styleBucket, StatsFieldForPlay.Yardage, yardsHere);
        }
        // touchdowns
        int numPointsScored = PlaySelectionSubManager.Instance.MostRecentPlayResolution.NumPointsScored;
        // Points alone are not enough; a touchdown is counted only when the latest scoring state
        // was TouchdownScored.
        if(numPointsScored > 0 && MatchFlowManager.Instance.MostRecentPointsScoredState == MatchFlowManager.MatchState.TouchdownScored) {
            m_tempStatsRecord.AddValue(isMyTeam, styleBucket, StatsFieldForPlay.Touchdowns, 1);
        }
        m_tempStatsRecord.AddValue(isMyTeam, styleBucket, StatsFieldForPlay.TimesUsed, 1);
        // Special teams conversions are excluded, and any points scored mark the conversion a
        // success.
        if(PlaySelectionSubManager.Instance.MostRecentPlayResolution.IsConversionPlay
                && !CFUtilities.IsSpecialTeamsPlay(PlaySelectionSubManager.Instance.MostRecentPlayResolution.PlayStyle)) {
            if(numPointsScored > 0) {
                m_tempStatsRecord.AddValue(isMyTeam, styleBucket, StatsFieldForPlay.ConversionSuccess, 1);
            } else {
                m_tempStatsRecord.AddValue(isMyTeam, styleBucket, StatsFieldForPlay.ConversionFailure, 1);
            }
            // you can win a play towards the end via other means - return type etc
            // and still not win the match - so no possession indicator!
        }
    }
    /// <summary>
    /// Stats are skipped while NufStep is 0 to 7 and against friendly opponents. Any margin that is
    /// not positive counts as a loss, so a 21-21 draw records MatchesLost. The points are stored
    /// rather than added.
    /// </summary>
    public void PostMatchTeamUpdate(int userScore, int opponentScore) {
        if(AppManager.User.NufStep >=0 && AppManager.User.NufStep < 8) {
            return; // excluded
        }
        if(AppManager.CurrentMatchMeta.IsFriendlyOpponent) {
            return; // excluded
        }
        int margin = userScore - opponentScore;
        if(margin > 0) {
            m_tempStatsRecord.AddValue(StatsSpecialField.MatchesWon, 1);
        } else {
            m_tempStatsRecord.AddValue(StatsSpecialField.MatchesLost, 1);
        }

        m_tempStatsRecord.StoreValue(StatsSpecialField.PointsScored, userScore);
        m_tempStatsRecord.StoreValue(StatsSpecialField.PointsLost, opponentScore);

        // store it
        AppManager.User.AutoCheckMonthlyStatsDate();
        AppManager.User.MonthlyStats.AddTempStats(m_tempStatsRecord);
        AppManager.User.AllTimeStats.AddTempStats(m_tempStatsRecord);

        // make them collect cards!
        bool updatedAthletes = false;
        for(int i=0; i < m_numAthletes; i++) {
            // The non-short-circuit |= makes sure every athlete is updated even after one has
            // returned true.
            updatedAthletes |= m_athletes[i].PostMatchUpdate(margin, true);
        }
        // The collection achievement is recorded once per match, however many athletes changed.
        if(updatedAthletes) {
            AppManager.AchievementManager.RecordAthleteCollection();
        }
    }

    public int GetNumTotalPlays() {
        return ThisTeamsPlays.Length;
    }

    /// <summary>
    /// Returns false without changing anything when morale is already at its limit. A gain adds a
    /// flat amount, while a loss removes a proportion of the current level. For example, at 60
    /// morale with a loss proportion of 0.25, 15 is removed, leaving 45.
    /// </summary>
    public bool MoraleGainAuto(bool doGain, bool wasCritical) {
        if(doGain) {
            if(m_moraleLevel >=  m_maximumMorale) {
                return false;
            }
        } else {
            if(m_moraleLevel <=  0) {
                return false;
            }
        }
        float amountToAdd = 0;
        if(doGain) {
            amountToAdd = wasCritical ? AppManager.DatabaseManager.MatchParams.MoraleGainCritSucc : AppManager.DatabaseManager.MatchParams.MoraleGainSuccess;
        } else {
            amountToAdd = - m_moraleLevel * (wasCritical ? AppManager.DatabaseManager.MatchParams.MoraleLossCritFailProportion : AppManager.DatabaseManager.MatchParams.MoraleLossFailureProportion);
        }
        MelriLor.Core.Log.Debug("-----------------------------------------------\n MoraleGainAuto " + amountToAdd);
        AddMoraleLevel(amountToAdd);
        return true;
    }

    public void AddMoraleLevel(float amountToAdd) {
        // The result is clamped to the range 0 to 100, so an overshoot settles exactly at a bound.
        SetMoraleLevel(UnityEngine.Mathf.Clamp(m_moraleLevel + amountToAdd, 0, m_maximumMorale));
    }

    public void SetMoraleLevel(float new_level) {
        m_moraleLevel = new_level;
        MatchFlowManager.Instance.MatchElements.SetMoraleBarLevel(m_teamIndex, m_moraleLevel * 0.01f);
    }

    public float GetMoraleLevel() {
        return m_moraleLevel;
    }
}
