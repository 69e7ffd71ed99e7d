/*
 * Rates a team's offensive and defensive athletes against an eight-play playbook.
 * TeamAndPlaysRatingManager.UpdateTeamStats first binds the playbook's plays to PlayStats objects.
 * It then wraps each athlete in a stats object that copies its four style values. Offensive
 * athletes also scan the shared PlayStats list, record which plays involve their position, and
 * register themselves as contributors on those plays. From all of this the manager derives the
 * largest single style value, the largest play contribution total and one global rating; every
 * object is kept and refilled in place on later updates.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

public class AthleteStats
{
    protected AthleteInstance m_athlete;

    //0,1,2,3 -> InsideRun, OutsideRun, ShortPass, LongPass
    protected int[] m_stats = new int[4];

    public AthleteInstance Athlete { get { return m_athlete; } }
    /// <summary>
    /// Largest of the four style values; for example 70, 85, 60 and 90 give 90.
    /// </summary>
    public int MaxStatValue
    {
        get
        {
            return Mathf.Max(m_stats[0], Mathf.Max(m_stats[1], Mathf.Max(m_stats[2], m_stats[3])));
        }
    }

    /// <summary>
    /// The base version ignores playStats and only stores the athlete and copies its values, so it
    /// must run before anything reads m_stats.
    /// </summary>
    public virtual void SetAthleteInstance(AthleteInstance athlete, ref List<PlayStats> playStats)
    {
        m_athlete = athlete;
        SetStatsValues();
    }
    public int GetStatValue(PlayStats.TeamPlayStyle style)
    {
        // Indexes m_stats directly with the enum's integer value, so the value must fall within
        // 0..3 or the array access throws.
        return m_stats[(int)style];
    }
    public virtual float GetAveragedStatValue()
    {
        // Plain mean of the four values; 70, 85, 60 and 90 give 76.25.
        return 0.25f * (float)(m_stats[(int)PlayStats.TeamPlayStyle.IR] + m_stats[(int)PlayStats.TeamPlayStyle.OR] + m_stats[(int)PlayStats.TeamPlayStyle.SP] + m_stats[(int)PlayStats.TeamPlayStyle.LP]);
    }

    /// <summary>
    /// Copies the values at call time, so later changes to the athlete are not seen until
    /// SetAthleteInstance runs again.
    /// </summary>
    protected void SetStatsValues()
    {
        m_stats[0] = m_athlete.InsideRun;
        m_stats[1] = m_athlete.OutsideRun;
        m_stats[2] = m_athlete.ShortPass;
        m_stats[3] = m_athlete.LongPass;
    }
}

/// <summary>
/// Attacker athlete stats.
/// </summary>
public class AttackerAthleteStats : AthleteStats
{
    /// <summary>
    /// Maps a style index 0..3 to the positions, in the playStats list, of plays that use this
    /// athlete's position in that style.
    /// </summary>
    private Dictionary<int, List<int> > m_playsMap = new Dictionary<int, List<int>>();

    //this stat basically represents how often is he "used" in the specific offensive team
    //and how "efefctive" is he in the situations he is "used".
    public float TotalUsageRating { get; private set; }

    public int TotalPlaysUsingAthlete { get; private set; }

    /// <summary>
    /// The base call comes first so m_stats is filled before its values are handed to plays as
    /// contributions. InitializeMap then empties the old indices, so repeated updates do not
    /// accumulate.
    /// </summary>
    public override void SetAthleteInstance(AthleteInstance athlete, ref List<PlayStats> playStats)
    {
        base.SetAthleteInstance(athlete, ref playStats);
        InitializeMap();

        for (int i = 0; i < playStats.Count; ++i)
        {
            PlayInstance play = playStats[i].PlayInstance;
            // A play that does not involve this position, or whose category matches none of the
            // four styles, is neither counted nor contributed to.
            if (PlayStats.PlayInstanceContainsAttackerPosition(play, m_athlete.Position) )
            {
                //IR
                if (play.Definition.Category == AthleteStyle.InsideRun)
                {
                    m_playsMap[(int)PlayStats.TeamPlayStyle.IR].Add(i);
                    playStats[i].AddAthleteContributor(m_athlete, (float)m_stats[(int)PlayStats.TeamPlayStyle.IR]);
                }
                //OR
                else if (play.Definition.Category == AthleteStyle.OutsideRun)
                {
                    m_playsMap[(int)PlayStats.TeamPlayStyle.OR].Add(i);
                    playStats[i].AddAthleteContributor(m_athlete, (float)m_stats[(int)PlayStats.TeamPlayStyle.OR]);
                }
                //SP
                else if (play.Definition.Category == AthleteStyle.ShortPass)
                {
                    m_playsMap[(int)PlayStats.TeamPlayStyle.SP].Add(i);
                    playStats[i].AddAthleteContributor(m_athlete, (float)m_stats[(int)PlayStats.TeamPlayStyle.SP]);
                }
                //LP
                else if (play.Definition.Category == AthleteStyle.LongPass)
                {
                    m_playsMap[(int)PlayStats.TeamPlayStyle.LP].Add(i);
                    playStats[i].AddAthleteContributor(m_athlete, (float)m_stats[(int)PlayStats.TeamPlayStyle.LP]);
                }
            }
        }

        // Usage is the sum of each style value times the number of plays in that style. For
        // example, an inside-run value of 80 in 2 plays plus a short-pass value of 60 in 1 play
        // gives 220 over 3 plays.
        TotalPlaysUsingAthlete = 0;
        TotalUsageRating = 0f;
        for(int iter = 0; iter < 4; ++iter)
        {
            int totalPlaysForType = m_playsMap[iter].Count;
            if (totalPlaysForType > 0)
            {
                TotalUsageRating += m_stats[iter] * totalPlaysForType;
                TotalPlaysUsingAthlete += totalPlaysForType;
            }
        }
    }

    public override float GetAveragedStatValue()
    {
        // Scales the raw usage total, not a per-play mean: 220 gives 220 / 24 * 5, about 45.8. The
        // result is zero when no play uses the athlete.
        return (TotalPlaysUsingAthlete == 0) ? 0 : TotalUsageRating / 24 * 5;
    }


    /// <summary>
    /// Allocates the four lists on first use and afterwards only clears them, so the same list
    /// instances live as long as this object.
    /// </summary>
    private void InitializeMap()
    {
        if (m_playsMap.Count == 0)
        {
            for (int i = 0; i < 4; ++i)
            {
                m_playsMap[i] = new List<int>();
            }
        }
        else
        {
            for (int i = 0; i < 4; ++i)
            {
                m_playsMap[i].Clear();
            }
        }
    }
    public int GetPlayCountForStyle(PlayStats.TeamPlayStyle style)
    {
        return m_playsMap[(int)style].Count;
    }

    /// <summary>
    /// Returns the internal list itself, so the caller sees it cleared and refilled on the next
    /// SetAthleteInstance and must not modify it.
    /// </summary>
    public void GetPlayIndicesForStyle(PlayStats.TeamPlayStyle style, out List<int> playsIdxs)
    {
        playsIdxs = m_playsMap[(int)style];
    }

}
/// <summary>
/// Team and plays rating manager.
/// </summary>
public class TeamAndPlaysRatingManager
{
    /// <summary>
    /// 8 Playbook Play Stats
    /// </summary>
    private List<PlayStats> m_playbookStats = new List<PlayStats>();

    /// <summary>
    /// 11 teams attackers (offensive athletes)
    /// </summary>
    private List<AttackerAthleteStats> m_attackersStats = new List<AttackerAthleteStats>();

    /// <summary>
    /// 11 teams defenders (defensive athletes)
    /// </summary>
    private List<AthleteStats> m_defendersStats = new List<AthleteStats>();

    #region VALUES WE NEED FOR DIFFERENT LAYOUTS

    /// <summary>
    /// Gets the max play total contribution stat. (meaning the play "relationship" between contributors)
    /// </summary>
    /// <value>The max play total contribution stat.</value>
    public float MaxPlayTotalContributionStat { get; private set; }

    /// <summary>
    /// Gets the max any style stat among team athletes.
    /// </summary>
    /// <value>The max any stylecstat among team athletes.</value>
    public int MaxAnyStyleStatAmongTeamAthletes { get; private set; }
    #endregion

    /// <summary>
    /// Gets the team and plays global rating.
    /// </summary>
    /// <value>The team and plays global rating.</value>
    public float TeamAndPlaysGlobalRating { get; private set; }


    public PlayStats GetPlayStats(int idx)
    {
        return m_playbookStats[idx];
    }

    public AttackerAthleteStats GetAttackerStats(int idx)
    {
        return m_attackersStats[idx];
    }

    public AthleteStats GetDefenderStats(int idx)
    {
        return m_defendersStats[idx];
    }

    /// <summary>
    /// Creates eight new PlayStats only when the count is not already eight; otherwise it keeps the
    /// existing objects and only rebinds their PlayInstance. A missing play is logged and stored as
    /// null, which keeps list indices aligned with playbook slots.
    /// </summary>
    private void InitializePlaybookStats(PlayBook userPlays)
    {
        if (m_playbookStats.Count != 8)
        {
            m_playbookStats.Clear();
            for (int i = 0; i < 8; ++i)
            {
                m_playbookStats.Add(new PlayStats());

                PlayInstance play = userPlays.GetPlay(i);
                if(play == null)
                {
                    Log.Debug("Playbook missing play {0}",i);
                }
                m_playbookStats[i].PlayInstance = play;
            }
        }
        else
        {
            for (int i = 0; i < 8; ++i)
            {
                
                PlayInstance play = userPlays.GetPlay(i);
                if (play == null)
                {
                    Log.Debug("Playbook missing play {0}", i);
                }
                m_playbookStats[i].PlayInstance = play;
            }
        }
    }

    /// <summary>
    /// Rebuilds a wrapper list only when the athlete count has changed; otherwise it reuses the
    /// wrappers in order. Offensive wrappers register contributions on m_playbookStats, so the
    /// playbook must already be bound.
    /// </summary>
    private void InitializeTeamStats( AthleteTeam userTeam )
    {
        AthleteInstance[] attackers = userTeam.Attackers;
        if (attackers.Length != m_attackersStats.Count)
        {
            m_attackersStats.Clear();
            for (int i = 0; i < attackers.Length; ++i)
            {
                m_attackersStats.Add(new AttackerAthleteStats());
                m_attackersStats[i].SetAthleteInstance(attackers[i], ref m_playbookStats);
            }
        }
        else
        {
            for (int i = 0; i < attackers.Length; ++i)
            {
                m_attackersStats[i].SetAthleteInstance(attackers[i], ref m_playbookStats);
            }
        }

        AthleteInstance[] defenders = userTeam.Defenders;
        if (defenders.Length != m_defendersStats.Count)
        {
            m_defendersStats.Clear();
            for (int i = 0; i < defenders.Length; ++i)
            {
                m_defendersStats.Add(new AthleteStats());
                m_defendersStats[i].SetAthleteInstance(defenders[i], ref m_playbookStats);
            }
        }
        else
        {
            for (int i = 0; i < defenders.Length; ++i)
            {
                m_defendersStats[i].SetAthleteInstance(defenders[i], ref m_playbookStats);
            }
        }
    }

    private void ComputeMaxPlayTotalContributionStat()
    {
        // Starts from zero, so the result is zero for an empty list and never below zero.
        MaxPlayTotalContributionStat = 0f;
        for (int i = 0; i < m_playbookStats.Count; ++i)
        {
            MaxPlayTotalContributionStat = Mathf.Max(MaxPlayTotalContributionStat, m_playbookStats[i].TotalStatVal);
        }
    }

    private void ComputeMaxAnyStyleStatForAllTeamAthletes()
    {
        // Takes one maximum across both offensive and defensive athletes, starting from zero.
        MaxAnyStyleStatAmongTeamAthletes = 0;
        for (int i = 0; i < m_attackersStats.Count; ++i)
        {
            MaxAnyStyleStatAmongTeamAthletes = Mathf.Max(MaxAnyStyleStatAmongTeamAthletes, m_attackersStats[i].MaxStatValue);
        }

        for (int i = 0; i < m_defendersStats.Count; ++i)
        {
            MaxAnyStyleStatAmongTeamAthletes = Mathf.Max(MaxAnyStyleStatAmongTeamAthletes, m_defendersStats[i].MaxStatValue);
        }
    }

    /// <summary>
    /// Computes the global rating value.
    /// </summary>
    private void ComputeGlobalRatingValue()
    {
        // The defensive side is the mean, over defenders, of each defender's four-style mean.
        float avgDefenderStats = 0f;
        for (int i = 0; i < m_defendersStats.Count; ++i)
        {
            avgDefenderStats += m_defendersStats[i].GetAveragedStatValue();
        }
        avgDefenderStats /= m_defendersStats.Count;


        // The offensive side is summed usage divided by summed play count, a play-weighted mean of
        // style values rather than each athlete's GetAveragedStatValue. For example, 220 over 3
        // plays gives about 73.3.
        float avgAttackerStats = 0f;
        int totalPlaysUsedByAttackers = 0;
        for (int i = 0; i < m_attackersStats.Count; ++i)
        {
             avgAttackerStats += m_attackersStats[i].TotalUsageRating;
             totalPlaysUsedByAttackers += m_attackersStats[i].TotalPlaysUsingAthlete;
        }
        avgAttackerStats /= totalPlaysUsedByAttackers;

        // Equal weighting of both sides; 73.3 and 70 give about 71.7.
        TeamAndPlaysGlobalRating = 0.5f * (avgAttackerStats + avgDefenderStats);
    }

    /// <summary>
    /// Returns without touching any value unless the playbook has at least eight plays in an
    /// initialised array and the team is initialised with a QB, so earlier results stay in place.
    /// </summary>
    public void UpdateTeamStats(CFPlayer player)
    {
        PlayBook pb = player.PlayBook;
        if (pb == null || !pb.HasPlaysArrayBeenInitialized || pb.GetNumPlays() < 8)
        {
            return;
        }

        AthleteTeam t = player.Team;
        if(t == null || !t.Initialised || t.GetAthlete(AthletePosition.QB) == null)
        {
            return;
        }

        // Order matters: plays are bound before athletes register on them, and the maxima and
        // global rating read what those two steps fill.
        InitializePlaybookStats(pb);
        InitializeTeamStats(t);
        ComputeMaxAnyStyleStatForAllTeamAthletes();
        ComputeMaxPlayTotalContributionStat();
        ComputeGlobalRatingValue();
    }
}
