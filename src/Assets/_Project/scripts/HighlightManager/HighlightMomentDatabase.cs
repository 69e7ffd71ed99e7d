/*
 * Defines data for a single highlight moment: the pose animations for two athletes, the parent
 * animation played by HighlightManager, and the effects its animation events can spawn. Effect
 * prefabs are referenced by resource path and loaded at runtime into a non-serialized field.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HighlightMomentDatabase", menuName = "College Football/Resources/Highlight Moment Database")]
public class HighlightMomentDatabase : Database<HighlightMomentDefinition>
{
}

[System.Serializable]
public class HighlightMomentDefinition : DatabaseDefinition
{
    [Tooltip("Reference Name")] 
    [SerializeField] private string m_name;
    [Tooltip("HL Pose Animation to play on Athlete A")]
    [SerializeField] private string m_athlete01Animation;
    [Tooltip("HL Pose Animation to play on Athlete B")]
    [SerializeField] private string m_athlete02Animation;
    [Tooltip("Moment Animation to play on Highlight Manager")]
    [SerializeField] private string m_parentAnimation;
    [Tooltip("Effects that can be spawned from Parent Animation")]
    [SerializeField] private AnimEffectData[] m_effects;

    public string Name  { get { return m_name; } }
    public string AthleteAAnimation { get { return m_athlete01Animation; } }
    public string AthleteBAnimation { get { return m_athlete02Animation; } }
    public string ParentAnimation { get { return m_parentAnimation; } }
    public AnimEffectData[] Effects { get { return m_effects; } }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
    }

    public enum EffectSpawnLocation
    {
        /// <summary>
        /// Falls through to the default case in SpawnPrefab, which parents the effect to the
        /// manager's transform.
        /// </summary>
        None,
        Ball,
        Canvas,
        Camera,
		ContactPoint,
		GroundPoint,
    }

    [System.Serializable]
    public class AnimEffectData
    {
        [Tooltip("Matches string in SpawnEffect event")]
        public string Key;
        [Tooltip("The prefab to instantiate when the event is called")]
        [ResourceReference(typeof(GameObject))]
        public string EffectPrefabResource;
        [System.NonSerialized]
        public GameObject PrefabObject;
        
        [Tooltip("Where the effect will be parented")]
        public EffectSpawnLocation SpawnLocation;
        [Tooltip("Spawn offset position - Sets anchor for UI prefabs")]
        public Vector3 SpawnOffset;
    }
}
