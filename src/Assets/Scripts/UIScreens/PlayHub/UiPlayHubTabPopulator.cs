using UnityEngine;
using MelriLor.UI;

/// <summary>
/// A tab of the Play hub (Campaign, Daily Knockout, Tournament): its selected look, a timer line
/// (a countdown or the current season), an extra line naming the current round, and the flag
/// that tells the player something new is waiting behind the tab.
/// </summary>
public class UiPlayHubTabPopulator : MonoBehaviour
{
    public GameObject SelectedState;
    public GameObject UnselectedState;

    public GameObject TimerParent;
    public SmartText Timer;

    public GameObject ExtraParent;
    public LocaliseText Extra;

    public GameObject NotifyFlag;

    private bool m_selected;
    private string m_timerText = string.Empty;
    private string m_extraKey = string.Empty;
    private bool m_timerVisible;
    private bool m_extraVisible;

    /// <summary>
    /// Whether the tab is the one being shown.
    /// </summary>
    public bool Selected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            if (SelectedState != null)
            {
                SelectedState.SetVisible(m_selected);
            }
            if (UnselectedState != null)
            {
                UnselectedState.SetVisible(!m_selected);
            }
        }
    }

    /// <summary>
    /// The (already translated) text of the timer line.
    /// </summary>
    public string TimerText
    {
        get { return m_timerText; }
        set
        {
            m_timerText = value ?? string.Empty;
            if (Timer != null)
            {
                Timer.SetText(m_timerText);
            }
        }
    }

    /// <summary>
    /// The localisation key of the extra line.
    /// </summary>
    public string ExtraKey
    {
        get { return m_extraKey; }
        set
        {
            m_extraKey = value ?? string.Empty;
            if (Extra != null)
            {
                Extra.SetKey(m_extraKey);
            }
        }
    }

    public bool TimerVisible
    {
        get { return m_timerVisible; }
        set
        {
            m_timerVisible = value;
            if (TimerParent != null)
            {
                TimerParent.SetVisible(m_timerVisible);
            }
        }
    }

    public bool ExtraVisible
    {
        get { return m_extraVisible; }
        set
        {
            m_extraVisible = value;
            if (ExtraParent != null)
            {
                ExtraParent.SetVisible(m_extraVisible);
            }
        }
    }

    /// <summary>
    /// Shows or hides the "something new" flag on the tab.
    /// </summary>
    public void ShowNotifyFlag(bool show)
    {
        if (NotifyFlag != null)
        {
            NotifyFlag.SetVisible(show);
        }
    }
}
