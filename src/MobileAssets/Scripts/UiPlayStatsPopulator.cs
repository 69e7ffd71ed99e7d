using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One playbook play row of the team stats popup: the play's name, a bar of the play's total contribution
/// (the stats of the athletes it uses, summed) against the best play's, in the colour of the play's style,
/// and a glow lit while one of the athletes it uses is selected.
/// </summary>
public class UiPlayStatsPopulator : MonoBehaviour
{
    public Text PlayNameText;
    public Text ContributionText;
    public Image ContributionBar;
    public Image[] StyleColoredImages;
    public CanvasGroup ContributorsGlow;

    private PlayStats m_stats;
    private float m_barTarget;
    private float m_barTimer;
    private float m_barDuration;
    private float m_glowTarget;
    private float m_glowSpeed;

    public PlayStats Stats { get { return m_stats; } }

    private void Update()
    {
        if (m_barTimer < m_barDuration)
        {
            m_barTimer += Time.deltaTime;
            SetBarFill(Mathf.Clamp01(m_barTimer / m_barDuration));
        }

        if (ContributorsGlow != null && ContributorsGlow.alpha != m_glowTarget)
        {
            ContributorsGlow.alpha = Mathf.MoveTowards(ContributorsGlow.alpha, m_glowTarget, m_glowSpeed * Time.deltaTime);
        }
    }

    /// <summary>Fills the row from the play's stats; the colours are those of the four play styles.</summary>
    public void Populate(Color insideRunColor, Color outsideRunColor, Color shortPassColor, Color longPassColor, PlayStats stats, float maxPlayTotalContributionStat)
    {
        m_stats = stats;
        PlayInstance play = stats != null ? stats.PlayInstance : null;

        if (PlayNameText != null)
        {
            PlayNameText.text = play != null ? play.Definition.Name.ToUpper() : string.Empty;
        }
        if (ContributionText != null)
        {
            ContributionText.text = stats != null ? stats.TotalStatVal.ToString("F0") : string.Empty;
        }

        Color styleColor = insideRunColor;
        if (stats != null)
        {
            switch (stats.PlayStyle)
            {
                case PlayStats.TeamPlayStyle.OR:
                    styleColor = outsideRunColor;
                    break;
                case PlayStats.TeamPlayStyle.SP:
                    styleColor = shortPassColor;
                    break;
                case PlayStats.TeamPlayStyle.LP:
                    styleColor = longPassColor;
                    break;
            }
        }
        if (ContributionBar != null)
        {
            ContributionBar.color = styleColor;
        }
        if (StyleColoredImages != null)
        {
            for (int i = 0; i < StyleColoredImages.Length; i++)
            {
                if (StyleColoredImages[i] != null)
                {
                    StyleColoredImages[i].color = styleColor;
                }
            }
        }

        m_barTarget = stats != null && maxPlayTotalContributionStat > 0f ? Mathf.Clamp01(stats.TotalStatVal / maxPlayTotalContributionStat) : 0f;
        UiTeamStatsPopupManager manager = GetComponentInParent<UiTeamStatsPopupManager>();
        m_barDuration = manager != null ? manager.barAnimationTimeInSeconds : 1f;
        m_barTimer = 0f;
        SetBarFill(0f);

        SetContributorGlow(false, false);
    }

    /// <summary>
    /// Links the play to the rows of the offensive athletes that contribute to it, so that selecting one of
    /// them lights the play up. An attacker's row index is its position's.
    /// </summary>
    public void HookAttackersToContributorsGlow(PlayStats stats, UiPlayOffenseStatsPopulator[] attackers)
    {
        if (stats == null || attackers == null)
        {
            return;
        }
        for (int i = 0; i < stats.TotalContributors; i++)
        {
            int attackerIndex = (int)stats.GetContributorPosition(i);
            if (attackerIndex >= 0 && attackerIndex < attackers.Length && attackers[attackerIndex] != null)
            {
                attackers[attackerIndex].AddContributedPlay(this);
            }
        }
    }

    public void SetContributorGlow(bool isLit, bool animate)
    {
        m_glowTarget = isLit ? 1f : 0f;
        if (ContributorsGlow == null)
        {
            return;
        }
        float duration = m_barDuration > 0f ? m_barDuration : 1f;
        m_glowSpeed = 1f / duration;
        if (!animate)
        {
            ContributorsGlow.alpha = m_glowTarget;
        }
    }

    private void SetBarFill(float proportion)
    {
        if (ContributionBar != null)
        {
            ContributionBar.fillAmount = m_barTarget * proportion;
        }
    }
}
