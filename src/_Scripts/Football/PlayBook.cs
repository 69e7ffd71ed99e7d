using System;
using System.Collections.Generic;

/// <summary>
/// The plays a team takes into a match: the regular plays the coach picked (eight for a full
/// playbook) followed by the special-teams plays. A play's index here is its playbook id.
/// </summary>
public class PlayBook
{
    #region Constants
    /// <summary>
    /// The number of regular plays in a full playbook.
    /// </summary>
    public const int NumRegularPlays = 8;
    #endregion Constants

    #region Fields
    private List<PlayInstance> m_plays = new List<PlayInstance>();
    private List<PlayInstance> m_specialPlays = new List<PlayInstance>();
    private bool m_initialised;
    #endregion Fields

    #region Properties
    /// <summary>
    /// True once the playbook has been given its plays.
    /// </summary>
    public bool HasPlaysArrayBeenInitialized
    {
        get { return m_initialised; }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Regular plays and special-teams plays together.
    /// </summary>
    public int GetNumPlays()
    {
        return m_plays.Count + m_specialPlays.Count;
    }

    /// <summary>
    /// The play at a playbook index: the regular plays first, then the special-teams plays.
    /// </summary>
    public PlayInstance GetPlay(int index)
    {
        if (index < 0)
        {
            return null;
        }

        if (index < m_plays.Count)
        {
            return m_plays[index];
        }

        index -= m_plays.Count;
        return index < m_specialPlays.Count ? m_specialPlays[index] : null;
    }

    /// <summary>
    /// The playbook index of a play, or -1 if it is not in the playbook.
    /// </summary>
    public int GetPlayBookIdForInstance(PlayInstance instance)
    {
        if (instance == null)
        {
            return -1;
        }

        for (int i = 0; i < GetNumPlays(); i++)
        {
            if (GetPlay(i) == instance)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Puts a play in place of another regular play.
    /// </summary>
    public void ReplacePlay(PlayInstance oldPlay, PlayInstance newPlay)
    {
        if (newPlay == null)
        {
            return;
        }

        int index = m_plays.IndexOf(oldPlay);
        if (index >= 0)
        {
            m_plays[index] = newPlay;
        }
        else if (m_plays.Count < NumRegularPlays && !m_plays.Contains(newPlay))
        {
            m_plays.Add(newPlay);
        }

        m_initialised = true;
    }

    /// <summary>
    /// Makes the given plays the playbook's regular plays.
    /// </summary>
    public void ReplacePlays(List<PlayInstance> plays)
    {
        m_plays.Clear();
        if (plays != null)
        {
            for (int i = 0; i < plays.Count; i++)
            {
                if (plays[i] != null && plays[i].Definition != null)
                {
                    m_plays.Add(plays[i]);
                }
            }
        }

        m_initialised = true;
    }

    /// <summary>
    /// Sets the special-teams plays that follow the regular ones.
    /// </summary>
    public void SetSpecialPlays(List<PlayInstance> specialPlays)
    {
        m_specialPlays.Clear();
        if (specialPlays != null)
        {
            m_specialPlays.AddRange(specialPlays);
        }
    }

    /// <summary>
    /// Reads the playbook from the server's data (a list of play ids) and takes the plays out of
    /// the team's collection; the collection's special-teams plays follow the regular ones.
    /// </summary>
    public void LoadFromData(IList<object> playIds, PlayCollection collection)
    {
        if (playIds == null || collection == null)
        {
            return;
        }

        List<PlayInstance> plays = new List<PlayInstance>();
        for (int i = 0; i < playIds.Count; i++)
        {
            PlayInstance play = collection.GetPlayById(Convert.ToInt32(playIds[i]), false);
            if (play != null && !plays.Contains(play) && !IsSpecialTeamsPlay(play))
            {
                plays.Add(play);
            }
        }

        ReplacePlays(plays);
        SetSpecialPlays(collection.SpecialPlays);
    }

    /// <summary>
    /// Kicks and the kneel are special-teams plays, which every playbook has apart from its regular plays.
    /// </summary>
    public static bool IsSpecialTeamsPlay(PlayInstance play)
    {
        return play.Definition.IsKickingPlay() || play.Definition.Category == AthleteStyle.Kneel;
    }

    /// <summary>
    /// The definition ids of the regular plays, as the server's data holds the playbook.
    /// </summary>
    public List<object> GetPlayIds()
    {
        List<object> ids = new List<object>();
        for (int i = 0; i < m_plays.Count; i++)
        {
            ids.Add((long)m_plays[i].Definition.Id);
        }
        return ids;
    }
    #endregion Methods
}
