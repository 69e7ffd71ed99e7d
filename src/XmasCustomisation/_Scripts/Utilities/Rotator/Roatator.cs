/*
 * Spins the object about its local up axis, reading the angle in degrees from RotateY at a time
 * that advances by Speed per second and wraps at the curve's last key.
 */
using UnityEngine;

public class Roatator : MonoBehaviour {

    public AnimationCurve RotateY;
    public float Speed;

    private float m_time;

    void Update() {
        if (RotateY == null)
            return;

        m_time += Time.deltaTime * Speed;
        float endTime = RotateY.keys[RotateY.length - 1].time;
        if (m_time > endTime) {

            // Subtracting keeps the overshoot, so with endTime 2, an m_time of 2.1 becomes 0.1.
            m_time -= endTime;
        }

        float rotation = RotateY.Evaluate(m_time);

        transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.up);
    }
}
