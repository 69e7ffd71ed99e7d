// Stand-in for the Unity engine: the layout group of a column, as the credits screen's list holds it (state only,
// as the other layout groups).
namespace UnityEngine.UI
{
    /// <summary>Lays its children out one under the other; keeps its spacing (the layout itself is not computed).</summary>
    public partial class VerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }
}
