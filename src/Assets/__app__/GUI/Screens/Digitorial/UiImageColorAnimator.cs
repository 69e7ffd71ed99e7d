/*
 * Eases an Image's colour toward a target colour, or back to the colour it had at Start, running
 * one coroutine at a time. Each call stops the running animation first, so the new one starts from
 * whatever colour is currently shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UiImageColorAnimator : MonoBehaviour 
{
    #region Public Attributes

    public Image image;

    public Color targetColor;

    [Tooltip("The greater this value the faster the animation")]
    public float animationTimeLerpFactor = 5.0f;
    #endregion

    #region Private Attributes
    private Color m_normalColor;
    private Coroutine m_colorAnimation;
    #endregion

    #region MonoBehaviour
    private void Start()
    {
        // Captures the resting colour; AnimateOut and ResetToDefault both return to it.
        m_normalColor = image.color;
    }
    #endregion

    #region Public Methods
    public void AnimateIn()
    {
        if (m_colorAnimation != null)
        {
            StopCoroutine(m_colorAnimation);
        }

        m_colorAnimation = StartCoroutine(ColorAnimation(targetColor));
    }

    public void AnimateOut()
    {
        if (m_colorAnimation != null)
        {
            StopCoroutine(m_colorAnimation);
        }

        m_colorAnimation = StartCoroutine(ColorAnimation(m_normalColor));
    }

    public void ResetToDefault()
    {
        if (m_colorAnimation != null)
        {
            StopCoroutine(m_colorAnimation);
        }

        image.color = m_normalColor;
    }
    #endregion

    #region Private Methods
    private IEnumerator ColorAnimation(Color c)
    {
        while (!AreColorsCloseEnough(image.color, c))
        {
            // Each frame covers deltaTime × factor of the remaining gap. At 60 fps with a factor
            // of 5 that is about 8%, so the colour slows down as it nears the target.
            image.color = Color.LerpUnclamped(image.color, c, Time.deltaTime * animationTimeLerpFactor);
            yield return new WaitForEndOfFrame();
        }

        // Snaps to the exact colour once the summed channel difference drops below 0.01.
        image.color = c;
    }

    /// <summary>
    /// Taxicab Geometry
    /// </summary>
    private bool AreColorsCloseEnough(Color a, Color b)
    {
        return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 0.01;
    }
    #endregion
}
