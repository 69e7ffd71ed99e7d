using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class MoraleBar : MonoBehaviour
{
    public Image BarFill;
	public GameObject HighMorale;

	private bool m_highMoraleActive = false;

    private float m_currentFill = 0f;
    private float m_targetFill = 0f;
    private float m_animPeriod = 0f;
    private float m_animTimer = 0f;
    private bool m_isAnimating = false;
	
	// Update is called once per frame
	void Update () {

        if (m_isAnimating)
        {
            m_animTimer += MatchFlowManager.AnimDeltaTime;
            if (m_animTimer >= m_animPeriod)
            {
                SetFillProportion(1f);
                m_currentFill = m_targetFill;
                m_isAnimating = false;
            }
            else
            {
                SetFillProportion(m_animTimer / m_animPeriod);
            }
        }

	}

    public Color Color { set { if (BarFill != null)BarFill.color = value; } }
    public float FillAmount { set { if (BarFill != null)BarFill.fillAmount = value; } }

    void SetFillProportion(float proportion)
    {
        float t = CodeAnimationStandardCurves.Instance.EaseInAndOut.Evaluate(proportion);
        float newValue = Mathf.Lerp(m_currentFill, m_targetFill, t);
        FillAmount = newValue;

		if (HighMorale != null && m_highMoraleActive != newValue >= 0.8f) 
		{
			m_highMoraleActive = !m_highMoraleActive;
			DarkinatorManager.Instance.SetUndarkenedObjectActive (HighMorale, m_highMoraleActive);
		}
    }

    public void SnapFill(float newValue)
    {
        FillAmount = newValue;
        m_currentFill = newValue;
        m_targetFill = newValue;
        m_isAnimating = false;
    }

    public void AnimateToFill(float newValue, float period)
    {
        m_targetFill = newValue;
        m_isAnimating = true;
        m_animPeriod = period;
        m_animTimer = 0f;

        CodeAnimationStandardCurves.ClassicAnimation( gameObject, "MoraleBar_Flash", false );
    }
}
