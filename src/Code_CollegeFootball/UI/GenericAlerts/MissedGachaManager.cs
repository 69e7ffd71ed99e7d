/*
 * Tracks whether a gacha was missed. Awake loads the last seen gacha id and a first-gacha flag
 * from key-value storage. OnMissedLastGachaDataReceived classifies the server data and then sets
 * IsDoneProcessing, which GenericAlertManager waits on before it queues a missed-gacha alert.
 * ClearMissedGachaState later marks the reported gacha as seen.
 */
using CF.Online;
using MelriLor.FenbeLio;
using MelriLor.Core;
using MelriLor.Core.Storage;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a gacha id and the athlete and play lists taken from RecruitService; the lists are stored
/// by reference.
/// </summary>
public class Gacha
{
  public string guid;
  public List<AthleteRecruitData> DraftedAthletes;
  public List<PlayRecruitData> DraftedPlays;

  public Gacha(string GUID, List<AthleteRecruitData> DraftedAthletes, List<PlayRecruitData> DraftedPlays)
  {
    guid = GUID;
    this.DraftedAthletes = DraftedAthletes;
    this.DraftedPlays = DraftedPlays;
  }
}

public class MissedGachaManager : MonoBehaviour
{
  #region members
  private string m_lastSeenGachaID;
  private bool m_firstGachaIgnored;
  private bool m_missedLastGacha = false;

  private readonly string LastGachaIDKey = "cf:lsg";
  private readonly string FirstGachaIgnored = "cf:fgi";
  #endregion

  #region properties
  public string LastSeenGachaId
  {
    get
    {
      return m_lastSeenGachaID;
    }
    set
    {
      // Null or empty ids are ignored, so this setter never clears the stored id.
      if ( string.IsNullOrEmpty( value ) )
        return;

      m_lastSeenGachaID = value;
      KeyValueStorage.SetValue( LastGachaIDKey, m_lastSeenGachaID ?? string.Empty );
    }
  }

  public bool HasMissedLastGacha
  {
    get
    {
      return m_missedLastGacha;
    }
  }

  public Gacha LastUnseenGacha { get; private set; }

  public bool IsDoneProcessing { get; private set; }
  #endregion

  #region ucontrols
  private void Awake( )
  {
    m_lastSeenGachaID = (string)KeyValueStorage.GetValue( LastGachaIDKey, string.Empty );
    m_firstGachaIgnored = (bool)KeyValueStorage.GetValue( FirstGachaIgnored, false );
    IsDoneProcessing = false;
  }
  #endregion

  public void OnMissedLastGachaDataReceived( IDictionary<string, object> data )
  {
    m_missedLastGacha = ProcessLastGacha( data );
    IsDoneProcessing = true;
  }

  private bool ProcessLastGacha( IDictionary<string, object> data )
  {
    // Empty or missing data reports nothing, but it still writes the first-gacha flag to storage.
    if ( data == null || data.Count <= 0 )
    {
      if ( !m_firstGachaIgnored )
        KeyValueStorage.SetValue( FirstGachaIgnored, true );

      return false;
    }

    string gachaGUID;
    if ( !data.TryGetTypedValue( "gacha_guid", out gachaGUID ) )
    {
      return false;
    }

    // The first gacha id received is recorded as seen and is not reported as missed.
    if ( !m_firstGachaIgnored )
    {
      KeyValueStorage.SetValue( FirstGachaIgnored, true );
      LastSeenGachaId = gachaGUID;
      return false;
    }

    // An id equal to the last seen one was already seen; any other id is reported, and
    // RecruitService builds the drafted lists from the data.
    if ( string.Equals( gachaGUID, m_lastSeenGachaID ) )
    {
      return false;
    }

    RecruitService service = AppManager.OnlineServiceManager.GetCFService<RecruitService>( );
    service.ProcessMissedGachaData( data );

    Gacha gacha = new Gacha( gachaGUID, service.DraftedAthletes, service.DraftedPlays );
    LastUnseenGacha = gacha;
    return true;
  }

  /// <summary>
  /// Needs LastUnseenGacha to be set, which happens only when ProcessLastGacha returned true.
  /// </summary>
  public void ClearMissedGachaState()
  {
    m_missedLastGacha = false;
    LastSeenGachaId = LastUnseenGacha.guid;
  }
}
