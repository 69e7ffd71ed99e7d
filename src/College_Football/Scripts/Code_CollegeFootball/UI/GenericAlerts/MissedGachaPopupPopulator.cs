using CF.GameSettings;
using System.Collections.Generic;
using UnityEngine;

public class MissedGachaEntry
{
  public bool IsAthlete;
  public object Talent;

  public MissedGachaEntry( bool isAthlete, object talent)
  {
    IsAthlete = isAthlete;
    Talent = talent;
  }
}

public class MissedGachaPopupPopulator : ScrollRectContentPopulator 
{
  #region member
  private Gacha m_missedGacha;
  public ScrollRectContentLayout ScrollContent;
  private List<MissedGachaEntry> m_missedEntries;
  #endregion

  #region unity controls
  private void OnEnable()
  {
    Populate();
  }
  #endregion

  private void Populate()
  {
    m_missedGacha = AppManager.MissedGachaManager.LastUnseenGacha;
    if (m_missedGacha == null)
    {
      GetComponentInParent<GenericAlertPopupManager>().OnPopupClosePressed();
      return;
    }

    m_missedEntries = new List<MissedGachaEntry>();

    foreach (AthleteRecruitData athlete in m_missedGacha.DraftedAthletes)
    {
      m_missedEntries.Add(new MissedGachaEntry(true, athlete.Athlete));
    }

    foreach (PlayRecruitData play in m_missedGacha.DraftedPlays)
    {
      m_missedEntries.Add(new MissedGachaEntry(false, play.Play));
    }

    if (ScrollContent.ElementCount != m_missedEntries.Count)
    {
      ScrollContent.ElementCount = m_missedEntries.Count;
    }
    else
    {
      ScrollContent.Repopulate();
    }
  }

  /// <summary>
  /// <para>This function is called by ScrollRectLayout in order to populate item fields through view lookthrough</para>
  /// Populates the content of one element of the scrolling pane
  /// </summary>
  /// <param name="child">The parent of the index of the contents</param>
  /// <param name="index">The index of the content, can be out of range</param>
  public override void PopulateChild( GameObject child, int index )
  {
    UiMissedGachaEntryPopulator entry = child.GetComponentInChildren<UiMissedGachaEntryPopulator>();

    if ( (entry != null) && ( index >= 0 ) && ( m_missedEntries != null ) && ( index < m_missedEntries.Count ) )
    {
      entry.Populate( m_missedEntries[ index ] );
    }
  }
}
