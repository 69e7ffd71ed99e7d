using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;

/// <summary>
/// The plays a user owns (recruited and practised), with their level and knowledge, and the
/// special-teams plays (kneel, punt, field goal, extra point) that every team has, owned or not.
/// Keeps which plays the user has not seen yet.
/// </summary>
public class PlayCollection
{
    #region Constants
    public static readonly string SeenPlaysStorageKey = "s:p";
    #endregion Constants

    #region Fields
    private List<PlayInstance> m_plays = new List<PlayInstance>();
    private List<PlayInstance> m_specialPlays = new List<PlayInstance>();
    private List<int> m_seenPlayIds = new List<int>();
    #endregion Fields

    #region Properties
    /// <summary>
    /// The number of owned plays.
    /// </summary>
    public int Count
    {
        get { return m_plays.Count; }
    }

    /// <summary>
    /// The owned plays that the user has not looked at yet.
    /// </summary>
    public int NewCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < m_plays.Count; i++)
            {
                if (m_plays[i].IsNew)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public bool HasNew
    {
        get { return NewCount > 0; }
    }

    /// <summary>
    /// One play of each special-teams style, from the play database.
    /// </summary>
    public List<PlayInstance> SpecialPlays
    {
        get { return m_specialPlays; }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Reads the owned plays from the server's data: a list of { "id", "level", "knowledge" }.
    /// </summary>
    public void LoadFromData(IList<object> data, bool trackSeenPlays)
    {
        PlayDatabase database = AppManager.DatabaseManager.PlayDatabase;
        if (data == null || database == null)
        {
            return;
        }

        m_plays.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            IDictionary<string, object> playData = data[i] as IDictionary<string, object>;
            int definitionId;
            if (playData == null || !Helpers.TryGetTypedValue(playData, "id", out definitionId))
            {
                continue;
            }

            PlayDefinition definition = database[definitionId];
            if (definition == null)
            {
                continue;
            }

            int level = 1;
            int knowledge = 0;
            CFUtilities.TryGetNumericValue(playData, "level", ref level);
            CFUtilities.TryGetNumericValue(playData, "knowledge", ref knowledge);

            PlayInstance play = new PlayInstance();
            play.Initialise(definition, level, knowledge);
            if (m_seenPlayIds.Contains(definitionId))
            {
                play.IsNew = false;
            }
            m_plays.Add(play);
        }

        LoadSpecialPlays(database);

        if (trackSeenPlays)
        {
            AppManager.Instance.StartCoroutine(InitialiseOrLoadSeenPlaysRoutine());
        }
    }

    public PlayInstance GetPlay(int index)
    {
        if (index >= 0 && index < m_plays.Count)
        {
            return m_plays[index];
        }

        return null;
    }

    /// <summary>
    /// The play with a definition id, among the owned plays (and the special-teams plays if asked).
    /// </summary>
    public PlayInstance GetPlayById(int id, bool includeSpecialPlays)
    {
        for (int i = 0; i < m_plays.Count; i++)
        {
            if (m_plays[i].Definition.Id == id)
            {
                return m_plays[i];
            }
        }

        if (includeSpecialPlays)
        {
            for (int i = 0; i < m_specialPlays.Count; i++)
            {
                if (m_specialPlays[i].Definition.Id == id)
                {
                    return m_specialPlays[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Adds or updates an owned play from the server's answer (a recruit, a training).
    /// </summary>
    public PlayInstance SyncPlay(int definitionId, int level, int knowledge)
    {
        PlayInstance play = GetPlayById(definitionId, false);
        if (play == null)
        {
            PlayDefinition definition = AppManager.DatabaseManager.PlayDatabase[definitionId];
            if (definition == null)
            {
                return null;
            }

            play = new PlayInstance();
            play.Initialise(definition, level, knowledge);
            m_plays.Add(play);
            return play;
        }

        play.SetLevel(level);
        play.SetKnowlege(knowledge);
        return play;
    }

    /// <summary>
    /// The plays that the user has looked at are no longer new; remembers them on the device.
    /// </summary>
    public void UpdateSeenPlays()
    {
        int numSeenBefore = m_seenPlayIds.Count;
        for (int i = 0; i < m_plays.Count; i++)
        {
            PlayInstance play = m_plays[i];
            if (play.Seen)
            {
                play.IsNew = false;
                if (!m_seenPlayIds.Contains(play.Definition.Id))
                {
                    m_seenPlayIds.Add(play.Definition.Id);
                }
            }
        }

        if (numSeenBefore != m_seenPlayIds.Count && AppManager.TrackingManager != null && AppManager.TrackingManager.Initialised)
        {
            AppManager.TrackingManager.Storage.SetString(SeenPlaysStorageKey, JSON.Serialise(m_seenPlayIds, prettyPrint: false));
        }
    }

    private void LoadSpecialPlays(PlayDatabase database)
    {
        m_specialPlays.Clear();
        AthleteStyle[] specialStyles = { AthleteStyle.Kneel, AthleteStyle.Punt, AthleteStyle.FieldGoal, AthleteStyle.OnePointKick };
        for (int s = 0; s < specialStyles.Length; s++)
        {
            foreach (PlayDefinition definition in database)
            {
                if (definition.Category == specialStyles[s])
                {
                    PlayInstance play = GetPlayById(definition.Id, false);
                    if (play == null)
                    {
                        play = new PlayInstance();
                        play.Initialise(definition, 1);
                        play.IsNew = false;
                    }
                    m_specialPlays.Add(play);
                    break;
                }
            }
        }
    }

    private void LoadSeenPlays(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        List<object> ids = JSON.Deserialise(data) as List<object>;
        if (ids == null)
        {
            return;
        }

        for (int i = 0; i < ids.Count; i++)
        {
            int id = Convert.ToInt32(ids[i]);
            if (!m_seenPlayIds.Contains(id))
            {
                m_seenPlayIds.Add(id);
            }

            PlayInstance play = GetPlayById(id, false);
            if (play != null)
            {
                play.IsNew = false;
            }
        }
    }

    private IEnumerator InitialiseOrLoadSeenPlaysRoutine()
    {
        yield return new WaitUntil(() => { return AppManager.TrackingManager != null && AppManager.TrackingManager.Initialised; });

        // On the first launch every play the user starts with counts as seen
        int numLaunches = AppManager.TrackingManager.Storage.GetInt("a:ns", 0);
        if (numLaunches <= 1)
        {
            for (int i = 0; i < m_plays.Count; i++)
            {
                m_plays[i].Seen = true;
            }
        }
        else
        {
            LoadSeenPlays(AppManager.TrackingManager.Storage.GetString(SeenPlaysStorageKey));
        }

        UpdateSeenPlays();
    }
    #endregion Methods
}
