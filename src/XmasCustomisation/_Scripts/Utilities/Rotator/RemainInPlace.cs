/*
 * Pulls the object back toward the world position and rotation it had at Start, closing a
 * KeepStrength × deltaTime fraction of the remaining gap each frame.
 */
using UnityEngine;

public class RemainInPlace : MonoBehaviour {

    public float KeepStrength;

    private Vector3 m_originalPos;
    private Quaternion m_originalRotation;

    void Start() {
        m_originalPos = transform.position;
        m_originalRotation = transform.rotation;
    }

    void Update() {
        // Example: KeepStrength 5 at 60 fps gives t ≈ 0.083, about 8% of the gap per frame; Lerp
        // clamps t at 1, which snaps the object straight back.
        Vector3 pos = Vector3.Lerp(transform.position, m_originalPos, KeepStrength * Time.deltaTime);
        Quaternion rotation = Quaternion.Slerp(transform.rotation, m_originalRotation, KeepStrength * Time.deltaTime);
        transform.position = pos;
        transform.rotation = rotation;
    }
}
