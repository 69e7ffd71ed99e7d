using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the stats information about the play.
/// </summary>
public class PlayStats
{
    /// <summary>
    /// Team Play Style based on the PlayCategory definition.
    /// We will rate the plays based on this "formation".
    /// </summary>
    public enum TeamPlayStyle { IR = 0, OR = 1, SP = 2, LP = 3 };

    /// <summary>
    /// Wrapper for accessing all contributors as a single entity.
    /// </summary>
    private struct PlayStatContributor
    {
        public AthleteInstance Contributor { get; set; }
        public float Contribution { get; set; }
        
    }

    private PlayInstance m_playInstance;

    /// <summary>
    /// This stat basically represents "how" often this is used
    /// and how "effective" is the player in this specific "formation".
    /// </summary>
    private float m_totalContributorsStatValue;

    /// <summary>
    /// Access via a wrapper methods.
    /// </summary>
    private List<PlayStatContributor> m_contributorsList = new List<PlayStatContributor>();

    /// <summary>
    /// Gets the total play style stat val.
    /// </summary>
    /// <value>The total stat value.</value>
    public float TotalStatVal { get { return m_totalContributorsStatValue; } }

    /// <summary>
    /// Gets the play style.
    /// </summary>
    /// <value>The play style.</value>
    public TeamPlayStyle PlayStyle { get; private set; }

    /// <summary>
    /// Gets the total contributors.
    /// </summary>
    /// <value>The total contributors.</value>
    public int TotalContributors { get { return m_contributorsList.Count; } }

    /// <summary>
    /// Gets or sets the play instance.
    /// </summary>
    /// <value>The play instance.</value>
    public PlayInstance PlayInstance { get { return m_playInstance; } set { m_playInstance = value; ResetStats(); } }

    private void ResetStats()
    {
        m_contributorsList.Clear();
        m_totalContributorsStatValue = 0f;

        SetPlayStyle();
    }

    private void SetPlayStyle()
    {
        if(m_playInstance == null)
        {
            return;
        }
        else if(m_playInstance.Definition.Category == AthleteStyle.InsideRun)
        {
            PlayStyle = TeamPlayStyle.IR;
        }
        else if (m_playInstance.Definition.Category == AthleteStyle.OutsideRun)
        {
            PlayStyle = TeamPlayStyle.OR;
        }
        else if (m_playInstance.Definition.Category == AthleteStyle.ShortPass)
        {
            PlayStyle = TeamPlayStyle.SP;
        }
        else if (m_playInstance.Definition.Category == AthleteStyle.LongPass)
        {
            PlayStyle = TeamPlayStyle.LP;
        }
    }

    /// <summary>
    /// Adds the athlete contributor.
    /// </summary>
    /// <param name="athlete">Athlete.</param>
    /// <param name="contribution">Contribution.</param>
    public void AddAthleteContributor(AthleteInstance athlete, float contribution)
    {
        m_contributorsList.Add(new PlayStatContributor() { Contributor = athlete, Contribution = contribution });
        m_totalContributorsStatValue += contribution;
    }

    /// <summary>
    /// Gets the contribution percent.
    /// </summary>
    /// <returns>The contribution percent.</returns>
    /// <param name="contributorIdx">Contributor index.</param>
    public float GetContributionPercent(int contributorIdx)
    {
        return m_contributorsList[contributorIdx].Contribution / m_totalContributorsStatValue;
    }

    /// <summary>
    /// Gets the contributor position.
    /// </summary>
    /// <returns>The contributor position.</returns>
    /// <param name="contributorIdx">Contributor index.</param>
    public AthletePosition GetContributorPosition(int contributorIdx)
    {
        return m_contributorsList[contributorIdx].Contributor.Definition.Position;
    }

    /// <summary>
    /// Determines whether a play instance contains a specific attacker position.
    /// </summary>
    /// <returns><c>true</c> if the specified play instance has position; otherwise, <c>false</c>.</returns>
    /// <param name="play">Play.</param>
    /// <param name="position">Position.</param>
    public static bool PlayInstanceContainsAttackerPosition(PlayInstance play, AthletePosition position)
    {
        PlayDefinition def = play.Definition;
        return (position == def.OffensiveAthlete1 || position == def.OffensiveAthlete2 || position == def.OffensiveAthlete3);
    }

}
