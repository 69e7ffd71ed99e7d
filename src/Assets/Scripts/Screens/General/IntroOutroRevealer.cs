using UnityEngine;
using MelriLor.Core;

/// <summary>
/// Used as part of the sequence of animating between match screens
/// </summary>
public class IntroOutroRevealer : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {

        m_isCurrentlyVisible = StartVisible;
        if (StartVisible)
        {
            if (ImmediatelyReveal)
                UncoverScreen();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!m_isCurrentlyVisible && m_uncoverScreenFrameDelay > 0)
        {
            m_uncoverScreenFrameDelay--;
            if (m_uncoverScreenFrameDelay <= 0)
            {
                UncoverScreenPrivate();
            }
        }
    }

    public Animation MyAnimation
    {
        get
        {
            if (m_myAnimation == null)
            {
                m_myAnimation = gameObject.GetComponent<Animation>();
            }

            return m_myAnimation;
        }
    }

    /// <summary>
    /// Meant for levels where there are multiple animation things that need to happen in sequence
    /// </summary>
    /// <returns>True only when the animation has finished entirely</returns>
    public bool PollToCoverScreen()
    {
        // Call this cover screen to ensure that it is covered
        if (!m_isCurrentlyVisible)
        {
            CoverScreen();
        }

        if (m_isInTransition)
        {
            return false;
        }

        return true;
    }

    public bool PollToRevealScreen()
    {
        // Call uncover screen to ensure that it is uncovered
        if (m_isCurrentlyVisible)
        {
            UncoverScreen();
        }

        if (m_isInTransition || m_uncoverScreenFrameDelay > 0)
        {
            return false;
        }

        return true;
    }

    public void CoverScreen()
    {
        if (m_isCurrentlyVisible)
            return;

        m_isInTransition = true;
        gameObject.SetActive(true);
        m_isCurrentlyVisible = true;

        PlayAnimation("MatchIntro_Cover");
        m_uncoverScreenFrameDelay = 0;
    }

    // Cover before uncover for some reason, even though we're going from covered to uncvoerd
    // I know its a bit confusing, but this is how the animations were set up
    public void UncoverScreen()
    {
        if (!m_isCurrentlyVisible)
            return;

        m_isInTransition = true;
        gameObject.SetActive(true);

        m_isCurrentlyVisible = false;

        // Unfortunately this has come from the get-go
        // We need to wait until Unity has redrawn the ui with the screen set to uncovered
        // Otherwise you get a flash of the covered screen
        m_uncoverScreenFrameDelay = 2;
    }

    private void UncoverScreenPrivate()
    {
        PlayAnimation("MatchIntro_Uncover");
    }

    public void CoverThenUncover()
    {
        if (m_isCurrentlyVisible)
        {
            return;
        }

        CoverScreen();
        m_uncoverWhenCoverFinished = true;
    }

    // Very simple to use if you need to use it, we just set the animation and play what we need
    private void PlayAnimation(string theAnimation)
    {
        if (MyAnimation != null)
        {
            MyAnimation.Play(theAnimation);
        }
    }

    public void AnimationEndsTrigger()
    {
        m_isInTransition = false;

        if (m_isCurrentlyVisible && m_uncoverWhenCoverFinished)
        {
            m_uncoverWhenCoverFinished = false;
            UncoverScreen();
        }
        else if (!m_isCurrentlyVisible)
        {
            gameObject.SetActive(false);
        }
    }

    public bool IsInTransition
    {
        get { return m_isInTransition; }
    }

    public bool IsCurrentlyVisible
    {
        get { return m_isCurrentlyVisible; }
    }

    public bool StartVisible = true;
    public bool ImmediatelyReveal = true;

    private Animation m_myAnimation;
    private bool m_uncoverWhenCoverFinished;
    private bool m_isInTransition;
    private bool m_isCurrentlyVisible;
    private int m_uncoverScreenFrameDelay;
}
