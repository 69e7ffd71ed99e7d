/*
 * Draws a RawImage as a ribbon that follows a chain of cubic Bezier segments taken from a
 * UIBezierPath, either as one continuous strip or as a row of equal-length quads that each repeat
 * the texture. OnPopulateMesh samples the chain at fixed parameter steps and converts each sample
 * into the image's local space through the RectTransform cached in Awake. m_startFillValue and
 * m_fillValue limit which segments are drawn, and the public setters and the coroutine change them
 * and mark the graphic dirty so Unity rebuilds the mesh. m_isAnimating allows only one fill
 * animation at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIBezierPathImage : RawImage
{
  [SerializeField, Tooltip("Only used when stretching an image along the curve. This is the start value of rendering. 0 means we start filling from the very first point, 1 means start filling from point 1 onwards, etc...")]
  int m_startFillValue = 0;
  [SerializeField]
  UIBezierPath m_path;

  RectTransform m_rectTransform;

  [SerializeField]
  UIBezierPathType m_pathType = UIBezierPathType.StrecthImageAlongLine;
  [SerializeField]
  float m_width = 5f;
  [SerializeField, Tooltip("Only used when repeating an image along line, this will be the length of a single image repetition")]
  float m_quadLegnth = 10f;
  [SerializeField, Tooltip("Only used when stretching an image along the curve. This is how much we want to fill starting from 'm_startFillValue'. 2 means fill until Match 2, 3 means fill until match 3, 2.5 will imply a curve filled between matches 2 and 3 but is not exactly the middle of the curve between those two points (no arc parameterization is done)  ")]
  float m_fillValue = 15f;

  /// <summary>
  /// Set while FillValueAnimation runs, so further AnimatePathToFillValue calls are ignored until
  /// the animation ends or OnDisable clears the flag.
  /// </summary>
  bool m_isAnimating = false;

  protected override void Awake() {
    base.Awake();

    // Both draw methods need this to map path positions into the local space of the mesh vertices.
    // Until Awake has run, OnPopulateMesh builds nothing.
    m_rectTransform = GetComponent<RectTransform>();
  }

  protected override void OnDisable() {
    base.OnDisable();
    // Lets a later AnimatePathToFillValue start a new animation even if the previous one never
    // reached its end.
    m_isAnimating = false;
  }

  protected override void OnPopulateMesh(VertexHelper vh) {
    if (m_path != null && m_rectTransform != null) {
      vh.Clear();

      switch (m_pathType) {
        case UIBezierPathType.RepeatImageAlongLine:
          DrawUIBezierDuplicatedImage(vh);
          break;
        case UIBezierPathType.StrecthImageAlongLine:
          DrawUIBezierStretchedImage(vh);
          break;
      }
    }
  }

  void DrawUIBezierStretchedImage(VertexHelper vh) {
    List<UIVertex> verts = new List<UIVertex>();
    List<int> tris = new List<int>();

    Vector2 initialPos = Vector2.zero;
    Vector2 normal = Vector2.zero;
    bool hasInitialPos = false;

    bool drawFinalPoint = true;

    // About 200 samples are spread across the whole chain, not per segment, so longer chains get
    // fewer samples per segment. t stays below 1, so i stays at most Length - 2 and points[i + 1]
    // stays in range.
    for (float t = 0f; t < 1f; t += 0.005f) {

      // Maps global t onto segments. With 5 points, t = 0.6 gives finalT 2.4, so segment i = 2 and
      // local parameter 0.4.
      float finalT = t * (m_path.points.Length - 1);
      int i = Mathf.FloorToInt(finalT);
      if (i < m_startFillValue) {
        continue;
      }
      finalT -= i;

      float lastT = m_fillValue - 1 - i;

      // Stops at the first sample past the fill limit of the current segment. A lastT of 1 or more
      // means the whole segment is filled.
      if (lastT < 1 && finalT > lastT) {
        // An integer fill value ends exactly at a segment start, so the pending sample is emitted
        // with a normal aimed at that point to close the strip.
        if (lastT == 0 && t != 0) {
          Vector2 perc = m_rectTransform.InverseTransformPoint(m_path.points[i].GetPointAtIndex(2));
          AddMeshPoint(ref verts, ref tris, initialPos, GetNormal(initialPos, perc));
        }
        drawFinalPoint = false;
        break;
      }

      // Segment i uses index 2 and 1 of points[i], then index 0 and 2 of points[i + 1]. The sample
      // is treated as a world position and converted to local space.
      Vector2 drawPos = m_rectTransform.InverseTransformPoint(
                              BezierUtilities.GetPointCubic(
                                 m_path.points[i].GetPointAtIndex(2),
                                 m_path.points[i].GetPointAtIndex(1), 
                                 m_path.points[i + 1].GetPointAtIndex(0), 
                                 m_path.points[i + 1].GetPointAtIndex(2), 
                                 finalT)
                              );

      // Each vertex pair belongs to the previous sample, with its normal pointing toward the
      // current one, so the strip runs one sample behind.
      if (hasInitialPos) {
        normal = GetNormal(initialPos, drawPos); 
        AddMeshPoint(ref verts, ref tris, initialPos, normal);
      }

      initialPos = drawPos;
      hasInitialPos = true;
    }

    // Only when the loop ran to the end: the last point is added with the normal of the last step.
    if (drawFinalPoint) {
      Vector3 perc = m_rectTransform.InverseTransformPoint(m_path.points[m_path.points.Length - 1].GetPointAtIndex(2));
      AddMeshPoint(ref verts, ref tris, perc, normal);
    }

    vh.AddUIVertexStream(verts, tris);
  }

	
  void DrawUIBezierDuplicatedImage(VertexHelper vh) {
    List<UIVertex> verts = new List<UIVertex>();
    List<int> tris = new List<int>();

    Vector2 initialPos = Vector2.zero;
    bool hasInitialPos = false;

    bool drawFinalPoint = true;

    for (float t = 0f; t < 1f; t += 0.005f) {

      float finalT = t * (m_path.points.Length - 1);
      int i = Mathf.FloorToInt(finalT);
      if (i < m_startFillValue) {
        continue;
      }
      finalT -= i;

      float lastT = m_fillValue - 1 - i;

      if (lastT < 1 && finalT > lastT) { 
        if (lastT == 0 && t != 0) {
          Vector2 perc = m_rectTransform.InverseTransformPoint(m_path.points[i].GetPointAtIndex(2));
          AddMeshQuad(ref verts, ref tris, initialPos, perc);
        }
        drawFinalPoint = false;
        break;
      }

      Vector2 drawPos = m_rectTransform.InverseTransformPoint(
                              BezierUtilities.GetPointCubic(
                                 m_path.points[i].GetPointAtIndex(2),
                                 m_path.points[i].GetPointAtIndex(1), 
                                 m_path.points[i + 1].GetPointAtIndex(0), 
                                 m_path.points[i + 1].GetPointAtIndex(2), 
                                 finalT)
                              );
      // Samples closer than m_quadLegnth to initialPos are skipped, so distance builds up until a
      // full quad fits.
      if (hasInitialPos) {
        Vector2 delta = drawPos - initialPos;
        float magnitude = delta.magnitude;
        if (magnitude < m_quadLegnth) {
          continue;	
        } else if (magnitude > m_quadLegnth) {
          // For a length of 10 and a distance of 23, two quads are emitted. initialPos moves 20
          // along the straight chord, and the remaining 3 carries over.
          int steps = Mathf.FloorToInt(magnitude / m_quadLegnth);
          delta.Normalize();

          for (int j = 0; j < steps; j++) {
            Vector2 nextPoint = initialPos + (delta * m_quadLegnth);
            AddMeshQuad(ref verts, ref tris, initialPos, nextPoint);
            initialPos = nextPoint;
          }
          // Skips the assignment below, so initialPos stays on the chord end rather than snapping
          // to the curve sample.
          continue;
        } else {
          AddMeshQuad(ref verts, ref tris, initialPos, drawPos);
        }

      }

      initialPos = drawPos;
      hasInitialPos = true;
    }

    // The closing quad runs to the last point and can be shorter or longer than m_quadLegnth,
    // which squeezes or stretches the texture.
    if (drawFinalPoint) {
      Vector3 perc = m_rectTransform.InverseTransformPoint(m_path.points[m_path.points.Length - 1].GetPointAtIndex(2));
      AddMeshQuad(ref verts, ref tris, initialPos, perc);
    }

    vh.AddUIVertexStream(verts, tris);
  }

  /// <summary>
  /// Adds two vertices at pos ± normal, so the strip is 2 × m_width wide. u is always 0, and v goes
  /// from 0 to 1 across the width.
  /// </summary>
  void AddMeshPoint(ref List<UIVertex> verts, ref List<int> tris, Vector2 pos, Vector2 normal) {
    UIVertex vertex = UIVertex.simpleVert;

    vertex.uv0 = new Vector2(0f, 0f);
    vertex.position = pos + normal;
    verts.Add(vertex);

    vertex.uv0 = new Vector2(0f, 1f);
    vertex.position = pos - normal;
    verts.Add(vertex);

    // From the second pair on, two triangles join the previous pair (Count-4, Count-3) to the new
    // pair (Count-2, Count-1).
    if (verts.Count > 2) {
      tris.Add(verts.Count - 4);
      tris.Add(verts.Count - 3);
      tris.Add(verts.Count - 2);
      tris.Add(verts.Count - 2);
      tris.Add(verts.Count - 3);
      tris.Add(verts.Count - 1);
    }
  }

  /// <summary>
  /// Each quad has its own four vertices, with u running 0→1 from start to end, so the texture
  /// repeats once per quad.
  /// </summary>
  void AddMeshQuad(ref List<UIVertex> verts, ref List<int> tris, Vector2 start, Vector2 end) {
    UIVertex vertex = UIVertex.simpleVert;
    Vector2 normal = GetNormal(start, end);

    vertex.uv0 = new Vector2(0f, 0f);
    vertex.position = start + normal;
    verts.Add(vertex);

    vertex.uv0 = new Vector2(0f, 1f);
    vertex.position = start - normal;
    verts.Add(vertex);

    vertex.uv0 = new Vector2(1f, 0f);
    vertex.position = end + normal;
    verts.Add(vertex);

    vertex.uv0 = new Vector2(1f, 1f);
    vertex.position = end - normal;
    verts.Add(vertex);

    tris.Add(verts.Count - 4);
    tris.Add(verts.Count - 3);
    tris.Add(verts.Count - 2);
    tris.Add(verts.Count - 2);
    tris.Add(verts.Count - 3);
    tris.Add(verts.Count - 1);
  }

  /// <summary>
  /// The cross product of (x, y, 0) with forward gives (y, -x, 0), a perpendicular scaled to
  /// m_width. Equal points give a zero vector, which Unity's Normalize leaves at zero.
  /// </summary>
  Vector3 GetNormal(Vector2 start, Vector2 end) {
    Vector3 delta = end - start;
    Vector3 normal = Vector3.Cross(delta, Vector3.forward);
    normal.Normalize();
    normal *= m_width;
    return normal;
  }

  /// <summary>
  /// Animates the fillValue of this curve.
  /// </summary>
  IEnumerator FillValueAnimation(float targetFillValue, System.Action finishAnimationCallback) {
    if (m_isAnimating) {
      yield break;
    }

    m_isAnimating = true;

    // Only increases the fill, by 3 per second. If the target is not above the current value, the
    // callback runs straight away.
    while (m_fillValue < targetFillValue) {

      m_fillValue += 3f * Time.deltaTime;

      if (m_fillValue > targetFillValue) {
        m_fillValue = targetFillValue;
      }

      SetAllDirty();

      yield return new WaitForEndOfFrame();
    }
    if (finishAnimationCallback != null) {
      finishAnimationCallback();
    }

    m_isAnimating = false;
  }

  /// <summary>
  /// Sets the path for this image and redraws it.
  /// </summary>
  /// <param name="path">Path Object reference</param>
  public void SetPathAndRedraw(UIBezierPath path) {

    m_path = path;

    // Marks layout, vertices and material dirty so the next rebuild samples the new path.
    SetAllDirty();

  }

  /// <summary>
  /// Primarily used when we don't have a target map reference to draw or animate to.
  /// This can occur on the world map screen initialisation since we don't have all that data until
  /// we start populationg the season, or when quick playing (since we don't do any map population).
  /// All we have in this case is the number of levels complete.
  /// </summary>
  public void SetPathFillValue(float targetFillValue) {
    if (m_fillValue != targetFillValue) {
      m_fillValue = targetFillValue;
      // Only the vertices need rebuilding, and an unchanged value triggers no rebuild.
      SetVerticesDirty();
    }
  }

  /// <summary>
  /// Primarily used to set the start of the path if we only want to show part of a path (and this is really 
  /// only for the disjoint section in the final board to school / bowl match transition).
  /// </summary>
  public void SetPathStartFillValue(int startFillValue, bool redraw = false) {
    if (m_startFillValue != startFillValue) {
      m_startFillValue = startFillValue;
      // Without redraw, the new start takes effect at the next rebuild triggered elsewhere.
      if (redraw) {
        SetVerticesDirty();
      }
    }
  }

  /// <summary>
  /// The method to call to start an animation. We only want 1 instance of this animation curve to happen
  /// </summary>
  public void AnimatePathToFillValue(float targetFillValue, System.Action finishAnimationCallback = null) {
    if (m_isAnimating) {
      return;
    }
    // StartCoroutine runs the coroutine up to its first yield right away, which sets m_isAnimating
    // before this method returns.
    StartCoroutine(FillValueAnimation(targetFillValue, finishAnimationCallback));
  }

}
