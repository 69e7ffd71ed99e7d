/*
 * Keeps one athlete per position in m_athletes, mirrored into five-slot attacker and defender
 * arrays split at the MLB position. Every insertion goes through InsertAthlete, which writes by
 * the athlete's Position, so a later insert for the same position overwrites the earlier one.
 * Loading, copying and refreshing all resolve athletes by definition id against an
 * AthleteCollection, so the slots point at that collection's instances.
 */
using System.Collections.Generic;

using UnityEngine;

public class AthleteTeam
{
    //================================================================

    private const int NumAthletesInEachTeam = 5;

    public AthleteTeam()
    {
        // One slot per position value; the attacking and defending halves are also stored
        // separately below.
        m_athletes = new AthleteInstance[(int)AthletePosition.Count];
        m_attackers = new AthleteInstance[NumAthletesInEachTeam];
        m_defenders = new AthleteInstance[NumAthletesInEachTeam];
    }

    //================================================================

    public AthleteInstance[] Athletes
    {
        get
        {
            return m_athletes;
        }
    }
    
    public AthleteInstance[] Attackers
    {
        get
        {
            return m_attackers;
        }
    }
    
    public AthleteInstance[] Defenders
    {
        get
        {
            return m_defenders;
        }
    }

    /// <summary>
    /// True only when every position slot is filled; a freshly built team is not initialised.
    /// </summary>
    public bool Initialised
    {
        get
        {
            for (int i = 0; i < m_athletes.Length; i++)
            {
                if (m_athletes[i] == null)
                {
                    return false;
                }
            }

            return true;
        }
    }


    //================================================================

    public AthleteInstance GetAthlete(AthletePosition position)
    {
        return GetAthlete((int)position);
    }

    /// <summary>
    /// Out-of-range indices return null rather than throwing.
    /// </summary>
    public AthleteInstance GetAthlete(int index)
    {
        if (index < 0 || index >= m_athletes.Length)
        {
            return null;
        }

        return m_athletes[index];
    }

    /// <summary>
    /// Fills each of the ten named positions with a random athlete from the collection. When the
    /// collection has none for a position, the null is ignored and that slot stays as it was.
    /// </summary>
    public void DebugLoad(AthleteCollection collection)
    {
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.QB));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.RB));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.WR));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.TE));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.C));

        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.MLB));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.OLB));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.CB));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.S));
        InsertAthlete(collection.GetRandomAthleteForPosition(AthletePosition.DT));
    }

    /// <summary>
    /// The new athlete overwrites whatever occupies its position slot, and then team resources are
    /// preloaded again.
    /// </summary>
    public void ReplaceAthlete(AthleteInstance oldAthlete, AthleteInstance newAthlete)
    {
        InsertAthlete(newAthlete);

        AppManager.AthleteFactory.PreloadTeamResources(false);
    }

    public void LoadFromData(IList<object> data, AthleteCollection athleteCollection)
    {
        if (data == null)
        {
            return;
        }

        for (int i = 0; i < data.Count; i++)
        {
            // Ids arrive as boxed 64-bit integers, and unboxing straight to int would throw, hence
            // the double cast.
            int definitionId = (int)(long)data[i];

            AthleteInstance athlete = athleteCollection.GetAthleteById(definitionId);
            if (athlete != null)
            {
                InsertAthlete(athlete);
            }
        }
    }

    public void CopyFrom(AthleteTeam other, AthleteCollection collection)
    {
        for (int i = 0; i < other.m_athletes.Length; i++)
        {
            if (other.m_athletes[i] != null)
            {
                // Looks up the same definition in the target collection; if it is absent there,
                // InsertAthlete ignores the null and this team's slot keeps its previous athlete.
                InsertAthlete(collection.GetAthleteById(other.m_athletes[i].Definition.Id));
            }
        }
    }

    /// <summary>
    /// Athletes with no definition are ignored. Positions below MLB go to the same index in
    /// m_attackers, and the rest are shifted down by MLB, so an MLB lands in m_defenders[0].
    /// </summary>
    public void InsertAthlete(AthleteInstance athlete)
    {
        if(athlete != null && athlete.Definition != null)
        {
            m_athletes[(int)athlete.Position] = athlete;

            if ((int)athlete.Position < (int)AthletePosition.MLB)
            {
                m_attackers[(int)athlete.Position] = athlete;
            }
            else
            {
                m_defenders[(int)athlete.Position - (int)AthletePosition.MLB] = athlete;
            }
        }
    }

    /// <summary>
    /// Re-points every filled slot at the matching instance in the given collection, or in the
    /// user's collection by default, so the team reflects current athlete state; slots with no
    /// match keep their old instance.
    /// </summary>
    public void Refresh(AthleteCollection collection = null)
    {
        if(collection == null)
        {
            collection = AppManager.User.AthleteCollection;
        }

        for (int i = 0; i < m_athletes.Length; i++)
        {
            if (m_athletes[i] != null)
            {
                InsertAthlete(collection.GetAthleteById(m_athletes[i].Definition.Id));
            }
        }
    }

    //================================================================

    AthleteInstance[] m_athletes;
    AthleteInstance[] m_attackers;
    AthleteInstance[] m_defenders;
}
