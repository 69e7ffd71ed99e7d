using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One athlete row of the team stats popup (the offense and the defense tab): name, position and a bar per
/// play style (inside run, outside run, short pass, long pass) filled in proportion to the team's best stat,
/// growing in when populated. An offensive athlete can be selected: it lights up, and so do the playbook
/// plays it contributes to, with the number of them for each style.
/// </summary>
public class UiPlayOffenseStatsPopulator : MonoBehaviour
{
    private const int NumStyles = 4;

    public Text NameText;
    public Text PositionText;
    public Image[] StyleBars = new Image[NumStyles];        // in PlayStats.TeamPlayStyle order: IR, OR, SP, LP
    public Text[] StyleValues = new Text[NumStyles];
    public Text[] StylePlayCounts = new Text[NumStyles];    // offense only
    public GameObject SelectedHighlight;

    private AthleteStats m_stats;
    private readonly List<UiPlayStatsPopulator> m_contributedPlays = new List<UiPlayStatsPopulator>();
    private readonly float[] m_barTargets = new float[NumStyles];
    private float m_barTimer;
    private float m_barDuration;
    private bool m_isSelected;

    public AthleteStats Stats { get { return m_stats; } }
    public bool IsSelected { get { return m_isSelected; } }

    private void Update()
    {
        if (m_barTimer >= m_barDuration)
        {
            return;
        }
        m_barTimer += Time.deltaTime;
        SetBarFills(Mathf.Clamp01(m_barTimer / m_barDuration));
    }

    public void PopulateOffensivePlayer(AttackerAthleteStats stats, int maxStatValue)
    {
        Populate(stats, maxStatValue);
        for (int style = 0; style < NumStyles; style++)
        {
            if (style < StylePlayCounts.Length && StylePlayCounts[style] != null)
            {
                StylePlayCounts[style].SetVisible(stats != null);
                if (stats != null)
                {
                    StylePlayCounts[style].text = stats.GetPlayCountForStyle((PlayStats.TeamPlayStyle)style).ToString();
                }
            }
        }
    }

    public void PopulateDefensivePlayer(AthleteStats stats, int maxStatValue)
    {
        Populate(stats, maxStatValue);
        for (int style = 0; style < StylePlayCounts.Length; style++)
        {
            if (StylePlayCounts[style] != null)
            {
                StylePlayCounts[style].SetVisible(false);
            }
        }
    }

    private void Populate(AthleteStats stats, int maxStatValue)
    {
        m_stats = stats;
        AthleteInstance athlete = stats != null ? stats.Athlete : null;

        if (NameText != null)
        {
            NameText.text = athlete != null ? athlete.Definition.Name.LastName.ToUpper() : string.Empty;
        }
        if (PositionText != null)
        {
            PositionText.text = athlete != null ? CFUtilities.GetPositionStringShort(athlete.Position, true, true) : string.Empty;
        }

        for (int style = 0; style < NumStyles; style++)
        {
            int value = stats != null ? stats.GetStatValue((PlayStats.TeamPlayStyle)style) : 0;
            m_barTargets[style] = maxStatValue > 0 ? Mathf.Clamp01((float)value / maxStatValue) : 0f;
            if (style < StyleValues.Length && StyleValues[style] != null)
            {
                StyleValues[style].text = stats != null ? value.ToString() : string.Empty;
            }
        }

        UiTeamStatsPopupManager manager = GetComponentInParent<UiTeamStatsPopupManager>();
        m_barDuration = manager != null ? manager.barAnimationTimeInSeconds : 1f;
        m_barTimer = 0f;
        SetBarFills(0f);

        SetHighlight(false);
    }

    /// <summary>Links a playbook play this athlete contributes to, so that it lights up with the athlete.</summary>
    public void AddContributedPlay(UiPlayStatsPopulator play)
    {
        if (play != null && !m_contributedPlays.Contains(play))
        {
            m_contributedPlays.Add(play);
        }
    }

    /// <summary>The row's button: selects (or deselects) this athlete on the popup.</summary>
    public void OnPressed()
    {
        UiTeamStatsPopupManager manager = GetComponentInParent<UiTeamStatsPopupManager>();
        if (manager != null && m_stats != null)
        {
            manager.OnOffensiveAthleteSelected(this);
        }
    }

    public void OnSelected()
    {
        SetHighlight(true);
        for (int i = 0; i < m_contributedPlays.Count; i++)
        {
            m_contributedPlays[i].SetContributorGlow(true, true);
        }
    }

    /// <summary>Turns the selection off; the plays' glows fade out when animated, else go at once.</summary>
    public void OnDeselected(bool animate)
    {
        SetHighlight(false);
        for (int i = 0; i < m_contributedPlays.Count; i++)
        {
            m_contributedPlays[i].SetContributorGlow(false, animate);
        }
    }

    private void SetHighlight(bool isSelected)
    {
        m_isSelected = isSelected;
        if (SelectedHighlight != null)
        {
            SelectedHighlight.SetVisible(isSelected);
        }
    }

    private void SetBarFills(float proportion)
    {
        for (int style = 0; style < NumStyles && style < StyleBars.Length; style++)
        {
            if (StyleBars[style] != null)
            {
                StyleBars[style].fillAmount = m_barTargets[style] * proportion;
            }
        }
    }
}
