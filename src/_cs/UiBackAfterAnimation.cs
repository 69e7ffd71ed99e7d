/*
 * Plays an exit animation when back is pressed. When the animation reports it has finished, this
 * fires the inspector event and, if DoBackOnAnimFinished is set, asks the transition manager to go
 * back one frame later.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class UiBackAfterAnimation : MonoBehaviour
{
    public UnityEvent OnAnimationFinshed;

    public bool DoBackOnAnimFinished = true;

    private Animator m_animator;

    public event System.Action BackButtonActivated;

    // Use this for initialization
    private void Start()
    {
        m_animator = GetComponent<Animator>();
    }

    public void OnBackButtonPressed()
    {
        // The animator is null until Start runs, so a press before then skips the trigger but
        // still raises the event.
        if (m_animator != null) {
            m_animator.SetTrigger("Exit");
        }
        if (BackButtonActivated != null) {
            BackButtonActivated();
        }
    }

    public void FadeOut()
    {
        if (m_animator != null) {
            m_animator.SetTrigger("FadeToBlack");
        }
    }

    public void OutAnimationFinished()
    {
        OnAnimationFinshed.Invoke();
        if (DoBackOnAnimFinished) {
            StartCoroutine(DoBack());
        }
    }

    public IEnumerator DoBack()
    {
        yield return 0;// Wait a frame: calling 'back pressed' directly from the anim callback caused stack issues
        AppManager.TransitionManager.BackPressed();
    }
}
