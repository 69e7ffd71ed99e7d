using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Text that shows a number and ticks up or down to a new value over a short time (the yardage of a play
/// card, a score). A text override (the points of a scoring play) replaces the number until it is cleared.
/// </summary>
public class ValueTickerText : MonoBehaviour
{
    public Text TargetText;
    public float TickDuration = 0.5f;
    public string NumberFormat = "0";

    private float m_displayedValue;
    private float m_fromValue;
    private float m_targetValue;
    private float m_tickTimer;
    private bool m_isTicking;
    private string m_textOverride;

    public float Value { get { return m_targetValue; } }
    public float DisplayedValue { get { return m_displayedValue; } }
    public bool IsTicking { get { return m_isTicking; } }
    public bool HasTextOverride { get { return m_textOverride != null; } }

    private Text TheText
    {
        get
        {
            if (TargetText == null)
            {
                TargetText = GetComponent<Text>();
            }
            return TargetText;
        }
    }

    private void Update()
    {
        if (!m_isTicking)
        {
            return;
        }

        m_tickTimer += Time.deltaTime;
        float proportion = Mathf.Clamp01(m_tickTimer / TickDuration);
        m_displayedValue = Mathf.Lerp(m_fromValue, m_targetValue, proportion);
        if (proportion >= 1f)
        {
            m_displayedValue = m_targetValue;
            m_isTicking = false;
        }
        Refresh();
    }

    /// <summary>Ticks from the value shown to the new one, and drops any text override.</summary>
    public void AnimateToValue(float newValue)
    {
        m_textOverride = null;
        m_fromValue = m_displayedValue;
        m_targetValue = newValue;
        m_tickTimer = 0f;
        m_isTicking = TickDuration > 0f && !Mathf.Approximately(m_fromValue, m_targetValue) && gameObject.activeInHierarchy;
        if (!m_isTicking)
        {
            m_displayedValue = newValue;
        }
        Refresh();
    }

    /// <summary>Shows the value at once; the text override stays unless clearTextOverride is set.</summary>
    public void SnapValue(float newValue, bool clearTextOverride = false)
    {
        if (clearTextOverride)
        {
            m_textOverride = null;
        }
        m_isTicking = false;
        m_fromValue = newValue;
        m_targetValue = newValue;
        m_displayedValue = newValue;
        Refresh();
    }

    /// <summary>Shows this text instead of the number.</summary>
    public void SetTextOverride(string text)
    {
        m_textOverride = text;
        m_isTicking = false;
        m_displayedValue = m_targetValue;
        Refresh();
    }

    private void Refresh()
    {
        if (TheText == null)
        {
            return;
        }
        TheText.text = m_textOverride ?? m_displayedValue.ToString(NumberFormat);
    }
}
