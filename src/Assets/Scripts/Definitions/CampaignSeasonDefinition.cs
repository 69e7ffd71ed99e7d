using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A season of campaign mode, as laid out in the CampaignSeasonDatabase asset: its twelve matches
/// and the playoff (bowl) match, the trophies needed to qualify for the playoff, the prestige level
/// that unlocks it, and its map. The map asset comes from the data bundle given to Initialise, or
/// from Resources when the bundle does not hold it.
/// </summary>
[Serializable]
public class CampaignSeasonDefinition : DatabaseDefinition
{
    /// <summary>
    /// The trophy slots of a match, in display order.
    /// </summary>
    public enum TrophyType
    {
        Gold,
        Silver,
        Bronze,
    }

    #region Serialized Fields

    [SerializeField]
    private List<CampaignSeasonMatch> m_matches = new List<CampaignSeasonMatch>();

    [SerializeField]
    private CampaignSeasonMatch m_playoffMatch;

    [SerializeField]
    private int m_cupRequirement;

    [SerializeField]
    private int m_prestigeRequirement;

    [SerializeField]
    private string m_playoffNameKey;

    [SerializeField, ResourceReference(typeof(CampaignSeasonMapAsset), "Assets/Data/Campaign/")]
    private string m_mapAsset;

    #endregion

    #region Private Data

    [NonSerialized]
    private CampaignSeasonMapAsset m_loadedMapAsset;

    [NonSerialized]
    private bool m_initialised;

    #endregion

    #region Properties

    /// <summary>
    /// The season's regular matches, in order.
    /// </summary>
    public List<CampaignSeasonMatch> Matches
    {
        get { return m_matches; }
    }

    /// <summary>
    /// The playoff (bowl) match that ends the season.
    /// </summary>
    public CampaignSeasonMatch PlayoffMatch
    {
        get { return m_playoffMatch; }
    }

    /// <summary>
    /// Trophies needed over the season's matches to qualify for the playoff match.
    /// </summary>
    public int CupRequirement
    {
        get { return m_cupRequirement; }
    }

    /// <summary>
    /// Prestige level the player needs to play the season.
    /// </summary>
    public int PrestigeRequirement
    {
        get { return m_prestigeRequirement; }
    }

    /// <summary>
    /// Localisation key of the playoff (bowl) name.
    /// </summary>
    public string PlayoffNameKey
    {
        get { return m_playoffNameKey; }
    }

    /// <summary>
    /// The season's map; loaded from Resources if the season was not initialised from a bundle.
    /// </summary>
    public CampaignSeasonMapAsset MapAsset
    {
        get
        {
            if (m_loadedMapAsset == null && !string.IsNullOrEmpty(m_mapAsset))
            {
                m_loadedMapAsset = Resources.Load<CampaignSeasonMapAsset>(m_mapAsset);
            }
            return m_loadedMapAsset;
        }
    }

    /// <summary>
    /// True once Initialise has looked up the season's map.
    /// </summary>
    public bool Initialised
    {
        get { return m_initialised; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Looks up the season's map in the data bundle, falling back on Resources.
    /// </summary>
    public void Initialise(AssetBundle bundle)
    {
        m_loadedMapAsset = null;
        if (bundle != null && !string.IsNullOrEmpty(m_mapAsset))
        {
            m_loadedMapAsset = bundle.LoadAsset<CampaignSeasonMapAsset>(System.IO.Path.GetFileNameWithoutExtension(m_mapAsset));
        }
        if (m_loadedMapAsset == null && !string.IsNullOrEmpty(m_mapAsset))
        {
            m_loadedMapAsset = Resources.Load<CampaignSeasonMapAsset>(m_mapAsset);
        }
        m_initialised = true;
    }

    /// <summary>
    /// The trophy slots shown for a match on which the given number of trophies was earned.
    /// </summary>
    public static List<TrophyType> GetTrophiesForCount(int trophiesEarned)
    {
        List<TrophyType> trophies = new List<TrophyType>();
        TrophyType[] slots = (TrophyType[])Enum.GetValues(typeof(TrophyType));
        for (int i = 0; i < slots.Length && i < trophiesEarned; ++i)
        {
            trophies.Add(slots[i]);
        }
        return trophies;
    }

    /// <summary>
    /// Seasons are only authored in the CampaignSeasonDatabase asset, never sent by the server.
    /// </summary>
    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        throw new NotSupportedException();
    }

    #endregion
}
