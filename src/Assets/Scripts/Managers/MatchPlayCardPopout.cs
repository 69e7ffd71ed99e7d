/*
 * Slide-out info panel under a play card, deployed only when the user requested it, the game
 * allows it and the match is not auto-playing. Update eases m_deploymentValue between 0 and 1 over
 * DeployPeriod seconds, and SetDeployValue turns that value into position and height. Content is
 * rebuilt through AutoPopulate each time deployment begins. Entries are filled with ResetEntries,
 * then AddEntry calls, then FinaliseEntries, which sizes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatchPlayCardPopout : MonoBehaviour
{
    public List<MatchPlayCardPopoutEntry> PopoutEntries;
    public GameObject ScrollView;
    public float DeployPeriod = 0.5f;
    public Color GoodColor;
    public Color BadColor;
    public Color NeutralColor;

    private bool m_isDeployed;
    private float m_deploymentValue;
    private bool m_requestedByUser;
    private bool m_allowedByGame;
    /// <summary>
    /// Target state derived from user request, game permission and auto-play. m_isDeployed is the
    /// state currently being animated toward.
    /// </summary>
    private bool m_shouldCurrentlyByDeployed;
    private Vector3 m_deployedPosition;
    private RectTransform m_myRectTransform;
    private float m_deployPeriodInverse = 1.0f;
    private int m_numCurrentEntries = 4;
    /// <summary>
    /// Panel height at full deployment, recomputed by FinaliseEntries.
    /// </summary>
    private float m_verticalSpace = 300.0f;

    public bool RequestedByUser
    {
        get
        {
            return m_requestedByUser;
        }
    }

    private void Start()
    {
        m_deployedPosition = gameObject.transform.localPosition;
        m_deployPeriodInverse = 1.0f / DeployPeriod;
        m_myRectTransform = gameObject.GetComponent<RectTransform>();
        m_deploymentValue = 0.0f;
        SetDeployValue(0.0f);
    }

    private void Update()
    {
        if (m_isDeployed)
        {
            if (m_deploymentValue < 1.0f)
            {
                m_deploymentValue = Mathf.Min(1.0f, m_deploymentValue + Time.deltaTime * m_deployPeriodInverse);
                PushDeployValueAuto();
            }
        }
        else
        {
            if (m_deploymentValue > 0.0f)
            {
                m_deploymentValue = Mathf.Max(0.0f, m_deploymentValue - Time.deltaTime * m_deployPeriodInverse);
                PushDeployValueAuto();
                // A deploy requested during retraction waits until the panel is fully closed, then
                // redeploys and repopulates.
                if (m_deploymentValue == 0.0f && m_shouldCurrentlyByDeployed)
                {
                    SetDeployedPrivate(true);
                }
            }
        }
    }

    public Color GetColorGoodOrBad( int colorGoodOrBad)
    {
        if (colorGoodOrBad < 0)
        {
            return BadColor;
        }
        else if (colorGoodOrBad > 0)
        {
            return GoodColor;
        }
        else
        {
            return NeutralColor;
        }
    }

    public void SetAllowedToBeDeployed( bool allowed)
    {
        if (m_allowedByGame == allowed)
        {
            return;
        }
        m_allowedByGame = allowed;
        if (m_allowedByGame && m_requestedByUser)
        {
            MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.OffPlaySelected, false, 0.5f, 1.0f, false);
        }
        UpdateDeploymentStatus();
    }

    public void Toggle()
    {
        m_requestedByUser = !m_requestedByUser;
        MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.OffPlaySelected, false, 1.0f, 1.0f, false);
        UpdateDeploymentStatus();
    }

    /// <summary>
    /// Acts only when the target state flips. Opening is deferred while the panel is still
    /// retracting (value above 0); Update starts it once the value reaches 0.
    /// </summary>
    private void UpdateDeploymentStatus()
    {
        if (m_shouldCurrentlyByDeployed == (m_requestedByUser && m_allowedByGame && !MatchFlowManager.Instance.AutoPlayRestOfMatch))
        {
            return;
        }
        m_shouldCurrentlyByDeployed = !m_shouldCurrentlyByDeployed;

        if( m_isDeployed == m_shouldCurrentlyByDeployed)
        {
            return;
        }

        if (m_shouldCurrentlyByDeployed)
        {
            if( m_deploymentValue > 0.0f)
            {
                return;
            }
            SetDeployedPrivate(true);
        }
        else
        {
            SetDeployedPrivate(false);
        }
    }

    private void SetDeployedPrivate(bool isDeployed)
    {
        if (m_isDeployed == isDeployed)
        {
            return;
        }
        m_isDeployed = isDeployed;
        if (m_isDeployed)
        {
            AutoPopulate();
        }
    }

    /// <summary>
    /// If the panel is open at all, it retracts; Update then redeploys with fresh entries if it
    /// should still be open. A fully closed panel deploys and repopulates immediately.
    /// </summary>
    public void Refresh()
    {
        if (m_deploymentValue > 0.0f)
        {
            if (m_isDeployed)
            {
                SetDeployedPrivate(false);
            }
        }
        else
        {
            SetDeployedPrivate(true);
        }
    }

    public void AutoPopulate()
    {
        ResetEntries();
        PlaySelectionSubManager.Instance.CurrentMatchPlayInstance.PopulatePlayPopout(this);
    }

    public void ResetEntries()
    {
        m_numCurrentEntries = 0;
    }

    /// <summary>
    /// Grows the pool by cloning entries 0 and 1 alternately under the same parent. For example, a
    /// fifth entry (index 4) clones entry 0.
    /// </summary>
    public void AddEntry(string heading, string description, string playerName, Color theColor)
    {
        while (m_numCurrentEntries >= PopoutEntries.Count)
        {
            MatchPlayCardPopoutEntry prefab = PopoutEntries[m_numCurrentEntries % 2];
            MatchPlayCardPopoutEntry newEntry = Instantiate(prefab);
            newEntry.transform.SetParent(prefab.transform.parent, false);
            PopoutEntries.Add(newEntry);
            
        }
        PopoutEntries[m_numCurrentEntries].gameObject.SetActive(true);
        PopoutEntries[m_numCurrentEntries].SetDetails(heading, description, playerName,theColor);
        m_numCurrentEntries++;
    }

    /// <summary>
    /// Height uses between 2 and 4 entry slots: 3 entries give 3 × 75 + 20 = 245. Pooled entries
    /// past the current count are hidden.
    /// </summary>
    public void FinaliseEntries()
    {
        int entriesToShow = Mathf.Clamp(m_numCurrentEntries, 2, 4);
        m_verticalSpace = entriesToShow * 75.0f + 20.0f;

        for( int i = m_numCurrentEntries; i < PopoutEntries.Count; i++)
        {
            PopoutEntries[i].gameObject.SetActive(false);
        }
    }

    private void PushDeployValueAuto()
    {
        SetDeployValue(CodeAnimationStandardCurves.Instance.EaseInAndOut.Evaluate(m_deploymentValue));
    }

    /// <summary>
    /// At 0 the scroll view is hidden and nothing moves. Otherwise the panel sits (value − 1) × 150
    /// below its deployed position, so 0.5 gives 75 below. Its height lerps from 150 to
    /// m_verticalSpace.
    /// </summary>
    private void SetDeployValue(float theValue)
    {
        if (theValue == 0.0f)
        {
            ScrollView.SetActive(false);
            return;
        }
        else if(!ScrollView.activeSelf)
        {
            ScrollView.SetActive(true);
        }
        float vert = (theValue - 1.0f) * 150.0f;
        float height = Mathf.Lerp(150.0f,m_verticalSpace,theValue);
        m_myRectTransform.sizeDelta = new Vector2(m_myRectTransform.sizeDelta.x, height);
        gameObject.transform.localPosition = m_deployedPosition + new Vector3(0.0f, vert);
    }
}
