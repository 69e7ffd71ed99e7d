/*
 * Draws a four-segment pie chart from stacked Image fills, with index 0 the worst segment and 3
 * the best. SetProportions snaps the fills at once. LerpToProportions stores the previous values
 * as a start point and lets Update call ShowLerpedProportion each frame until the blend reaches 1.
 * Glow images copy the circle fill amounts, and ShowGlowOnSegment chooses which single glow is
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class UiPieChart : MonoBehaviour
{
    #region Public Attributes

    public Image[] CirclesWorstToBest;
    public Image[] GlowsWorstToBest;

    #endregion

    #region Private Attributes
    /// <summary>
    /// Holds the last values set, or the target while a blend runs.
    /// </summary>
    private float[] m_currentProportions;
    private float[] m_lerpFromProportions;
    private float m_lerpValue;          // 0..1
    /// <summary>
    /// Stored as a reciprocal so Update can multiply instead of divide.
    /// </summary>
    private float m_lerpDurationInverse;
    private bool m_proportionsAnimating;

    private CodeAnimationClassic m_cachedAnimation;
    #endregion

    #region Properties
    public bool ProportionsAnimating { get { return m_proportionsAnimating; } }
    #endregion

    #region MonoBehaviour

    private void Start()
    {
        ShowGlowOnSegment(-1);
    }

    private void Update()
    {
        if (m_proportionsAnimating)
        {
            // With a 0.5 second duration the step is 2 per second, so the blend takes about 30
            // frames at 60 fps. Clamping to 1 makes the last frame show the target exactly.
            m_lerpValue += Time.deltaTime * m_lerpDurationInverse;
            if (m_lerpValue >= 1f)
            {
                m_lerpValue = 1f;
                m_proportionsAnimating = false;
            }

            ShowLerpedProportion();
        }
    }
    #endregion

    #region Internal Methods

    private Image PieImage(int index, bool userHasPossession = true)
	{
        if (userHasPossession)
        {
		    return CirclesWorstToBest[index];
        }

        // Reverses the lookup, so index 0 returns element 3. Index must be 0 to 3.
        return CirclesWorstToBest[3 - index];
	}

	// Given a colour which has been normalised so its max component is 1,
	// we scale it so that the largest component is equal to maxRegister (which will be less than 1)
	private Color ScaleColor(Color inColor, float maxRegister)
	{
		// Example: (1, 0.5, 0) with maxRegister 0.8 gives a scale of 0.8 and returns (0.8, 0.4,
		// 0). Black becomes grey at maxRegister.
		float maxComponent = Mathf.Max(new float[] { inColor.r, inColor.g, inColor.b });
		if (maxComponent == 0)
			return new Color(maxRegister, maxRegister, maxRegister);

		float scale = maxRegister / maxComponent;

		return new Color(Mathf.Clamp01(inColor.r * scale), Mathf.Clamp01(inColor.g * scale), Mathf.Clamp01(inColor.b * scale));
	}

    private Color GetGrey(float greyValue)
    {
        return new Color(greyValue, greyValue, greyValue);
    }

    public void LerpToProportions(float lerpDuration, params float[] proportions)
    {
        // On the first call there is nothing to blend from, so the values are set at once.
        if (m_currentProportions == null || lerpDuration == 0f)
        {
            SetProportions(proportions);
            return;
        }

        bool valuesChanged = false;
        // Only indices present in both arrays are compared. Changes of 0.01 or less count as no
        // change and leave any running blend alone.
        for (int i=0; i < proportions.Length; ++i)
        {
            if (i < m_currentProportions.Length && Mathf.Abs(proportions[i] - m_currentProportions[i]) > 0.01f)
            {
                valuesChanged = true;
                break;
            }
        }

        if (!valuesChanged)
            return;

        m_lerpFromProportions = m_currentProportions;
        m_currentProportions = proportions;
        m_lerpValue = 0f;
        // A negative duration gives a one-second blend.
        m_lerpDurationInverse = lerpDuration > 0f ? 1f / lerpDuration : 1f;
        m_proportionsAnimating = true;

        CodeAnimationStandardCurves.ClassicAnimation(this.gameObject, "PieChart_OutlineFlash", false);
    }

    public void SetProportions(params float[] proportions)
    {
        if (proportions.Length != 4)
        {
            Log.Debug(this + " SetProportions failed, num parameters should be 4, was instead " + proportions.Length);
            return;
        }
        
        if (CirclesWorstToBest.Length != 4)
        {
            Log.Debug(this + " SetProportions failed, CirclesWorstToBest should have 4 elements, instead has " + CirclesWorstToBest.Length);
            return;
        }

        m_currentProportions = proportions;

        float origin = 0f;
		// Each fill is its own share plus every better share. For (0.1, 0.2, 0.3, 0.4) the fills
		// are 1.0, 0.9, 0.7 and 0.4 for indices 0 to 3.
		for (int i=3; i >= 0; --i)
        {
            origin += proportions[i];
			CirclesWorstToBest[i].fillAmount = origin;

            // A zero share hides its image, so it adds no visible segment.
            CirclesWorstToBest[i].gameObject.SetActive(proportions[i] > 0);

            // There may be fewer glows than circles; only the glows present track the fills.
            if (i < GlowsWorstToBest.Length)
            {
		        GlowsWorstToBest[i].fillAmount = origin;
            }
        }

        // Setting values directly cancels any blend in progress.
        m_proportionsAnimating = false;
    }

    private void ShowLerpedProportion()
    {
        float origin = 0f;
        for (int i=3; i >= 0; --i)
        {
            float proportion = Mathf.Lerp(m_lerpFromProportions[i], m_currentProportions[i], m_lerpValue);
            origin += proportion;
            CirclesWorstToBest[i].gameObject.SetActive(proportion > 0);
 			CirclesWorstToBest[i].fillAmount = origin;
            
            if (i < GlowsWorstToBest.Length)
            {
		        GlowsWorstToBest[i].fillAmount = origin;
            }
        }
    }

    public void ShowGlowOnSegment(int segmentWorstToBest) 
    {
        //segment < 0 means no glow
        for (int i=0; i < GlowsWorstToBest.Length; ++i)
        {
            // A negative or out-of-range index hides every glow.
            GlowsWorstToBest[i].gameObject.SetActive(i == segmentWorstToBest);
        }

        if (segmentWorstToBest >= 0)
        {
            CodeAnimationStandardCurves.ClassicAnimation(gameObject, "PieChart_Flash");
        }
    }

     public bool IsGlowAnimating() 
     {
        if (m_cachedAnimation == null)
        {
            m_cachedAnimation = GetComponent<CodeAnimationClassic>();
        }   
        // Expects a CodeAnimationClassic on the same GameObject. It is looked up once and then
        // cached. The frame on which the animation stops still counts as animating.
        return m_cachedAnimation.IsRegularAnimating || m_cachedAnimation.FramesSinceStopped < 1;
     }

    #endregion
}
