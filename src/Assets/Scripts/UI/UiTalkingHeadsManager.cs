using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The talking heads of the menus (campaign stories, daily knockout news): plays a conversation
/// moment by moment, a character portrait and a localised line each, advancing on tap. When the
/// last moment is done it hides itself and raises OnFinished, which the screens chain their next
/// step on. While it is up, the transition manager holds back the cross-promotion.
/// </summary>
public class UiTalkingHeadsManager : MonoBehaviour
{
    public delegate void TalkingHeadsFinished();

    /// <summary>
    /// Raised when a conversation has been played to its end.
    /// </summary>
    public static event TalkingHeadsFinished OnFinished;

    // These are set in inspector
    public Image Character;
    public LocaliseText TextLocaliser;
    public GameObject TapToContinue;

    private List<ConversationMoment> m_moments;
    private ConversationMoment m_currentMoment;
    private int m_currentMomentIndex = -1;

    /// <summary>
    /// True while a conversation is being played.
    /// </summary>
    public bool IsPlaying
    {
        get { return m_currentMoment != null; }
    }

    private void OnEnable()
    {
        // Nothing to say: stay hidden until a conversation is given.
        if (m_currentMoment == null)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (AppManager.Exists && AppManager.TransitionManager != null)
        {
            AppManager.TransitionManager.TalkingHeadBecomesActive(false);
        }
    }

    /// <summary>
    /// Starts playing a conversation. An empty or missing conversation finishes at once.
    /// </summary>
    public void Initialise(ConversationResource conversation)
    {
        m_moments = conversation != null ? conversation.ConversationMoments : null;
        m_currentMomentIndex = -1;
        m_currentMoment = GetNextMoment();

        if (m_currentMoment == null)
        {
            Finish();
            return;
        }

        gameObject.SetActive(true);
        if (AppManager.Exists && AppManager.TransitionManager != null)
        {
            AppManager.TransitionManager.TalkingHeadBecomesActive(true);
        }
        Populate();
    }

    /// <summary>
    /// Tap handler: moves on to the next moment, or ends the conversation after the last one.
    /// </summary>
    public void OnTapToContinue()
    {
        if (m_currentMoment == null)
        {
            return;
        }

        m_currentMoment = GetNextMoment();
        if (m_currentMoment != null)
        {
            Populate();
        }
        else
        {
            Finish();
        }
    }

    private void Populate()
    {
        if (Character != null)
        {
            if (string.IsNullOrEmpty(m_currentMoment.Character))
            {
                Character.gameObject.SetActive(false);
            }
            else
            {
                Character.sprite = Resources.Load<Sprite>(m_currentMoment.Character);
                Character.gameObject.SetActive(true);
            }
        }

        if (TextLocaliser != null)
        {
            TextLocaliser.Key = m_currentMoment.LocKey;
        }

        if (TapToContinue != null)
        {
            TapToContinue.SetActive(true);
        }
    }

    private ConversationMoment GetNextMoment()
    {
        if (m_moments != null && m_currentMomentIndex + 1 < m_moments.Count)
        {
            m_currentMomentIndex++;
            return m_moments[m_currentMomentIndex];
        }
        return null;
    }

    private void Finish()
    {
        m_currentMoment = null;
        m_moments = null;
        m_currentMomentIndex = -1;
        gameObject.SetActive(false);

        if (OnFinished != null)
        {
            OnFinished();
        }
    }
}
