// Stand-in for Unity's members that the athlete models, their lights and the athlete factory use:
// blend shapes of a mesh, animator layer weights, light culling masks, gizmos and the rendering camera.
// They keep state only: nothing is drawn or rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Mesh
    {
        private readonly List<string> m_blendShapeNames = new List<string>();

        /// <summary>The number of blend shapes (an imported model's; none here).</summary>
        public int blendShapeCount { get { return m_blendShapeNames.Count; } }

        public string GetBlendShapeName(int shapeIndex) { return m_blendShapeNames[shapeIndex]; }

        /// <summary>The index of the named blend shape, or -1.</summary>
        public int GetBlendShapeIndex(string blendShapeName) { return m_blendShapeNames.IndexOf(blendShapeName); }
    }

    public partial class Animator
    {
        private readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();

        /// <summary>Records the weight of a layer.</summary>
        public void SetLayerWeight(int layerIndex, float weight) { m_layerWeights[layerIndex] = weight; }
    }

    public partial class Light
    {
        public int cullingMask { get; set; } = -1;
    }

    public partial class Camera
    {
        /// <summary>The camera that is rendering now; nothing renders in the stand-in, so none.</summary>
        public static Camera current { get { return null; } }
    }

    public partial struct Vector3
    {
        /// <summary>Multiplies this vector by another, component by component.</summary>
        public void Scale(Vector3 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }
    }

    public partial struct Matrix4x4
    {
        /// <summary>Transforms a point; the stand-in's matrices are all the identity.</summary>
        public Vector3 MultiplyPoint(Vector3 point) { return point; }
    }

    public static partial class Gizmos
    {
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
