/*
 * Defines highlight sequences as ordered segments, each naming two athlete positions and a list of
 * candidate moment ids. MapHighlightMomentsToSequences must run before playback: it resolves each
 * segment's ids against a HighlightMomentDatabase into the runtime HighlightMoments list, from
 * which HighlightManager picks one at random.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HighlightSequenceDatabase", menuName = "College Football/Resources/Highlight Sequence Database")]
public class HighlightSequenceDatabase : Database<HighlightSequenceDefinition> 
{
	public void MapHighlightMomentsToSequences(HighlightMomentDatabase highlightMomentDatabase)
    {
        // Runs over every definition in this database, rebuilding each one's resolved moment
        // lists.
        for (int i = 0; i < m_definitions.Count; i++)
        {
            m_definitions[i].MapHighlightDefinitions(highlightMomentDatabase);
        }
    }
}

[System.Serializable]
public class HighlightSequenceDefinition : DatabaseDefinition
{
    [SerializeField] private string m_name;
    [SerializeField] private List<HighlightSequenceSegment> m_highlightSegments;
    
    public string Name  { get { return m_name; } }
    public List<HighlightSequenceSegment> HighlightSegments { get { return m_highlightSegments; } }
    /// <summary>
    /// Length is the segment count, which HighlightManager uses as the bound for CurrentSegment.
    /// </summary>
    public int Length  { get { return m_highlightSegments.Count; } }

    public void MapHighlightDefinitions(HighlightMomentDatabase highlightMomentDatabase)
    {
		for (int i = 0; i < m_highlightSegments.Count; i++)
        {
			HighlightSequenceSegment highlightSequenceSegment = m_highlightSegments[i];
			// Clearing before refilling lets the mapping run repeatedly without duplicates; a null
			// database leaves every list empty.
			highlightSequenceSegment.HighlightMoments.Clear();

			if (highlightMomentDatabase != null)
			{
				for (int j = 0; j < highlightSequenceSegment.HighlightMomentIds.Count; j++)
				{
					var highlightMomentDefinition = highlightMomentDatabase.GetDefinition(highlightSequenceSegment.HighlightMomentIds[j]);
					if (highlightMomentDefinition != null)
					{
						// Ids are resolved in order and unknown ids are dropped. A repeated id
						// adds the moment twice, so it is picked more often.
						highlightSequenceSegment.HighlightMoments.Add(highlightMomentDefinition);
					}
				}
			}
        }
    }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
    }

	[System.Serializable]
	public class HighlightSequenceSegment
	{
		[SerializeField] [DatabaseDefinitionReference(typeof(HighlightMomentDatabase), "Data/HighlightMomentDatabase")] private List<int> m_highlightMomentIds;
		/// <summary>
		/// Not serialized, so it starts null and is filled only by MapHighlightDefinitions.
		/// </summary>
		private List<HighlightMomentDefinition> m_highlightMoments = null;
		[SerializeField] private AthletePosition m_athleteA = AthletePosition.END;
		[SerializeField] private AthletePosition m_athleteB = AthletePosition.END;

        public List<int> HighlightMomentIds { get { return m_highlightMomentIds; } }
		public List<HighlightMomentDefinition> HighlightMoments 
		{ 
			get
			{
				if(m_highlightMoments == null)
				{
					// Created on first access, so callers always get a list, empty until moments
					// are mapped.
					m_highlightMoments = new List<HighlightMomentDefinition>();
				}
				return m_highlightMoments;
			}
		}

		public AthletePosition AthleteA { get { return m_athleteA; } }
		public AthletePosition AthleteB { get { return m_athleteB; } }
	}
}
