/*
 * Builds a UI mesh for an arrow drawn along two, three or four points: a straight segment, a
 * quadratic curve or a cubic Bezier, ending in a pointed or flat head. Setting any shape property
 * marks the vertices dirty, and Unity's UI then calls OnPopulateMesh, which picks a generator by
 * point count. Each generator emits pairs of vertices either side of sampled points and stitches
 * consecutive pairs into quads. It then passes the list to AddArrowHead, whose first pair closes
 * the body at the end point. The V texture coordinate runs along the arrow and is shifted each
 * frame by Update when an animation speed is set, scrolling the texture.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Derives from RawImage so the arrow is drawn with its texture; only the geometry is replaced
/// through OnPopulateMesh.
/// </summary>
public class FormationArrow : RawImage
{
    [SerializeField]
    private List<Vector2> m_arrowPath;

    [SerializeField]
    private float m_width = 5f;

    [SerializeField]
    private float m_scaleUV = 1f;

    [SerializeField]
    private float m_arrowHeadLength = 6f;

    [SerializeField]
    private bool m_flatHead;

    /// <summary>
    /// Added to the UV offset once per Update frame, not scaled by frame time; zero or a negative
    /// value stops the scrolling.
    /// </summary>
    [SerializeField]
    private float m_animateSpeed;

    /// <summary>
    /// Wrap period for the UV offset, set in OnEnable to the reciprocal of the UV scale.
    /// </summary>
    [SerializeField]
    float m_inverseScale = 1f;

    /// <summary>
    /// Current texture scroll amount, subtracted from every V coordinate; reset to zero on enable
    /// and whenever a new path is set.
    /// </summary>
    float m_UVOffset = 0f;

    #region Properties

    /// <summary>
    /// The getter hands out the stored list itself, so edits made through it don't mark the
    /// vertices dirty; the setter copies the points in, restarts the scroll and requests a rebuild.
    /// </summary>
    public List<Vector2> Path
    {
        get
        {
            return this.m_arrowPath;
        }
        set
        {
            this.m_arrowPath.Clear();
            this.m_arrowPath.AddRange(value);
            this.m_UVOffset = 0f;
            this.SetVerticesDirty();
        }
    }

    public bool FlatHead
    {
        get
        {
            return this.m_flatHead;
        }
        set
        {
            this.m_flatHead = value;
            this.SetVerticesDirty();
        }
    }

    public float Width 
    {
       get
       {
            return this.m_width;
       }
       set
       {
            this.m_width = value;
            this.SetVerticesDirty();
       }
    }

    public float UVScale
    {
       get
       {
            return this.m_scaleUV;
       }
       set
       {
            this.m_scaleUV = value;
            this.SetVerticesDirty();
       }
    }

    public float ArrowHeadLength
    {
       get
       {
           return this.m_arrowHeadLength;
       }
       set
       {
            this.m_arrowHeadLength = value;
            this.SetVerticesDirty();
       }
    }

    /// <summary>
    /// No rebuild is requested here, because Update marks the vertices dirty on every frame while
    /// the speed is positive.
    /// </summary>
    public float AnimateSpeed
    {
        get
        {
            return this.m_animateSpeed;
        }
        set
        {
            this.m_animateSpeed = value;
        }
    }

    #endregion // Properties

    #region MonoBehaviour Implementation

    /// <summary>
    /// Resets the scroll, recomputes the wrap period and makes sure a list exists before the base
    /// class enables the graphic and schedules the first mesh build.
    /// </summary>
    protected override void OnEnable()
    {
        this.m_UVOffset = 0f;
        this.m_inverseScale = 1f / m_scaleUV;

        if (m_arrowPath == null)
        {
            m_arrowPath = new List<Vector2>();
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected void Update()
    {
        if (m_animateSpeed > 0f)
        {
            m_UVOffset += m_animateSpeed;

            // The wrap keeps the offset bounded: with UV scale 1 and speed 0.1, after eleven
            // frames the offset reaches 1.1 and drops back to 0.1.
            if (m_UVOffset > m_inverseScale)
            {
                m_UVOffset -= m_inverseScale;
            }

            this.SetVerticesDirty();
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Cleared first so that a point count other than 2, 3 or 4 draws nothing.
        vh.Clear();

        switch (this.m_arrowPath.Count)
        {
            case 2:
            {
                GenLine(m_arrowPath[0], m_arrowPath[1], vh, this.m_flatHead);
            }
            break;

            case 3:
            {
                GenCurve(m_arrowPath[0], m_arrowPath[1], m_arrowPath[2], vh, this.m_flatHead);
            }
            break;

            case 4:
            {
                // Four points are read as start, start tangent, end tangent, end: element 3 is
                // passed as the end and element 2 as the end tangent.
                GenBezier(m_arrowPath[0], m_arrowPath[1], m_arrowPath[3], m_arrowPath[2], vh, this.m_flatHead);
            }
            break;
        }
    }

    #endregion // MonoBehaviour Implementation

    #region Mesh Gen

    /// <summary>
    /// Maps a path parameter in 0..1 to the V coordinate: with UV scale 2 and offset 0.5, t = 0.75
    /// gives 0.75 × 2 − 0.5 = 1.
    /// </summary>
    private float AnimateUV(float v)
    {
        v *= this.UVScale;
        v -= this.m_UVOffset;
        return v;
    }

    /// <summary>
    /// Samples the segment at t = 0, 0.25, 0.5 and 0.75; the head's first pair at the end point
    /// supplies the final quad, so the body reaches t = 1.
    /// </summary>
    private void GenLine(Vector3 start, Vector3 end, VertexHelper vh, bool flatHead)
    {
        List<UIVertex> vertices = new List<UIVertex>();
        List<int> triangles     = new List<int>();

        UIVertex vert = UIVertex.simpleVert;

        Vector3 p   = end - start;
        // Crossing the in-plane direction with the forward axis gives its in-plane perpendicular:
        // (1, 0, 0) becomes (0, −1, 0). Unity's Normalize leaves a near-zero vector as zero, so
        // coincident points give a zero-width body.
        Vector3 cross   = Vector3.Cross(p, Vector3.forward);
        cross.Normalize();
        cross *= this.Width;
        Vector3 prev    = start;

        for (float t = 0f; t < 1f; t += 0.25f)
        {
            prev    = Vector3.Lerp(start, end, t);

            float uvv = AnimateUV(t);
            vert.uv0        = new Vector2(0f, uvv);
            vert.position   = prev - cross;
            vertices.Add(vert);

            vert.uv0        = new Vector2(1f, uvv);
            vert.position   = prev + cross;
            vertices.Add(vert);
                        
            // The first pair has nothing to join; each later pair forms two triangles with the
            // previous pair, where Count−4 and Count−3 are the earlier left and right vertices.
            if (t > 0f)
            {
                triangles.Add(vertices.Count - 4);
                triangles.Add(vertices.Count - 3);
                triangles.Add(vertices.Count - 2);
                        
                triangles.Add(vertices.Count - 3);
                triangles.Add(vertices.Count - 2);
                triangles.Add(vertices.Count - 1);
            }
        }

        AddArrowHead(p, end, vertices, triangles, flatHead);

        vh.AddUIVertexStream(vertices, triangles);
    }

    /// <summary>
    /// Evaluates a quadratic curve by nested lerps at sixteen steps of 1/16. The side offset is
    /// recomputed from the direction between consecutive samples, so the strip bends with the
    /// curve.
    /// </summary>
    private void GenCurve(Vector3 start, Vector3 mid, Vector3 end, VertexHelper vh, bool flatHead)
    {
        List<UIVertex> vertices = new List<UIVertex>();
        List<int> triangles     = new List<int>();

        UIVertex vert = UIVertex.simpleVert;

        Vector3 p   = mid - start;
        Vector3 cross   = Vector3.Cross(p, Vector3.forward);
        cross.Normalize();
        cross *= this.Width;
        Vector3 a   = start;
        Vector3 b   = mid;
        Vector3 prev    = start;

        // Seeding the previous point one tangent behind the start makes the first sample's
        // direction equal to mid − start.
        Vector3 p0  = prev - p;

        for (float t = 0f; t < 1f; t += 0.0625f)
        {
            a   = Vector3.Lerp(start, mid, t);
            b   = Vector3.Lerp(mid, end, t);
            prev    = Vector3.Lerp(a, b, t);

            p = prev - p0;
            cross   = Vector3.Cross(p, Vector3.forward);
            cross.Normalize();
            cross *= this.Width;
            p0  = prev;

            float uvv = AnimateUV(t);
            vert.uv0        = new Vector2(0f, uvv);
            vert.position   = prev - cross;
            vertices.Add(vert);

            vert.uv0        = new Vector2(1f, uvv);
            vert.position   = prev + cross;
            vertices.Add(vert);
            
            if (t > 0f)
            {
                triangles.Add(vertices.Count - 4);
                triangles.Add(vertices.Count - 3);
                triangles.Add(vertices.Count - 2);
                    
                triangles.Add(vertices.Count - 3);
                triangles.Add(vertices.Count - 2);
                triangles.Add(vertices.Count - 1);
            }
        }

        // The head's direction runs from the last sample to the end point, following the curve's
        // final heading.
        p = end - p0;
        AddArrowHead(p, end, vertices, triangles, flatHead);

        vh.AddUIVertexStream(vertices, triangles);
    }

    /// <summary>
    /// Uses the same stitching as GenCurve, but each sample comes from the cubic Bernstein form
    /// start·u³ + 3·startTangent·u²t + 3·endTangent·ut² + end·t³, with u = 1 − t.
    /// </summary>
    private void GenBezier(Vector3 start, Vector3 startTangent, Vector3 end, Vector3 endTangent, VertexHelper vh, bool flatHead)
    {
        List<UIVertex> vertices = new List<UIVertex>();
        List<int> triangles     = new List<int>();

        UIVertex vert = UIVertex.simpleVert;

        Vector3 p   = startTangent - start;
        Vector3 cross   = Vector3.Cross(p, Vector3.forward);
        cross.Normalize();
        cross *= this.Width;
        Vector3 prev    = start;

        Vector3 p0  = prev - p;

        for (float t = 0f; t < 1f; t += 0.0625f)
        {
            float u = 1f - t;
            float tt = t * t;
            float uu = u * u;
            float ttt = tt * t;
            float uuu = uu * u;

            float uvv = AnimateUV(t);

            prev = start * uuu;
            prev += startTangent * 3f * uu * t;
            prev += endTangent * 3f * u * tt;
            prev += end * ttt;

            p = prev - p0;
            cross   = Vector3.Cross(p, Vector3.forward);
            cross.Normalize();
            cross *= this.Width;
            p0  = prev;

            vert.uv0        = new Vector2(0f, uvv);
            vert.position   = prev - cross;
            vertices.Add(vert);

            vert.uv0        = new Vector2(1f, uvv);
            vert.position   = prev + cross;
            vertices.Add(vert);
            
            if (t > 0f)
            {
                triangles.Add(vertices.Count - 4);
                triangles.Add(vertices.Count - 3);
                triangles.Add(vertices.Count - 2);
                    
                triangles.Add(vertices.Count - 3);
                triangles.Add(vertices.Count - 2);
                triangles.Add(vertices.Count - 1);
            }
        }

        p = end - p0;
        AddArrowHead(p, end, vertices, triangles, flatHead);

        vh.AddUIVertexStream(vertices, triangles);
    }

    /// <summary>
    /// Appends to the body's vertex lists. Its first pair, at the end point ±Width, always closes
    /// the last body quad; the head that follows spans 2×Width on each side.
    /// </summary>
    private void AddArrowHead(Vector3 dir, Vector3 end, List<UIVertex> verts, List<int> tris, bool flatHead)
    {
        UIVertex vert = UIVertex.simpleVert;

        dir.Normalize();
        Vector3 perp = Vector3.Cross(dir, Vector3.forward);
        perp.Normalize();

        // All head vertices share the V coordinate of t = 1, so the texture does not vary along
        // the head.
        float v = this.AnimateUV(1f);

        Vector2 uv0 = new Vector2(0f, v);
        Vector2 uv1 = uv0;
        uv1.x       = 1f;

        if (flatHead)
        {
            perp    *= this.Width;

            vert.uv0        = uv0;
            vert.position   = end - perp;
            verts.Add(vert);
            
            vert.uv0        = uv1;
            vert.position   = end + perp;
            verts.Add(vert);
            
            tris.Add(verts.Count - 4);
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 2);
            
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 2);
            tris.Add(verts.Count - 1);

            

            // The flat head is a rectangle four widths across and two widths long. It is built
            // from a new wide pair at the end and another pair two widths further along, and it
            // ignores ArrowHeadLength.
            perp *= 2f;

            dir     *= this.Width * 2f;

            vert.uv0        = uv0;
            vert.position   = end - perp;
            verts.Add(vert);
            
            vert.uv0        = uv1;
            vert.position   = end + perp;
            verts.Add(vert);

            end += dir;

            vert.uv0        = uv0;
            vert.position   = end - perp;
            verts.Add(vert);
            
            vert.uv0        = uv1;
            vert.position   = end + perp;
            verts.Add(vert);
            
            tris.Add(verts.Count - 4);
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 2);
            
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 2);
            tris.Add(verts.Count - 1);
        }
        else
        {
            perp    *= this.Width;

            vert.uv0        = uv0;
            vert.position   = end - perp;
            verts.Add(vert);
            
            vert.uv0        = uv1;
            vert.position   = end + perp;
            verts.Add(vert);
            
            tris.Add(verts.Count - 4);
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 2);
            
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 2);
            tris.Add(verts.Count - 1);

            perp *= 2f;

            vert.uv0        = uv0;
            vert.position   = end - perp;
            verts.Add(vert);
            
            vert.uv0        = uv1;
            vert.position   = end + perp;
            verts.Add(vert);

            // The tip sits ArrowHeadLength beyond the end point and is centred in U at 0.5.
            dir *= this.ArrowHeadLength;

            vert.uv0        = uv0;
            vert.uv0.x      = 0.5f;
            vert.position   = end + dir;
            verts.Add(vert);
            
            // After the tip is added, Count−1 is the tip, −2 and −3 are the wide right and left
            // vertices, and −4 and −5 the narrow right and left; the three triangles fan to the
            // tip from the left wing, the right wing and the body-width middle.
            tris.Add(verts.Count - 3);
            tris.Add(verts.Count - 5);
            tris.Add(verts.Count - 1);
            
            tris.Add(verts.Count - 4);
            tris.Add(verts.Count - 2);
            tris.Add(verts.Count - 1);
            
            tris.Add(verts.Count - 5);
            tris.Add(verts.Count - 4);
            tris.Add(verts.Count - 1);
        }
    }

    #endregion // Mesh Gen
}
