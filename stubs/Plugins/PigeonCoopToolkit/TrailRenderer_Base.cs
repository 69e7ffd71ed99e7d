// Stand-in for Pigeon Coop Toolkit's Better Trails (namespace PigeonCoopToolkit.Effects.Trails): the trail
// component with its settings (TrailData, whose material the game recolours), the emitting switch and
// ClearSystem, which drops the trail drawn so far. There is no drawing: the trail keeps its points as state.
using System.Collections.Generic;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    /// <summary>
    /// The settings of a trail: the material it is drawn with (a plain one until another is set, as no art
    /// exists here) and how long a point lives.
    /// </summary>
    [System.Serializable]
    public class PCTrailRendererData
    {
        public Material TrailMaterial = new Material(Shader.Find("Sprites/Default"));
        public float Lifetime = 1f;
    }

    /// <summary>
    /// A trail that follows its GameObject while Emit is on, as the plugin's trail components do.
    /// </summary>
    public class TrailRenderer_Base : MonoBehaviour
    {
        public PCTrailRendererData TrailData = new PCTrailRendererData();
        public bool Emit = true;

        private readonly List<Vector3> m_points = new List<Vector3>();
        private readonly List<float> m_pointTimes = new List<float>();
        private bool m_isAwake;

        /// <summary>True once the component has woken up, i.e. its trail system exists.</summary>
        public bool IsAwake { get { return m_isAwake; } }

        /// <summary>The points of the trail drawn so far, oldest first.</summary>
        public IList<Vector3> Points { get { return m_points; } }

        protected virtual void Awake()
        {
            m_isAwake = true;
        }

        protected virtual void LateUpdate()
        {
            float now = Time.time;
            while (m_pointTimes.Count > 0 && now - m_pointTimes[0] > TrailData.Lifetime)
            {
                m_pointTimes.RemoveAt(0);
                m_points.RemoveAt(0);
            }
            if (Emit)
            {
                m_points.Add(transform.position);
                m_pointTimes.Add(now);
            }
        }

        /// <summary>Drops the whole trail and sets whether it emits from now on.</summary>
        public void ClearSystem(bool emitState)
        {
            m_points.Clear();
            m_pointTimes.Clear();
            Emit = emitState;
        }
    }
}
