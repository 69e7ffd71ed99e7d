/*
 * Plays a pooled sound from a skip offset at zero volume, then fades its volume in along an
 * animation curve over real time, tracking each fade while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SFXShortFadeAudioEvent : SFXAudioEvent
{
    private class AudioFadeInContext
    {
        public AudioSource Source;
        public float FadeTimeTotal;
    }

    [SerializeField]
    private AnimationCurve m_fadeInCurve = null;

    [SerializeField]
    private float m_skipTime = 0.0f;

    private List<AudioFadeInContext> m_contexts = new List<AudioFadeInContext>();

    //NOTE: Be careful, using unmanaged/non pooling audio could drastically affect performance.
    public void PlaySFXFaded( SFXAudioKey key )
    {
        AudioFadeInContext fadeInContext = new AudioFadeInContext();
        fadeInContext.Source = AppManager.SFXPool.PlaySound( key, false, 0.0f );
        // The fade length is the time of the curve's last key, so the curve needs at least one
        // key.
        fadeInContext.FadeTimeTotal = m_fadeInCurve.keys[ m_fadeInCurve.keys.Length - 1 ].time;

        fadeInContext.Source.time = m_skipTime;
        fadeInContext.Source.volume = 0.0f;

        m_contexts.Add( fadeInContext );

        StartCoroutine( FadeInSound( fadeInContext ) );
    }

    private IEnumerator FadeInSound( AudioFadeInContext context )
    {
        float startTime = Time.realtimeSinceStartup;
        // Real time is used, so the fade ignores Time.timeScale.
        while(Time.realtimeSinceStartup - startTime < context.FadeTimeTotal)
        {
            float tValue = Time.realtimeSinceStartup - startTime;
            context.Source.volume = m_fadeInCurve.Evaluate( tValue );
            yield return 0;
        }

        // Evaluating at the end time sets the curve's final volume exactly, since the loop can
        // exit between frames short of it.
        context.Source.volume = m_fadeInCurve.Evaluate( context.FadeTimeTotal );

        m_contexts.Remove( context );
    }
}
