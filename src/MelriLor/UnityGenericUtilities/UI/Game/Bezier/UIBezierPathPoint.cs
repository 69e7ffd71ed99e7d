using UnityEngine;

public class UIBezierPathPoint : MonoBehaviour
{
  public RectTransform m_rectTransform;
  public Vector2[] m_tangentsUIPos;
  public UIBezierPath path;

  public bool keepTangentsAligned = true;

  /// <summary>
  /// Get a cubic bezier point at a certain index.
  /// If index is above 0 and 1, it will return UI position.
  /// If index is 0, it will return the first tangent.
  /// If index is 1, it will return the second tangent.
  /// </summary>
  /// <param name="index">An index between 0 and 2.</param>
  public Vector3 GetPointAtIndex(int index) {
    return (index < 2) ? m_rectTransform.TransformPoint(m_tangentsUIPos[index]) : m_rectTransform.TransformPoint(Vector2.zero);
  }

  public Vector2 GetUIPointAtIndex(int index) {
    return (index < 2) ? m_tangentsUIPos[index] : m_rectTransform.anchoredPosition;
  }

  /// <summary>
  /// Sets the point at a certain index.
  /// If index is above 0 and 1, it won't do anything.
  /// If index is 0, it will update the first tangent.
  /// If index is 1, it will update the second tangent.
  /// </summary>
  /// <param name="index">An index between 0 and 2.</param>
  /// <param name="point">A point for a tangent.</param>
  public void SetPointAtIndex(int index, Vector3 point) {
    if (index < 2) {
      m_tangentsUIPos[index] = m_rectTransform.InverseTransformPoint(point);
      if (keepTangentsAligned) {
        AlignTangents((index == 0) ? 1 : 0);
      }
    }
  }

  void AlignTangents(int targetIdx) {
    int anotherIdx = (targetIdx == 0) ? 1 : 0;
    m_tangentsUIPos[targetIdx] = -m_tangentsUIPos[anotherIdx];
  }

  void Reset() {
    m_rectTransform = transform.GetComponent<RectTransform>();
    m_tangentsUIPos = new Vector2[2];
    m_tangentsUIPos[0] = Vector2.left * 50f;
    m_tangentsUIPos[1] = Vector2.right * 50f;
  }
}
