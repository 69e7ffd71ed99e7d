/*
 * Recolours every vertex of a UI Graphic by blending from BottomColor to TopColor according to the
 * vertex position along Direction, replacing the colours the Graphic produced. The property
 * setters mark the vertices dirty so the Graphic rebuilds its mesh and calls ModifyMesh.
 * ModifyMesh unpacks the mesh into a pooled triangle list, recolours it through ModifyVertices and
 * writes it back.
 */
using MelriLor.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class UIGradient : BaseMeshEffect {
    [SerializeField]
    private Color m_topColor = Color.white;

    [SerializeField]
    private Color m_bottomColor = Color.white;

    [SerializeField]
    private RectTransform.Axis m_direction = RectTransform.Axis.Vertical;

    public Color TopColor {
        get { return m_topColor; }
        set {
            m_topColor = value;
            if (graphic != null) {
                graphic.SetVerticesDirty();
            }
        }
    }

    public Color BottomColor {
        get { return m_bottomColor; }
        set {
            m_bottomColor = value;
            if (graphic != null) {
                graphic.SetVerticesDirty();
            }
        }
    }

    public RectTransform.Axis Direction {
        get { return m_direction; }
        set {
            m_direction = value;
            if (graphic != null) {
                graphic.SetVerticesDirty();
            }
        }
    }

    public override void ModifyMesh(VertexHelper vh) {
        if (!IsActive()) {
            return;
        }

        // The list is borrowed from a pool and released after the mesh is rebuilt. The triangle
        // stream repeats shared vertices, and each copy gets the same colour.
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

        var horizontal = m_direction == RectTransform.Axis.Horizontal;
        float max;
        float min;
        float scale;

        {
            // get initial values
            float val1;

            if (horizontal) {
                val1 = verts[0].position.x;
            } else {
                val1 = verts[0].position.y;
            }

            max = val1;
            min = val1;
        }

        // get max and min values
        var count = verts.Count;
        for (int i = 1; i < count; ++i) {
            float current;

            if (horizontal) {
                current = verts[i].position.x;
            } else {
                current = verts[i].position.y;
            }

            min = Mathf.Min(min, current);
            max = Mathf.Max(max, current);
        }

        // If every vertex shares the same coordinate the extent is zero; returning keeps the
        // original colours and avoids dividing by zero.
        scale = max - min;
        if (scale == 0) {
            return;
        }

        for (int i = 0; i < count; ++i) {
            UIVertex uiVertex = verts[i];
            // Example: with min -50 and max 50, a vertex at 0 gets t 0.5, halfway between the
            // colours. For Horizontal the left edge gets BottomColor and the right edge TopColor.
            uiVertex.color = Color.Lerp(m_bottomColor, m_topColor, ((horizontal ? uiVertex.position.x : uiVertex.position.y) - min) / scale);
            verts[i] = uiVertex;
        }
    }
}
