using AthleteModel;
using UnityEngine;

/// <summary>
/// One of the two athletes acted in a highlight: the highlight manager queues the athlete of the next moment
/// (the model is set up while the current moment plays), then advances to it, and the populator shows the
/// model and plays the moment's animation on it. An athlete of the opponent's team wears the opponent's
/// colours.
/// </summary>
public class HighlightAthletePopulator : MonoBehaviour
{
    public GameObject AthleteModel;
    public Transform BallLocator;

    private AthleteInstance m_currentAthlete;
    private string m_currentAnimation;

    private AthleteInstance m_queuedAthlete;
    private string m_queuedAnimation;
    private bool m_queuedReady = true;

    public AthleteInstance AthleteInstance { get { return m_currentAthlete; } }
    public string CurrentAnimation { get { return m_currentAnimation; } }

    /// <summary>True once the queued athlete's model is ready to be shown.</summary>
    public bool CanAdvance { get { return m_queuedReady; } }

    /// <summary>Sets up the athlete of the next moment; a null athlete means nobody is shown in it.</summary>
    public void QueueAthlete(AthleteInstance athlete, bool isOpponent, string animation)
    {
        m_queuedAthlete = athlete;
        m_queuedAnimation = animation;

        bool needsModel = athlete != null && AthleteModel != null && AthleteModel.GetComponent<AthleteModelComponent>() != null;
        m_queuedReady = !needsModel;
        if (needsModel)
        {
            AthleteInstance queued = athlete;
            AppManager.AthleteFactory.SetupTeamAthlete(athlete, AthleteModel, ModelPoseMap.None, model =>
            {
                if (m_queuedAthlete == queued)
                {
                    m_queuedReady = true;
                }
            }, false, isOpponent);
        }
    }

    /// <summary>Makes the queued athlete the current one, shows it and plays its animation.</summary>
    public void Advance()
    {
        m_currentAthlete = m_queuedAthlete;
        m_currentAnimation = m_queuedAnimation;
        m_queuedAthlete = null;
        m_queuedAnimation = null;
        m_queuedReady = true;

        bool visible = m_currentAthlete != null;
        SetModelVisible(visible);
        if (visible && !string.IsNullOrEmpty(m_currentAnimation))
        {
            Animator animator = AthleteModel.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.Play(m_currentAnimation, 0, 0f);
            }
        }
    }

    /// <summary>Hides the athlete between moments; the athlete stays current.</summary>
    public void Hide()
    {
        SetModelVisible(false);
    }

    /// <summary>Forgets the current and the queued athlete and hides the model.</summary>
    public void Clear()
    {
        m_currentAthlete = null;
        m_currentAnimation = null;
        m_queuedAthlete = null;
        m_queuedAnimation = null;
        m_queuedReady = true;
        SetModelVisible(false);
    }

    private void SetModelVisible(bool isVisible)
    {
        if (AthleteModel != null)
        {
            AthleteModel.SetActive(isVisible);
        }
    }
}
