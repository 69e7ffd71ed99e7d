/*
 * A chain of cubic Bezier segments defined by UIBezierPathPoint objects. It can be loaded from a
 * CampaignSeasonMapAsset and is drawn as gizmos in the editor. Whenever points change, it pushes
 * itself to each dependent UIBezierPathImage, and those images rebuild their meshes.
 */
using UnityEngine;

public class UIBezierPath : MonoBehaviour
{

  /// <summary>
  /// Segment i runs from point i's index-2 position, through its index-1 handle and point i+1's
  /// index-0 handle, to point i+1's index-2 position.
  /// </summary>
  public UIBezierPathPoint[] points;

  public CampaignSeasonMapAsset targetMap;

  public UIBezierPathImage[] dependantImages;

  /// <summary>
  /// Used only in edit mode; in play mode the radius is fixed at 0.1.
  /// </summary>
  public float controlPointGizmoRadius = 0.1f;

  void Awake() {
    // Links the dependent images to this path at startup so they can draw before any point moves.
    OnPointChanged();
  }

  void OnDrawGizmos() {

    if (points == null || points.Length == 0) {
      return;
    }

    float controlPointRadius = Application.isPlaying ? 0.1f : controlPointGizmoRadius;

    for (int i = 0; i < points.Length; i++) {
      // control points
      if (i != 0) {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(points[i].GetPointAtIndex(0), controlPointRadius * 0.5f);
      }

      Gizmos.color = Color.green;
      Gizmos.DrawWireSphere(points[i].GetPointAtIndex(2), controlPointRadius);

      Gizmos.color = Color.yellow;
      if (i != points.Length - 1) {
        Gizmos.DrawWireSphere(points[i].GetPointAtIndex(1), controlPointRadius * 0.5f);
      }
    }

    Gizmos.color = Color.magenta;
    Vector3 initialPos = Vector3.zero;
    // One t in 0..1 covers the whole chain. With 5 points, t = 0.6 gives finalT 2.4, so segment 2
    // is drawn at local t 0.4.
    for (float t = 0f; t <= 1f; t += 0.01f) {
      float finalT = t * (points.Length - 1);
      int i = Mathf.FloorToInt(finalT);
      finalT -= i;

      Vector3 drawPos = BezierUtilities.GetPointCubic(
          points[i].GetPointAtIndex(2),
          points[i].GetPointAtIndex(1), 
          points[i + 1].GetPointAtIndex(0), 
          points[i + 1].GetPointAtIndex(2), 
          finalT);

      // The first sample only sets the start of the line.
      if (t != 0f) {
        Gizmos.DrawLine(initialPos, drawPos);
      }

      initialPos = drawPos;
    }

  }

  public void RevertToTargetMap() {
    // Only indices that exist in both the asset and the points array are copied; extra points keep
    // their positions.
    for (int i = 0; i < targetMap.mapPathPoints.Count; ++i) {
      if (i < points.Length) {
        points[i].m_rectTransform.anchoredPosition = targetMap.mapPathPoints[i].UIPosXY;
        points[i].m_tangentsUIPos[0] = targetMap.mapPathPoints[i].RelativeInTangentUIXY;
        points[i].m_tangentsUIPos[1] = targetMap.mapPathPoints[i].RelativeOutTangentUIXY;
      }
    }
    // Redraws the dependent images once, after all points are copied.
    OnPointChanged();
  }

  public void SetTargetMap(CampaignSeasonMapAsset map) {
    targetMap = map;
    RevertToTargetMap();
  }

  /// <summary>
  /// Invoked programmatically when a point moves.
  /// In the current implementation it redraws all the UIBezierPathImages dependent on this.
  /// </summary>
  public void OnPointChanged() {
    if (dependantImages == null) {
      return;
    }

    for (int i = 0; i < dependantImages.Length; i++) {
      if (dependantImages[i] != null) {
        dependantImages[i].SetPathAndRedraw(this);
      }
    }
  }
}
