using UnityEngine;

/// <summary>
/// Shakes the match's canvases on big moments: for a while, each shaken RectTransform is pushed off its rest
/// position by a random offset that dies down, then it is put back where it was. Instance is the scene's one;
/// one that shakes nothing is made if the scene has none.
/// </summary>
public class CanvasShakeManager : SingletonInstance<CanvasShakeManager>
{
    public RectTransform[] ShakenTransforms;

    private Vector2[] m_restPositions;
    private float m_duration;
    private float m_timeLeft;
    private float m_magnitude;

    public bool IsShaking { get { return m_timeLeft > 0f; } }

    /// <summary>Shakes for duration seconds, moving at most magnitude units from rest at the start.</summary>
    public void DoShake(float duration, float magnitude)
    {
        if (ShakenTransforms == null || ShakenTransforms.Length == 0 || duration <= 0f)
        {
            return;
        }

        if (!IsShaking)
        {
            m_restPositions = new Vector2[ShakenTransforms.Length];
            for (int i = 0; i < ShakenTransforms.Length; i++)
            {
                if (ShakenTransforms[i] != null)
                {
                    m_restPositions[i] = ShakenTransforms[i].anchoredPosition;
                }
            }
        }

        m_duration = duration;
        m_timeLeft = duration;
        m_magnitude = Mathf.Max(m_magnitude * (m_timeLeft / m_duration), magnitude);
    }

    private void Update()
    {
        if (!IsShaking)
        {
            return;
        }

        m_timeLeft -= Time.deltaTime;
        float strength = m_timeLeft > 0f ? m_magnitude * (m_timeLeft / m_duration) : 0f;

        for (int i = 0; i < ShakenTransforms.Length; i++)
        {
            if (ShakenTransforms[i] == null)
            {
                continue;
            }
            Vector2 offset = strength > 0f ? new Vector2(Random.Range(-strength, strength), Random.Range(-strength, strength)) : Vector2.zero;
            ShakenTransforms[i].anchoredPosition = m_restPositions[i] + offset;
        }

        if (m_timeLeft <= 0f)
        {
            m_timeLeft = 0f;
            m_magnitude = 0f;
        }
    }
}
