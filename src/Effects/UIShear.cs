/*
 * Slides the vertices of a UI Graphic along Direction by an amount that changes linearly across
 * the other axis, shearing a rectangle into a parallelogram. Setters mark the vertices dirty.
 * ModifyMesh unpacks the mesh into a pooled triangle list, shifts it through ModifyVertices and
 * writes it back.
 */
using MelriLor.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Shear")]
public class UIShear : BaseMeshEffect {
    [SerializeField]
    private RectTransform.Axis m_direction;

    [SerializeField]
    private float m_slant = 3;

    public float ShearAmount {
        get { return m_slant; }
        set {
            m_slant = value;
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
        // The shift is slant times (1 - p - t), where p is the pivot on the shifted axis and t the
        // normalised position on the other axis. With pivot 0.5 and slant 3, vertices at the
        // minimum move +1.5 and those at the maximum move -1.5.
        var left = horizontal ? graphic.rectTransform.pivot.x : graphic.rectTransform.pivot.y;
        var right = 1 - left;
        left *= -m_slant;
        right *= m_slant;
        float max;
        float min;
        float degree;

        {
            float val1;

            if (horizontal) {
                val1 = verts[0].position.y;
            } else {
                val1 = verts[0].position.x;
            }

            max = val1;
            min = val1;
        }

        var count = verts.Count;
        for (int i = 1; i < count; ++i) {
            float current;

            if (horizontal) {
                current = verts[i].position.y;
            } else {
                current = verts[i].position.x;
            }

            min = Mathf.Min(min, current);
            max = Mathf.Max(max, current);
        }

        degree = max - min;
        // A zero extent across the other axis would divide by zero, so the mesh is left as is.
        if (degree == 0) {
            return;
        }

        for (int i = 0; i < verts.Count; ++i) {
            var uiVertex = verts[i];

            // Horizontal moves x according to y, and Vertical moves y according to x.
            if (horizontal) {
                uiVertex.position.x += Mathf.Lerp(right, left, (uiVertex.position.y - min) / degree);
            } else {
                uiVertex.position.y += Mathf.Lerp(right, left, (uiVertex.position.x - min) / degree);
            }

            verts[i] = uiVertex;
        }
    }
}
