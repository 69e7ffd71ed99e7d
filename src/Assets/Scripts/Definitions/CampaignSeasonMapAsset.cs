/*
 * Holds a campaign season map's sprites and the Bezier path points copied from UI path handles,
 * and looks sprites up by name through a dictionary built lazily on first use. SetPathPoints
 * replaces the stored path, and GetSprite triggers InitializeDB when the lookup is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CampaignSeasonMapPathPoint
{
    /// <summary>
    /// UI position of the point; the two tangents below are stored relative to it.
    /// </summary>
    public Vector2  UIPosXY;
    public Vector2  RelativeInTangentUIXY;
    public Vector2  RelativeOutTangentUIXY;

    public CampaignSeasonMapPathPoint(Vector2 posXY, Vector2 InTangent, Vector2 OutTangent)
    {
        UIPosXY = posXY;
        RelativeInTangentUIXY = InTangent;
        RelativeOutTangentUIXY = OutTangent;
    }
}

[CreateAssetMenu(fileName = "New Season Map Asset", menuName = "College Football/Resources/Campaign Season Map")]
public class CampaignSeasonMapAsset : ScriptableObject 
{
	// Image definitions
    public Sprite mapBackground;
    public Sprite completedBackground;
    public Sprite[] mapDetails;

    public List<CampaignSeasonMapPathPoint>   mapPathPoints;

    private Dictionary<string, Sprite>	m_spriteDB = new Dictionary<string, Sprite>();

    public void	SetPathPoints(UIBezierPathPoint[] points)
    {
        mapPathPoints.Clear();
        for (int i = 0; i < points.Length; ++i)
        {
            // Handle index 2 supplies the position, index 0 the in tangent and index 1 the out
            // tangent.
            mapPathPoints.Add(new CampaignSeasonMapPathPoint(points[i].GetUIPointAtIndex(2), points[i].GetUIPointAtIndex(0), points[i].GetUIPointAtIndex(1)));
        }
    }

    public Sprite GetSprite(string name)
    {
        // Built on first use, or again whenever the dictionary is empty; an unknown name returns
        // null.
        if (m_spriteDB == null || m_spriteDB.Count == 0)
        {
            InitializeDB();
        }

        Sprite tempSprite = null;
        m_spriteDB.TryGetValue(name, out tempSprite);

        return tempSprite;                    
    }

    private void InitializeDB()
    {
        if (m_spriteDB == null)
        {
            m_spriteDB = new Dictionary<string, Sprite>();
        }
        else
        {
            m_spriteDB.Clear();
        }

        for (int i = 0; i < mapDetails.Length; ++i)
        {
            // Keys are sprite names, so names must be unique across mapDetails and mapBackground,
            // since Dictionary.Add throws ArgumentException on a duplicate; completedBackground is
            // not added.
            m_spriteDB.Add(mapDetails[i].name, mapDetails[i]);
        }

        m_spriteDB.Add(mapBackground.name, mapBackground);
    }
}
