/*
 * Shears a UI graphic's mesh by moving only the vertices on one side of its pivot along the axis
 * parallel to the chosen edge. ModifyMesh copies the triangle vertex stream into a pooled list,
 * hands it to ModifyVertices, and rebuilds the mesh from the changed list. Setting SkewAmount or
 * Edge marks the graphic's vertices dirty so the mesh is rebuilt.
 */
using MelriLor.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Effect to skew a UI object.
/// </summary>

[AddComponentMenu("UI/Effects/Skew")]
public class UISkew : BaseMeshEffect {
    [SerializeField]
    private float m_skew = 1;

    [SerializeField]
    private RectTransform.Edge m_edge = RectTransform.Edge.Right;

    /// <summary>
    /// Negative values are clamped to 0, but only through this setter.
    /// </summary>
    public float SkewAmount {
        get { return m_skew; }
        set {
            m_skew = value;
            if (m_skew < 0) {
                m_skew = 0;
            }

            if (graphic != null) {
                graphic.SetVerticesDirty();
            }
        }
    }

    public RectTransform.Edge Edge {
        get { return m_edge; }
        set {

            m_edge = value;
            if (graphic != null) {
                graphic.SetVerticesDirty();
            }
        }
    }

    public override void ModifyMesh(VertexHelper vh) {
        if (!IsActive()) {
            return;
        }

        var verts = ListPool<UIVertex>.Get();
        vh.GetUIVertexStream(verts);
        ModifyVertices(verts);
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
        ListPool<UIVertex>.Release(verts);
    }

    public void ModifyVertices(List<UIVertex> verts) {
        if (!IsActive() || graphic == null || verts.Count == 0) {
            return;
        }

        // Left and Right move y positions, while Top and Bottom move x positions. Left and Bottom
        // select vertices below the pivot instead of above.
        var horizontal = m_edge == RectTransform.Edge.Left || m_edge == RectTransform.Edge.Right;
        var flipped = m_edge == RectTransform.Edge.Left || m_edge == RectTransform.Edge.Bottom;

        // get the min and max point of our targeted graphic

        var bottomLeft = verts[0].position;
        // Bounding box of all vertices, found by componentwise min and max.
        var topRight = verts[0].position;

        var count = verts.Count;
        for (int i = 1; i < count; ++i) {
            bottomLeft = Vector3.Min(bottomLeft, verts[i].position);
            topRight = Vector3.Max(topRight, verts[i].position);
        }

        // now calculate our skew origin and determine what positions to change depending
        // on our edge direction (horizontal / vertical)

        var pivot = horizontal ? graphic.rectTransform.pivot.y : graphic.rectTransform.pivot.x;
        var origin = Vector3.LerpUnclamped(bottomLeft, topRight, pivot);

        var dimension = horizontal ? origin.x : origin.y;
        var origin2 = horizontal ? origin.y : origin.x;

        for (int i = 0; i < verts.Count; ++i) {
            var vertex = verts[i];

            // these may get flipped (due to the way pivot behaves) so keep them as temporaries
            var dimensionComponent = horizontal ? vertex.position.x : vertex.position.y;
            var originComponent = horizontal ? vertex.position.y : vertex.position.x;

            // With the example above and skew 0.5, a Right-edge vertex at (100, 50) moves to y =
            // 37.5. Skew 0 collapses that side onto y = 25, skew 1 leaves it unchanged, and values
            // above 1 push it further out.
            if ((flipped && dimensionComponent < dimension) || (!flipped && dimensionComponent > dimension)) {
                if (horizontal) {
                    vertex.position.y = Mathf.LerpUnclamped(origin2, originComponent, m_skew);
                } else {
                    vertex.position.x = Mathf.LerpUnclamped(origin2, originComponent, m_skew);
                }

                verts[i] = vertex;
            }
        }
    }
}
