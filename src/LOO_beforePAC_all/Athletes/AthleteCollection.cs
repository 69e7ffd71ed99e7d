/*
 * Keeps the player's athletes as AthleteInstance objects, each built from a definition record and
 * an appearance record looked up by the same definition id. Athletes can be rebuilt from
 * serialised dictionaries, deep-copied from another collection, upserted one at a time by
 * SyncAthlete, or created in debug mode. Two sets of ids are tracked on top of the list: athletes
 * seen on the selection screen and legends already seen. Each set is persisted as a compact JSON
 * array of ids in tracking storage. For the user's own collection, loading starts a coroutine that
 * restores or initialises the seen flags once tracking is ready. Dream completion is found by
 * calling UpdateBeforeMatchDreamCompletion before a match and UpdateAfterMatchDreamCompletion
 * after it.
 */
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;
using System;
using System.Collections.Generic;

public class AthleteCollection 
{
    /// <summary>
    /// m_serializedSeenAthletesIds is initialised at its declaration, so every collection starts
    /// with all four containers empty and non-null.
    /// </summary>
    public AthleteCollection()
    {
        m_athletes = new List<AthleteInstance>();
        m_seenLegends = new List<int>();
        m_dreamCompletedAthletes = new List<AthleteInstance>();
    }

    //================================================================

    public static readonly string SeenAthletesStorageKey = "s:a";
    public static readonly string SeenLegendsStorageKey = "s:l";

    //================================================================

    public void DebugLoad()
    {
        // Treats each index from 0 to Count-1 as a definition id, and adds athletes without
        // clearing the list, so a second call creates duplicates; DebugCreateAthlete makes the
        // whole loop a no-op outside DebugMode.
        AthleteDatabase database = AppManager.DatabaseManager.AthleteDatabase;

        if (database == null)
        {
            Log.Debug("AthleteCollection: DebugLoad bailing! Database not yet loaded!");
            return;
        }

        int numRecords = database.Count;

        for (int i = 0; i < numRecords; i++)
        {
            // Level 1 and evo level 0; the default xp of 0 is forwarded positionally into
            // CreateAthlete's dreamProgress parameter.
            DebugCreateAthlete(i, 1, 0);
        }
    }

    /// <summary>
    /// Entries that are not dictionaries, have no integer "id", or name an unknown definition are
    /// skipped; unlike CreateAthlete, a missing appearance does not stop an athlete being added.
    /// </summary>
    public void LoadFromData(IList<object> data)
    {
        if (data == null)
        {
            return;
        }

        AthleteDatabase definitionDatabase = AppManager.DatabaseManager.AthleteDatabase;
        AthleteAppearanceDatabase apperanceDatabase = AppManager.DatabaseManager.AthleteAppearanceDatabase;

        if (definitionDatabase == null || apperanceDatabase == null)
        {
            return;
        }

        // Clearing only after both null checks means a load that bails out leaves the previous
        // athletes in place.
        m_athletes.Clear();

        for (int i = 0; i < data.Count; i++)
        {
            IDictionary<string, object> athleteData = data[i] as IDictionary<string, object>;
            int definitionId;
            if (Helpers.TryGetTypedValue(athleteData, "id", out definitionId))
            {
                AthleteDefinition definition = definitionDatabase[definitionId];
                AthleteAppearance appearance = apperanceDatabase[definitionId];

                if (definition != null)
                {
                    AthleteInstance newAthlete = new AthleteInstance();
                    newAthlete.Initialise(definition, appearance);

                    newAthlete.LoadFromData(athleteData);

                    m_athletes.Add(newAthlete);

                    // This only matches if m_seenLegends was already filled, which happens when
                    // LoadSeenLegends runs while the athlete list is still empty and stores every
                    // id it is given.
                    if(newAthlete.IsLegend && m_seenLegends.Contains(definitionId))
                    {
                        newAthlete.SeenLegend = true;
                    }
                }
            }
        }

        // Only the collection owned by the current user restores seen flags, so copies made with
        // CopyFrom never touch tracking storage.
        if(AppManager.User.AthleteCollection == this)
        {
            AppManager.Instance.StartCoroutine(InitialiseOrLoadSeenAthletesRoutine());
        }
    }

    /// <summary>
    /// Deep copies each athlete through AthleteInstance.CopyFrom; the seen-legend ids, seen-athlete
    /// ids and dream-completed list are not copied.
    /// </summary>
    public void CopyFrom(AthleteCollection other)
    {
        m_athletes.Clear();

        for (int i = 0; i < other.Count; i++)
        {
            AthleteInstance athlete = new AthleteInstance();
            athlete.CopyFrom(other.m_athletes[i]);
            m_athletes.Add(athlete);
        }
    }

    //================================================================

    public int Count
    {
        get
        {
            return m_athletes.Count;
        }
    }

    /// <summary>
    /// Returns false for an empty collection.
    /// </summary>
    public bool HasUnseenAthleteOnSelectionScene
    {
        get
        {
            for(int i = 0;i < m_athletes.Count;++i)
            {
                if(m_athletes[i].SeenOnAthleteSelection == false)
                {
                    return true;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// Stops at the first athlete that can evolve or become a legend; false when empty.
    /// </summary>
    public bool HasAthleteReadyForEvoOrLegend
    {
        get
        {
            for (int i = 0; i < m_athletes.Count; ++i)
            {
                if (m_athletes[i].CanEvolve() || m_athletes[i].CanMakeLegend())
                {
                    return true;
                }
            }

            return false;
        }
    }
    
    public bool HasAthleteReadyForLegend
    {
        get
        {
            for (int i = 0; i < m_athletes.Count; ++i)
            {
                if (m_athletes[i].CanMakeLegend())
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A legend counts as new until its SeenLegend flag is set, either from stored ids or by other
    /// code.
    /// </summary>
    public bool HasNewLegend
    {
        get
        {
            for (int i = 0; i < m_athletes.Count; ++i)
            {
                if (m_athletes[i].IsLegend && !m_athletes[i].SeenLegend)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy; each UpdateAfterMatchDreamCompletion call clears and
    /// refills it, so a held reference sees the new contents.
    /// </summary>
    public List<AthleteInstance> DreamCompletedAthletes
    {
        get
        {
            return m_dreamCompletedAthletes;
        }
    }

    //================================================================

    public AthleteInstance GetAthlete(int index)
    {
        // Out-of-range indexes give null instead of throwing.
        if(index >= 0 && index < m_athletes.Count)
        {
            return m_athletes[index];
        }
        
        return null;
    }

    public AthleteInstance GetRandomAthleteForPosition(AthletePosition thePosition)
    {
        // A negative index selects the random branch of GetIndexedAthleteForPosition.
        return GetIndexedAthleteForPosition(thePosition, -1);
    }

    public AthleteInstance GetIndexedAthleteForPosition(AthletePosition thePosition, int athleteIndex)
    {
        // Only the first 20 matching athletes, in list order, are gathered, so later matches can
        // never be returned.
        AthleteInstance[] filteredAthletes = new AthleteInstance[20];

        int numFound = 0;
        for (int i = 0; i < m_athletes.Count && numFound < filteredAthletes.Length; i++)
        {
            if (m_athletes[i].Position == thePosition)
            {
                filteredAthletes[numFound] = m_athletes[i];
                numFound++;
            }
        }

        if (numFound == 0)
        {
            return null;
        }

        if (athleteIndex < 0)
        {
            // Unity's integer Random.Range excludes the upper bound, giving an index from 0 to
            // numFound-1.
            return filteredAthletes[UnityEngine.Random.Range(0, numFound)];
        }
        else
        {
           // The index wraps around the matches: with 3 matches, index 7 gives 7 % 3 = 1, the
           // second match.
           return filteredAthletes[athleteIndex % numFound];
        }

    }

    /// <summary>
    /// Linear scan that returns the first athlete whose definition id matches, or null.
    /// </summary>
    public AthleteInstance GetAthleteById(int id)
    {
        for (int i = 0; i < m_athletes.Count; i++)
        {
            if (m_athletes[i].Definition.Id == id)
            {
                return m_athletes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, so results from repeated calls accumulate;
    /// the default idToIgnore of -1 excludes nothing unless some definition uses -1.
    /// </summary>
    public void GetAthletesByPosition(ref List<AthleteInstance> athleteList, AthletePosition position, int idToIgnore = -1)
    {
        for (int i = 0; i < m_athletes.Count; i++)
        {
            AthleteDefinition athleteDefinition = m_athletes[i].Definition;
            if (athleteDefinition.Position == position && athleteDefinition.Id != idToIgnore)
            {
                athleteList.Add(m_athletes[i]);
            }
        }
    }
    
    /// <summary>
    /// With fitnessFilter set, only athletes not yet seen on the selection screen are counted.
    /// </summary>
    public int CountAthletesOfPosition(AthletePosition position, bool fitnessFilter = false)
    {
        int count = 0;
        for (int i = 0; i < m_athletes.Count; i++)
        {
            if(m_athletes[i].Definition.Position == position)
            {
                if(fitnessFilter && m_athletes[i].SeenOnAthleteSelection)
                {
                    continue;
                }

                count++;
            }
        }

        return count;
    }

    public int CountAthletesOfPositionThatCanEvoOrLegend(AthletePosition position)
    {
        int count = 0;
        for (int i = 0; i < m_athletes.Count; i++)
        {
            if (m_athletes[i].Definition.Position == position)
            {
                if (m_athletes[i].CanEvolve() || m_athletes[i].CanMakeLegend())
                {
                    count++;
                }
            }
        }

        return count;
    }
    
    public int CountAthletesOfPositionThatCanLegend(AthletePosition position)
    {
        int count = 0;
        for (int i = 0; i < m_athletes.Count; i++)
        {
            if (m_athletes[i].Definition.Position == position)
            {
                if (m_athletes[i].CanMakeLegend())
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// The xp argument lands in CreateAthlete's float dreamProgress parameter, because the
    /// arguments are passed by position.
    /// </summary>
    public void DebugCreateAthlete(int definitionId, int level = 1, int evoLevel = 1, int xp = 0)
    {
        if (!AppManager.Instance.DebugMode)
        {
            return;
        }

        CreateAthlete(definitionId, level, evoLevel, xp);
    }

    /// <summary>
    /// Adds nothing when either the definition or the appearance is missing, and does not check
    /// whether an athlete with this id already exists.
    /// </summary>
    private void CreateAthlete(int definitionId, int level = 1, int evoLevel = 1, float dreamProgress = 0f, bool isLegend = false, int numDupes = 1)
    {
        AthleteDatabase definitionDatabase = AppManager.DatabaseManager.AthleteDatabase;
        AthleteAppearanceDatabase apperanceDatabase = AppManager.DatabaseManager.AthleteAppearanceDatabase;

        if(definitionDatabase == null || apperanceDatabase == null)
        {
            return;
        }

        AthleteDefinition definition = definitionDatabase[definitionId];
        AthleteAppearance appearance = apperanceDatabase[definitionId];

        if (definition != null && appearance != null)
        {
            AthleteInstance newAthlete = new AthleteInstance();
            newAthlete.Initialise(definition, appearance, level, evoLevel, dreamProgress, isLegend, numDupes);

            m_athletes.Add(newAthlete);
        }
    }

    /// <summary>
    /// Upserts by definition id. An existing instance is reinitialised in place, so references held
    /// elsewhere stay valid. A null appearance is accepted. Returns null when a database is missing
    /// or the id is unknown.
    /// </summary>
    public AthleteInstance SyncAthlete(int definitionId, int level, int evoLevel, float dreamProgress, bool isLegend, int numDupes)
    {
        AthleteDatabase definitionDatabase = AppManager.DatabaseManager.AthleteDatabase;
        AthleteAppearanceDatabase apperanceDatabase = AppManager.DatabaseManager.AthleteAppearanceDatabase;

        if(definitionDatabase == null || apperanceDatabase == null)
        {
            return null;
        }

        AthleteDefinition definition = definitionDatabase[definitionId];
        AthleteAppearance appearance = apperanceDatabase[definitionId];

        if(definition == null)
        {
            return null;
        }

        AthleteInstance existingAthlete = GetAthleteById(definitionId);

        if(existingAthlete == null)
        {
            existingAthlete = new AthleteInstance();
            // The empty instance is appended first and filled by the Initialise call below.
            m_athletes.Add(existingAthlete);
        }

        // Must be computed before Initialise overwrites the legend state. Example: an existing
        // non-legend synced with isLegend true gives true, while an athlete that is already a
        // legend gives false.
        bool wasLegend = isLegend && !existingAthlete.IsLegend;

        existingAthlete.Initialise(definition, appearance, level, evoLevel, dreamProgress, isLegend, numDupes);

        // Legend bonuses are recalculated only when a non-legend becomes a legend in the user's
        // own collection.
        if(wasLegend && AppManager.User.AthleteCollection == this)
        {
            AppManager.User.UpdateLegendBonuses();
        }

        return existingAthlete;
    }

    /// <summary>
    /// JSON numbers come back as boxed objects, hence Convert.ToInt32. Matching owned athletes are
    /// flagged SeenLegend in either mode.
    /// </summary>
    public void LoadSeenLegends(string data)
    {
        if(string.IsNullOrEmpty(data))
        {
            return;
        }

        List<object> seenLegendIds = JSON.Deserialise(data) as List<object>;
        if (seenLegendIds != null)
        {
            // In initialise mode every stored id is kept, owned or not, so a later LoadFromData
            // can flag legends. Otherwise only ids of owned athletes are added.
            bool initialiseSeenLegends = m_seenLegends.Count == 0 || m_athletes.Count == 0;

            for (int i = 0; i < seenLegendIds.Count; i++)
            {
                int id = Convert.ToInt32(seenLegendIds[i]);

                if(initialiseSeenLegends)
                {
                    m_seenLegends.Add(id);
                }

                AthleteInstance athlete = GetAthleteById(id);

                if (athlete != null)
                {
                    athlete.SeenLegend = true;

                    if (!initialiseSeenLegends)
                    {
                        m_seenLegends.Add(id);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Snapshots which athletes had already completed their dream, so the after-match pass can tell
    /// new completions from old ones.
    /// </summary>
    public void UpdateBeforeMatchDreamCompletion()
    {
        for (int i = 0; i < m_athletes.Count; i++)
        {
            var athlete = m_athletes[i];
            athlete.DreamCompleteBeforeMatch = athlete.DreamProgressProportion >= 1.0f;
        }
    }

    /// <summary>
    /// Lists only athletes that crossed the threshold during the match. For example, 0.9 before and
    /// 1.0 after is listed, while 1.0 before is not.
    /// </summary>
    public void UpdateAfterMatchDreamCompletion()
    {
        m_dreamCompletedAthletes.Clear();

        for (int i = 0; i < m_athletes.Count; i++)
        {
            var athlete = m_athletes[i];
            if (!athlete.DreamCompleteBeforeMatch && athlete.DreamProgressProportion >= 1.0f)
            {
                m_dreamCompletedAthletes.Add(athlete);
            }
        }
    }
    
    public int GetLegendCount()
    {
        int legendCount = 0;

        for (int i = 0; i < m_athletes.Count; i++)
        {
            var athlete = m_athletes[i];

            if (athlete.IsLegend)
            {
                legendCount++;
            }
        }

        return legendCount;
    }

    /// <summary>
    /// Merges the in-memory seen flags into the two id sets. Each array is rewritten to storage
    /// only when its set grew, so calls that change nothing cost no writes.
    /// </summary>
    public void UpdateSeenAthletes()
    {
        int numSeenAthletesBeforeUpdate = m_serializedSeenAthletesIds.Count;
        for (int i = 0; i < m_athletes.Count; i++)
        {
            AthleteInstance athlete = m_athletes[i];

            if (athlete.SeenOnAthleteSelection == true && !m_serializedSeenAthletesIds.ContainsKey(athlete.Definition.Id))
            {
                // The dictionary maps each id to itself and acts as a set for fast duplicate
                // checks.
                m_serializedSeenAthletesIds.Add(athlete.Definition.Id, athlete.Definition.Id);
            }
        }

        if (numSeenAthletesBeforeUpdate != m_serializedSeenAthletesIds.Count)
        {
            List<int> seenAthleteIds = new List<int>();

            foreach (System.Collections.Generic.KeyValuePair<int, int> kvp in m_serializedSeenAthletesIds)
            {
                seenAthleteIds.Add(kvp.Value);
            }

            // Ids are written in dictionary enumeration order.
            string seenAthletesData = JSON.Serialise(seenAthleteIds, prettyPrint: false);

            AppManager.TrackingManager.Storage.SetString(SeenAthletesStorageKey, seenAthletesData);
        }

        int numSeenLegendsBeforeUpdate = m_seenLegends.Count;
        for (int i = 0; i < m_athletes.Count; i++)
        {
            AthleteInstance athlete = m_athletes[i];

            if (athlete.SeenLegend == true && !m_seenLegends.Contains(athlete.Definition.Id))
            {
                m_seenLegends.Add(athlete.Definition.Id);
            }
        }

        if (numSeenLegendsBeforeUpdate != m_seenLegends.Count)
        {

            // Writes the whole list, including any ids kept for legends that are not owned.
            string seenLegendsData = JSON.Serialise(m_seenLegends, prettyPrint: false);
            AppManager.TrackingManager.Storage.SetString(SeenLegendsStorageKey, seenLegendsData);
        }
    }
    
    /// <summary>
    /// Looks athletes up by id, so instances from another collection, such as a copy, set the flag
    /// on this collection's own instances; ids not owned here are ignored.
    /// </summary>
    public void SetToSeen(List<AthleteInstance> athletes)
    {
        for (int i = 0; i < athletes.Count; i++)
        {
            AthleteInstance definiteAthlete = GetAthleteById(athletes[i].Definition.Id);

            if (definiteAthlete != null)
            {
                definiteAthlete.SetToSeenOnAthleteSelection();
            }
        }
        
        UpdateSeenAthletes();
    }

    /// <summary>
    /// Marks every owned athlete as seen and persists the result.
    /// </summary>
    private void InitialiseSeenAthletes()
    {
        for (int i = 0; i < m_athletes.Count; i++)
        {
            AthleteInstance athlete = m_athletes[i];
            athlete.SetToSeenOnAthleteSelection();
        }

        UpdateSeenAthletes();
    }
    
    /// <summary>
    /// Stored ids for athletes not currently owned are dropped and not kept in the set, so the next
    /// write omits them.
    /// </summary>
    private void LoadSeenAthletes(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        List<object> serializedData = JSON.Deserialise(data) as List<object>;
        if (serializedData != null)
        {
            for (int i = 0; i < serializedData.Count; ++i)
            {
                int athleteId = Convert.ToInt32(serializedData[i]);
                AthleteInstance athlete = GetAthleteById(athleteId);
                if (athlete != null)
                {
                    athlete.SetToSeenOnAthleteSelection();

                    if (!m_serializedSeenAthletesIds.ContainsKey(athlete.Definition.Id))
                    {
                        m_serializedSeenAthletesIds.Add(athlete.Definition.Id, athlete.Definition.Id);
                    }
                }
            }
        }
    }
    
    private System.Collections.IEnumerator InitialiseOrLoadSeenAthletesRoutine()
    {
        // Storage is read and written below, so the routine waits for tracking to report it is
        // initialised.
        yield return new WaitUntil(()=> { return AppManager.TrackingManager.Initialised; });
        
        // A missing key reads as 0, which also takes the initialise branch.
        int numLaunches = AppManager.TrackingManager.Storage.GetInt("a:ns", 0);

        if (numLaunches <= 1)
        {
            InitialiseSeenAthletes();
        }
        else
        {
            string seenAthletesData = AppManager.TrackingManager.Storage.GetString(SeenAthletesStorageKey);
            LoadSeenAthletes(seenAthletesData);
        }

        // Persists whatever the chosen branch changed; the write is skipped if the id set did not
        // grow.
        UpdateSeenAthletes();
    }

    //================================================================

    private List<AthleteInstance> m_athletes;
    /// <summary>
    /// May contain ids of athletes that are not owned, kept when LoadSeenLegends ran in initialise
    /// mode.
    /// </summary>
    private List<int> m_seenLegends;
    private Dictionary<int,int> m_serializedSeenAthletesIds = new Dictionary<int,int>();
    /// <summary>
    /// Filled only by UpdateAfterMatchDreamCompletion and exposed directly by
    /// DreamCompletedAthletes.
    /// </summary>
    private List<AthleteInstance> m_dreamCompletedAthletes;
}
