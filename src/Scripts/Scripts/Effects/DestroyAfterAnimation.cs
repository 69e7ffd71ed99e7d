/*
 * Destroys its game object once its Animator, or else its Animation, finishes. Update first waits
 * for playback to start, then for layer 0 to reach normalized time 1 or for the Animation to stop.
 * Registering with a MatchCallout bumps a shared animating count once, and Destroy undoes that and
 * notifies the callout.
 */
using UnityEngine;

[AddComponentMenu("College Football/Effects/Destroy After Animation")]
public class DestroyAfterAnimation : MonoBehaviour {
  private Animator m_animator;
  private Animation m_animation;
  /// <summary>
  /// Stops destruction from firing before playback has begun.
  /// </summary>
  private bool m_isPlaying;

  private MatchCallout m_registeredWithMatchCallout = null;
  
  void OnEnable() {
    m_isPlaying = false;
    m_animator = GetComponent<Animator>();
    m_animation = GetComponent<Animation>();
  }
  
  void Update() {
    if (!m_isPlaying) {
      if (m_animator != null) {
        if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0) {
          m_isPlaying = true;
        }
        return;
      } else if (m_animation != null) {
        if (m_animation.isPlaying) {
          m_isPlaying = true;
        }
        return;
      }
    } else {
      if (m_animator != null) {
        if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
          Destroy();
        }
        return;
      } else if (m_animation != null) {
        if (!m_animation.isPlaying) {
          Destroy ();
        }
        return;
      }
    }
  }

  public void RegisterWithMatchCallout(MatchCallout theCallout) {
    // Only the first registration increments, which matches the single decrement in Destroy.
    if (m_registeredWithMatchCallout == null) {
      CodeAnimationStandardCurves.AddOrSubtractAnimatingThing(1);
    }
    m_registeredWithMatchCallout = theCallout;
  }

  public void Destroy() {
    if (m_registeredWithMatchCallout != null) {
      m_registeredWithMatchCallout.DestroyAfterAnimationFinished();
      CodeAnimationStandardCurves.AddOrSubtractAnimatingThing(-1);
      m_registeredWithMatchCallout = null;
    }
    DestroyObject(gameObject);
  }
}
