/*
 * Plays clips by name on the object's Unity Animation component while tracking whether a clip is
 * running and the frame on which it last stopped. Start halts any playback and turns off automatic
 * play. PlayRegularAnimation stops the previous clip and starts the new one. When asked,
 * SetRegularAnimating reports the start and the stop to CodeAnimationStandardCurves.
 */
using MelriLor.Core;
using UnityEngine;

public class CodeAnimationClassic : MonoBehaviour {
    private string m_currentAnimString = string.Empty;

    private bool m_isRegularAnimating;
    public bool IsRegularAnimating { get { return m_isRegularAnimating; } }

    private bool m_registerWithManagerCount;

    private int m_frameCountWhenStopped;
    /// <summary>
    /// Counts frames from the last time animating ended; before any stop it equals Time.frameCount,
    /// since the stored frame starts at 0.
    /// </summary>
    public int FramesSinceStopped { get { return Time.frameCount - m_frameCountWhenStopped; } }

    private Animation m_myAnimation;
    public Animation MyAnimation {
        get {
            if (m_myAnimation == null)
                m_myAnimation = gameObject.GetComponent<Animation>();
            return m_myAnimation;
        }
    }

    private void Start() {
        if (MyAnimation != null) {
            StopAnimation();
            MyAnimation.playAutomatically = false;
        }
    }

    /// <summary>
    /// Only real changes are recorded, so the manager sees one add for each start and one subtract
    /// for each stop.
    /// </summary>
    private void SetRegularAnimating(bool newValue) {
        if (m_isRegularAnimating == newValue)
            return;
        m_isRegularAnimating = newValue;
        if (!m_isRegularAnimating)
            m_frameCountWhenStopped = Time.frameCount;

        if (m_registerWithManagerCount)
            CodeAnimationStandardCurves.AddOrSubtractClassicAnimation(this, m_isRegularAnimating);
    }

    public void PlayRegularAnimation(string animationName, bool registerWithManagerCount) {
        // Stopping first reports the old clip's end under its old registration flag, before that
        // flag is replaced below.
        if (m_isRegularAnimating) {
            StopAnimation();
        }
        if (MyAnimation != null) {
            if (m_currentAnimString == animationName)
                m_myAnimation.Stop();
            // If Play returns false, the state stays not-animating and the registration flag is
            // left unchanged.
            if (MyAnimation.Play(animationName)) {
                m_registerWithManagerCount = registerWithManagerCount;
                m_currentAnimString = animationName;
                SetRegularAnimating(true);
            }
        }
    }

    public void StopAnimation() {
        if (MyAnimation != null) {
            MyAnimation.Stop();
            m_currentAnimString = string.Empty;
            SetRegularAnimating(false);
        }
    }

    public void AnimationEndsTrigger() {
        SetRegularAnimating(false);
        m_currentAnimString = string.Empty;
    }

    public void ShakeScreen() {
        MatchFlowManager.Instance.ShakeScreen();
    }

}
