/*
 * Holds a rim light colour and intensity, and when the object is selected in the editor draws a
 * six-sided outline around it with rays along its forward axis, sized so the gizmo looks about the
 * same on screen at any distance.
 */
using UnityEngine;

public class RimLight : MonoBehaviour
{
    public Color Color;
    public float Intensity;
    void OnEnable() {}
    void OnDisable() {}

    void OnDrawGizmo()
    {
        Gizmos.DrawIcon(transform.position, "Light");
    }

    /// <summary>
    /// The six vertices run top, upper right, lower right, bottom, lower left, upper left and back
    /// to top, built from up and right offsets. Each vertex gets a forward ray six gizmo units
    /// long, and the centre gets one more.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 1, 0.4f);

        float gizmoSize = GetGizmoSize(transform.position);
        gizmoSize *= 0.2f;

        Vector3 lightForward = transform.forward * 6 * gizmoSize;
        Vector3 lightUp = transform.up * (gizmoSize);
        Vector3 lightUpRight = (transform.up * 0.575f + transform.right) * (gizmoSize);
        Vector3 lightUpLeft = (transform.up * 0.575f - transform.right) * (gizmoSize);

        Vector3 origin = transform.position + lightUp;
        Vector3 target = transform.position + lightUpRight;
        Gizmos.DrawRay(origin, lightForward);
        Gizmos.DrawLine(origin, target);
        origin = target;
        target = transform.position - lightUpLeft;
        Gizmos.DrawRay(origin, lightForward);
        Gizmos.DrawLine(origin, target);
        origin = target;
        target = transform.position - lightUp;
        Gizmos.DrawRay(origin, lightForward);
        Gizmos.DrawLine(origin, target);
        origin = target;
        target = transform.position - lightUpRight;
        Gizmos.DrawRay(origin, lightForward);
        Gizmos.DrawLine(origin, target);
        origin = target;
        target = transform.position + lightUpLeft;
        Gizmos.DrawRay(origin, lightForward);
        Gizmos.DrawLine(origin, target);
        origin = target;
        target = transform.position + lightUp;
        Gizmos.DrawRay(origin, lightForward);
        Gizmos.DrawLine(origin, target);

        Gizmos.DrawRay(transform.position, lightForward);
    }

    /// <summary>
    /// Returns a world-space size that looks about the same on screen. It measures how many pixels
    /// one world unit spans at the point's depth along the camera's forward axis and divides 80 by
    /// that. Example: 40 pixels per unit gives 2, which OnDrawGizmosSelected scales to 0.4. With no
    /// current camera it returns 20, and the Max stops a zero pixel span from dividing by zero.
    /// </summary>
    static float GetGizmoSize(Vector3 position)
    {
        const float kGizmoSize = 80.0f;
        var cam = Camera.current;
        position = Gizmos.matrix.MultiplyPoint(position);
        if (cam)
        {
            var camt = cam.transform;
            var camp = camt.position;
            var distance = Vector3.Dot(position - camp, camt.TransformDirection(new Vector3(0, 0, 1)));
            var a = cam.WorldToScreenPoint(camp + camt.TransformDirection(new Vector3(0, 0, distance)));
            var b = cam.WorldToScreenPoint(camp + camt.TransformDirection(new Vector3(1, 0, distance)));
            var magnitude = (a - b).magnitude;
            return kGizmoSize / Mathf.Max(magnitude, 0.0001f);
        }
        return 20.0f;
    }
}
