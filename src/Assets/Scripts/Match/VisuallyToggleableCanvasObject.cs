using UnityEngine;

/// <summary>
/// A canvas object of the match screen that is shown and hidden without being deactivated, so that its
/// scripts keep running while it is hidden: hiding disables its Canvas and makes its CanvasGroup
/// transparent and unclickable. Its children keep their own active states. Subclasses set themselves
/// up in Init, which runs on Awake.
/// </summary>
public class VisuallyToggleableCanvasObject : MonoBehaviour
{
    private Canvas m_canvas;
    private CanvasGroup m_canvasGroup;
    private bool m_isVisible = true;
    private bool m_initialised;

    public bool IsVisible { get { return m_isVisible; } }

    private void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        if (m_initialised)
        {
            return;
        }
        m_initialised = true;

        m_canvas = GetComponent<Canvas>();
        m_canvasGroup = GetComponent<CanvasGroup>();
        if (m_canvasGroup == null)
        {
            m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        m_isVisible = m_canvasGroup.alpha > 0f && (m_canvas == null || m_canvas.enabled);
    }

    public void SetVisible(bool isVisible)
    {
        if (!m_initialised)
        {
            Init();
        }

        m_isVisible = isVisible;

        if (m_canvas != null)
        {
            m_canvas.enabled = isVisible;
        }
        m_canvasGroup.alpha = isVisible ? 1f : 0f;
        m_canvasGroup.interactable = isVisible;
        m_canvasGroup.blocksRaycasts = isVisible;
    }
}
