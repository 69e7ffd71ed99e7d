/*
 * Tracks the player's daily bracket tournament as a 16-slot team list, where index 0 is left null
 * for the user and index 1 holds the current opponent, plus the bracket number, current round, end
 * time and a continue flag. State comes either from a server payload through LoadFromData or, in
 * debug mode, from GenerateOpponents and CreateOpponents, which draw random teams from the team
 * database. StartNewTournament is a coroutine that first asks CanStartNewTournament, which in turn
 * relies on the server-time countdown in TimeToNextTournament. The read-only properties derive the
 * running state, current opponent and user rank from these same fields.
 */
using System.Collections;
using System.Collections.Generic;
using CF.Configuration;
using CF.Online;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using UnityEngine;

// here there be dragons
public class DailyBracketManager
{
    #region Initializing
    
    /// <summary>
    /// Fifteen opponents plus the user fill 16 slots, which is why the list capacity and the rank
    /// arithmetic below use 16.
    /// </summary>
    private const int NumTeamsInTournamentExclUser = 15;
    /// <summary>
    /// Four knockout rounds take 16 entrants down to one (16, 8, 4, 2, 1).
    /// </summary>
    public const int NumRoundsInTournament = 4;

    // Team setup
    private List<CFOpponent> m_dailyBracketTeams;
    /// <summary>
    /// IsTournamentRunning treats any value of NumRoundsInTournament or more as finished.
    /// </summary>
    private int m_dailyBracketCurrentMatch; // Stablised at 0-3
    /// <summary>
    /// StartNewTournament uses this plus one as the next bracket, and
    /// DailyBracketTeamDatabase.GenerateOpponent uses it as its default strength.
    /// </summary>
    private int m_currentBracketTournament; // 0 - whatever. -1 implies uninitialised/no current tournament
    /// <summary>
    /// Absolute end time in the same units as the time service's raw server time;
    /// TimeToNextTournament subtracts one from the other.
    /// </summary>
    private int m_dailyBracketEndTime;
    private bool m_canContinue;

    private int m_retryCount; //A count of the number of times a network request has been retried.

    /// <summary>
    /// Set only by StartNewTournament, and left at its previous value when the start conditions are
    /// not met, because the coroutine then does nothing.
    /// </summary>
    public bool StartTournamentSuccessfull { get; private set; }
    public int RetryCount { get { return m_retryCount; } set { m_retryCount = value; } }

    // Constructor
    public DailyBracketManager()
    {
        // Capacity 16 matches the user slot plus the fifteen opponents.
        m_dailyBracketTeams = new List<CFOpponent>(16);
    }

    /// <summary>
    /// The caller must run this as a coroutine; when CanStartNewTournament refuses, it ends without
    /// yielding and changes nothing. Outside debug mode it only sends the start request through a
    /// retrying handler and records whether it succeeded, without touching the team list here. In
    /// debug mode it builds the bracket locally and marks it continuable.
    /// </summary>
    public IEnumerator StartNewTournament()
    {
        if (CanStartNewTournament())
        {
            // Next bracket number, e.g. 0 after the uninitialised -1; it feeds both local
            // generation and the funnel event.
            int bracket = m_currentBracketTournament + 1;

            if (!AppManager.Instance.DebugMode)
            {
                var request = new StartDailyBracketRequest();
                var requestHandler = new AutoRetryRequestHandler(request);
                yield return requestHandler.Run();
                StartTournamentSuccessfull = requestHandler.IsSuccessful;
            }
            else
            {
                GenerateOpponents(bracket);
                m_canContinue = true;
                StartTournamentSuccessfull = true;
            }

            // Tracking runs after either branch, including when the network request failed.
            AppManager.TrackingManager.Storage.SetInt("db:nws", 0);
            AppManager.TrackingManager.LogBracketFunnel(bracket);
        }
    }

    /// <summary>
    /// Order matters: a running tournament blocks a new one even in debug mode, and debug mode then
    /// skips the timer check.
    /// </summary>
    private bool CanStartNewTournament()
    {
        if (IsTournamentRunning)
        {
            return false;
        }

        if (AppManager.Instance.DebugMode)
        {
            return true;
        }

        // Only a negative countdown, meaning the stored end time has passed, allows a start; -1 is
        // also what TimeToNextTournament returns without a time service, so exactly -1 is refused.
        int timeToNextTournament = TimeToNextTournament;
        if (timeToNextTournament != -1)
        {
            if (timeToNextTournament < 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fields absent from the payload keep their current values, since each read is a try-get. The
    /// opponents list, when present, replaces the whole team list before current_opponent is
    /// applied to slot 1, so these steps must stay in this order.
    /// </summary>
    public void LoadFromData(IDictionary<string, object> data)
    {
        CFUtilities.TryGetNumericValue(data, "end_time", ref m_dailyBracketEndTime);
        CFUtilities.TryGetNumericValue(data, "bracket", ref m_currentBracketTournament);
        CFUtilities.TryGetNumericValue(data, "round", ref m_dailyBracketCurrentMatch);
        Helpers.TryGetTypedValue(data, "can_continue", out m_canContinue);

        List<object> opponents;
        if (Helpers.TryGetTypedValue(data, "opponents", out opponents))
        {
            LoadTournamentTeams(opponents);
        }

        Dictionary<string, object> currentOpponent;
        // Needs slot 1 to exist; with only the user's null slot the current_opponent entry is
        // ignored.
        if (m_dailyBracketTeams.Count > 1 && Helpers.TryGetTypedValue(data, "current_opponent", out currentOpponent))
        {
            m_dailyBracketTeams[1].LoadFromDictionary(currentOpponent, false);
            if (!m_dailyBracketTeams[1].Team.Initialised) // Means this is a skirmish team
            {
                AthleteTeam theirTeam = m_dailyBracketTeams[1].Team;
                AthleteTeam myTeam = AppManager.User.Team;

                // The opponent is filled with copies of the user's own athletes at indices 0 to 9,
                // so the user plays a mirror of their squad.
                for (int j = 0; j < 10; j++)
                {
                    AthleteInstance tempInstance = new AthleteInstance();
                    tempInstance.CopyFrom(myTeam.Athletes[j]);
                    theirTeam.InsertAthlete(tempInstance);
                }
            }
        }
    }


    /// <summary>
    /// Slot 0 becomes the null placeholder for the user, then one CFOpponent is added per
    /// dictionary entry in payload order; entries of any other type are skipped, so the list can be
    /// shorter than the payload.
    /// </summary>
    public void LoadTournamentTeams(List<object> opponents)
    {
        m_dailyBracketTeams.Clear();
        m_dailyBracketTeams.Add(null);

        for (int i = 0; i < opponents.Count; ++i)
        {
            Dictionary<string, object> dict = opponents[i] as Dictionary<string, object>;
            if (dict != null)
            {
                CFOpponent teamObject = new CFOpponent();
                teamObject.LoadFromDictionary(dict, false);
                m_dailyBracketTeams.Add(teamObject);
            }
        }
    }

    // Generate a daily bracket of teams
    private void GenerateOpponents(int bracket)
    {
        // Picks up to fifteen distinct schools at random. Each database index is drawn at most
        // once because it is removed from candidateIndices, so the loop ends when fifteen teams
        // are found or candidates run out; null definitions and teams whose SchoolId is already
        // taken are discarded.
        DailyBracketTeamDatabase teamDatabase = AppManager.DatabaseManager.DailyBracketTeamDatabase;

        int[] oppTeamIds = new int[NumTeamsInTournamentExclUser];
        List<DailyBracketTeamDefinition> teams = new List<DailyBracketTeamDefinition>();

        List<int> candidateIndices = new List<int>();
        for (int c = 0; c < teamDatabase.Count; ++c)
        {
            candidateIndices.Add(c);
        }

        while ((teams.Count < NumTeamsInTournamentExclUser) && (candidateIndices.Count > 0))
        {
            // Select a random team
            int pick = UnityEngine.Random.Range(0, candidateIndices.Count);
            int randomIndex = candidateIndices[pick];
            candidateIndices.RemoveAt(pick);
            DailyBracketTeamDefinition newTeam = teamDatabase[randomIndex];

            // Can't have a team twice so check it's not already in there
            if (newTeam != null && teams.Find(t => t.SchoolId == newTeam.SchoolId) == null)
            {
                teams.Add(newTeam);
            }
        }

        // Unfilled slots become -1, e.g. a database yielding 12 distinct schools leaves entries 12
        // to 14 as -1, which CreateOpponents turns into null entries.
        for (int i = 0; i < NumTeamsInTournamentExclUser; ++i)
        {
            oppTeamIds[i] = i < teams.Count ? teams[i].Id : -1;
        }

        CreateOpponents(oppTeamIds);
    }

    /// <summary>
    /// Without the database the existing list is left untouched. Otherwise slot 0 is the user's
    /// null and each id adds an entry: null for -1, a generated opponent otherwise, with failed
    /// generations dropped rather than kept as null.
    /// </summary>
    private void CreateOpponents(int[] opponentTeamIds)
    {
        DailyBracketTeamDatabase db = AppManager.DatabaseManager.DailyBracketTeamDatabase;
        if (db == null)
        {
            return;
        }

        m_dailyBracketTeams.Clear();
        m_dailyBracketTeams.Add(null);

        for (int i = 0; i < opponentTeamIds.Length; ++i)
        {
            if (opponentTeamIds[i] == -1)
            {
                m_dailyBracketTeams.Add(null);
            }
            else
            {
                CFOpponent opponent = db.GenerateOpponent(opponentTeamIds[i]);
                if (opponent != null)
                {
                    m_dailyBracketTeams.Add(opponent);
                }
            }
        }

        // SortByIdsAscending puts null entries ahead of real opponents, so index 0 stays null and
        // real opponents follow in ascending ID order.
        m_dailyBracketTeams.Sort(new System.Comparison<CFOpponent>(SortByIdsAscending));
    }

    /// <summary>
    /// A null left operand sorts first, then a null right operand sorts after a non-null left one;
    /// two non-null opponents compare by ID.
    /// </summary>
    public int SortByIdsAscending(CFOpponent opponent1, CFOpponent opponent2)
    {
        if (opponent1 == null)
        {
            return -1;
        }
        else if (opponent2 == null)
        {
            return 1;
        }

        return opponent1.ID.CompareTo(opponent2.ID);
    }

    #endregion

    public bool IsTournamentRunning
    {
        // Running requires a bracket number, at least one slot besides the user's, fewer than four
        // completed rounds and a true continue flag; clearing that flag ends the tournament
        // whatever the round.
        get { return m_currentBracketTournament != -1 && (m_dailyBracketTeams.Count > 1) && CurrentRound < NumRoundsInTournament && m_canContinue; }
    }

    public int CurrentRound
    {
        get { return m_dailyBracketCurrentMatch; }
    }

    public int CurrentBracketTournament
    {
        get { return m_currentBracketTournament; }
    }
    public List<CFOpponent> BracketTeams
    {
        get { return m_dailyBracketTeams; }
    }

    public int TimeToNextTournament
    {
        get {
            TimeService timeSvc = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
            if (timeSvc != null)
            {
                // Positive while the end time lies ahead of server time and negative once it has
                // passed, e.g. end 1000 and server time 1200 give -200.
                return (int)(m_dailyBracketEndTime - timeSvc.ComputedCurrentServerTimeRaw);
            }
            return -1;
        }
    }

    public CFOpponent CurrentOpponent
    {
        get
        {
            // Slot 1 is the current opponent because slot 0 is the user's placeholder.
            if (m_dailyBracketTeams.Count >= 2)
            {
                return m_dailyBracketTeams[1];
            }
            return null;
        }
    }

    public int UserRank
    {
        get
        {
            // While the user can continue they are reported as rank 1.
            if(m_canContinue)
            {
                return 1;
            }
            else
            {
                int availableRanks = 16;
                if(m_dailyBracketCurrentMatch == 0)
                {
                    return availableRanks; // First round - you get bottom 16
                }
                // Rank halves with each round reached: round 1 gives 16 / 2 = 8, round 2 gives 4,
                // round 3 gives 2; round 0 is handled above, which also avoids dividing by zero.
                return availableRanks / (2 * m_dailyBracketCurrentMatch); 
            }
        }
    }
    
    public bool CanContinue { get { return m_canContinue; } }
}
