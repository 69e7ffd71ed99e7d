using UnityEngine;

public static class BezierUtilities {


  /// <summary>
  /// Each point has a multiplier associated with it. Bernstein polynomials are the weights we give to each multiplier. 
  /// Each weight goes between 0 and 1, which are calculated based on the t (normalized value that goes from 0 to 1).
  /// Finally we add the vector multiply product and the result will be a point tha corresponds to the 't' provided between 0 and 1
  /// </summary>
  /// <param name="p0">The starting point.</param>
  /// <param name="p1">The control point once leaving p0.</param>
  /// <param name="p2">The control point once before the finish p3.</param>
  /// <param name="p3">The finish point.</param> 
  /// <param name="t">How close we are from p0 (where 0 <= t <= 1)</param>
  /// <returns></returns>
  public static Vector3 GetPointCubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
    t = Mathf.Clamp01(t);
    float oneMinusT = 1f - t;
    return (oneMinusT * oneMinusT * oneMinusT * p0) +
        (3f * oneMinusT * oneMinusT * t * p1) +
        (3f * oneMinusT * t * t * p2) +
        (t * t * t * p3);
  }

  /// <summary>
  /// Find out the tangent when we are at 't' parameteric value.
  /// It has been obtained derivating first the cubiic bezier curve.
  /// </summary>
  /// <param name="p0">The starting point.</param>
  /// <param name="p1">The control point once leaving p0.</param>
  /// <param name="p2">The control point once before the finish p3.</param>
  /// <param name="p3">The finish point.</param>
  /// <param name="t">How close we are from p0 (where 0 <= t <= 1)</param>
  /// <returns></returns>
  public static Vector3 GetFirstDerivativeCubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
    t = Mathf.Clamp01(t);
    float oneMinusT = 1f - t;
    return 3f * oneMinusT * oneMinusT * (p1 - p0) +
        6f * oneMinusT * t * (p2 - p1) +
        3f * t * t * (p3 - p2);
  }




}
