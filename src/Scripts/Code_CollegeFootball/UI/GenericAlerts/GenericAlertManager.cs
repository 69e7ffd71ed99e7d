/*
 * Tracks a queue of pop-up alerts built from remote alert assets and a missed-gacha alert, and
 * records how often each remote alert has been dismissed. Start creates the lists and runs a
 * coroutine that waits for database resources and the missed-gacha check; only after both finish
 * does IsReady become true and any pending alert become visible through NextAlert. Initialise
 * replaces the remote alerts from an asset bundle, and SetUpAndAddRemoteAlerts decides which of
 * them to queue from the seen records kept in key-value storage. RemoveAlert counts each
 * dismissal, and the records are saved back when the queue empties.
 */
using MelriLor.Core;
using MelriLor.Core.Storage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// This script manages generic alerts
/// </summary>
public class GenericAlertManager : MonoBehaviour
{
  #region members
  /// <summary>
  /// Storage key for the list of seen records, each kept as a string in the form produced by
  /// SeenAlert.ToString.
  /// </summary>
  private const string SEEN_ALERTS_KEY       = "cf:gas";
  /// <summary>
  /// Cleared by Initialise so SetUpAndAddRemoteAlerts runs again for a new bundle; set once that
  /// method completes.
  /// </summary>
  private bool m_remotesLoaded              = false;
  private bool m_gachaLoaded                = false;
  [SerializeField]
  private List<GenericAlert> m_pendingAlerts = null;
  private List<RemoteGenericAlert> m_loadedAlerts                                  = null;
  private List<SeenAlert> m_seenAlerts                                      = null;
  
  /// <summary>
  /// A class that holds indentification of how many times an alert has been seen
  /// </summary>
  private class SeenAlert
  {
    public string GUID { get; private set; }

    public int EventID { get; private set; }

    public int SeenCount { get; private set; }

    public SeenAlert( string guid, int eventID = -1, int seenCount = 1 )
    {
      GUID = guid;
      EventID = eventID;
      SeenCount = seenCount;
    }

    /// <summary>
    /// Example: a record with event 3 and count 2 given event 4 becomes event 4 with count 0, so
    /// the alert qualifies again; passing event 3 leaves it untouched.
    /// </summary>
    public void SetEventId( int eventId )
    {
      if(eventId == EventID)
        return;

      EventID = eventId;
      SeenCount = 0;
    }

    public override string ToString( )
    {
      return string.Format( "{0}|{1}|{2}", GUID, EventID, SeenCount);
    }

    /// <summary>
    /// Mutates and returns the same instance, so incrementing a local that refers to a list entry
    /// updates that entry.
    /// </summary>
    public static SeenAlert operator ++( SeenAlert thiz )
    {
      ++thiz.SeenCount;
      return thiz;
    }

    /// <summary>
    /// Parses "GUID|EventID|SeenCount". "abc" gives event 0 and count 1; "abc|5|x" gives event 5
    /// and count 0, because a failed TryParse writes 0.
    /// </summary>
    public static implicit operator SeenAlert( string value )
    {
      string[] t = value.Split( '|' );
      int eventId = 0;
      if ( t.Length > 1 )
        int.TryParse( t[1], out eventId );

      int seenCount = 1;
      if ( t.Length > 2 )
        int.TryParse( t[2], out seenCount );

      return new SeenAlert( t[0], eventId, seenCount );
    }
  }
  #endregion

  #region properties
  public bool IsReady
  {
    get
    {
      return m_remotesLoaded && m_gachaLoaded;
    }
  }

  public GenericAlert NextAlert
  {
    get
    {
      return HasPendingAlerts ? m_pendingAlerts[0] : null;
    }
  }

  public bool HasPendingAlerts
  {
    get
    {
      // Also requires IsReady, so alerts queued before both loads finish stay hidden.
      return m_pendingAlerts != null && m_pendingAlerts.Count > 0 && IsReady;
    }
  }
  #endregion

  #region ucontrols
  private void Start()
  {
    m_pendingAlerts = new List<GenericAlert>( );
    m_loadedAlerts  = new List<RemoteGenericAlert>( );
    m_seenAlerts    = new List<SeenAlert>( );

    StartCoroutine( Initialize( ) );
  }
  #endregion

  private IEnumerator Initialize()
  {
    // Remote alert setup runs only after the database resources are available.
    yield return new WaitUntil( ( ) => AppManager.DatabaseManager.ResourcesLoaded );

    SetUpAndAddRemoteAlerts( );

    yield return new WaitUntil( () => AppManager.MissedGachaManager.IsDoneProcessing );    
    // The missed-gacha alert is queued only after the missed-gacha check reports it is done.
    if (AppManager.MissedGachaManager.HasMissedLastGacha)
    {
      m_pendingAlerts.Add( ScriptableObject.CreateInstance<MissedGachaGenericAlert>( ) );
    }

    m_gachaLoaded = true;
  }

  /// <summary>
  /// Loads alerts from a downloaded asset bundle and add it to the loaded and processing lists
  /// </summary>
  public void Initialise( AssetBundle bundle )
  {
    // Only remote entries are dropped; a queued missed-gacha alert survives a bundle reload.
    m_pendingAlerts.RemoveAll( a => a.AlertType == GenericAlertType.Remote );
    m_loadedAlerts.Clear( );

    RemoteGenericAlert[] alerts = bundle.LoadAllAssets<RemoteGenericAlert>( );

    int currentVersion = CFUtilities.ConvertAppVersionToInteger( Parameters.AppVersion );
    for ( int i = 0; i < alerts.Length; i++ )
    {
      // Keeps an alert only when its version is not newer than the running app version.
      if ( currentVersion >= CFUtilities.ConvertAppVersionToInteger( alerts[i].Version ) )
      {
        alerts[i].Initialise( bundle );
        m_loadedAlerts.Add( alerts[i] );
      }
    }

    // Without this reset the guard in SetUpAndAddRemoteAlerts would skip the new alerts.
    m_remotesLoaded = false;
    SetUpAndAddRemoteAlerts( );
  }

  private void SetUpAndAddRemoteAlerts()
  {
    if(m_remotesLoaded)
      return;

    // setup seen alerts
    {
      string seenAlertsJSON = (string)KeyValueStorage.GetValue( SEEN_ALERTS_KEY, string.Empty );
      if(!string.IsNullOrEmpty( seenAlertsJSON ))
      {
        // Stored records are reloaded only when the saved value is non-empty and deserialises to a
        // list; otherwise the in-memory records are kept.
        List<object> seenAlertsObject = JSON.Deserialise(seenAlertsJSON) as List<object>;
        if(seenAlertsObject != null)
        {
          m_seenAlerts.Clear();
          for (int i = 0; i < seenAlertsObject.Count; ++i )
          {
            SeenAlert seenAlert = seenAlertsObject[i] as string;
            if(seenAlert == null)
              continue;

            // With no alerts loaded yet, every record is kept; otherwise records whose GUID
            // matches no loaded alert are dropped, and the save below makes that pruning
            // permanent.
            if ( m_loadedAlerts.Count == 0 )
            {
              m_seenAlerts.Add( seenAlert );
              continue;
            }

            for ( int j = 0; j < m_loadedAlerts.Count; ++j )
            {
              if (seenAlert.GUID == m_loadedAlerts[j].GUID)
              {
                m_seenAlerts.Add( seenAlert );
                break;
              }
            }
          }
        }
      }
    }

    // add new remote alerts
    for ( int i = 0; i < m_loadedAlerts.Count; ++i )
    {
      RemoteGenericAlert alert = m_loadedAlerts[i];
      // Inactive alerts are never queued here; ActivateAlert can enable them later.
      if ( alert.Active )
      {
        if ( alert.DesiredViewCount < 0 ) // If it's meant to be spammy, we just add it
        {
          AddRemoteAlert( alert );
        }
        else
        {
          SeenAlert currentSeenAlert = null;
          for( int j = 0; j < m_seenAlerts.Count; ++j )
          {
            if ( m_seenAlerts[j].GUID == alert.GUID )
            {
              currentSeenAlert = m_seenAlerts[j];
              break;
            }
          }

          // Example: DesiredViewCount 3 with a record of count 2 and the same event queues the
          // alert; with count 3 it is skipped. A different event id queues it and resets the count
          // to 0.
          if ( currentSeenAlert == null || alert.EventId != currentSeenAlert.EventID || alert.DesiredViewCount > currentSeenAlert.SeenCount) // If this is a new SeenAlert or we the seen count is not enough, we add it
          {
            if(currentSeenAlert != null)
              currentSeenAlert.SetEventId( alert.EventId );
            AddRemoteAlert( alert );
          }
        }
      }
    }

    SaveAlertsDictionary();
    m_remotesLoaded = true;
  }

  /// <summary>
  /// Activates an alert by GUID, set any eventId if needed
  /// </summary>
  /// <param name="guid">the GUID of the alert to activate</param>
  /// <param name="activate">do we activate this alert on check for pendings or do we disable</param>
  /// <param name="eventId">any eventId to set</param>
  public void ActivateAlert( string guid, bool activate = true, int eventId = 0)
  {
    // Repeats the queueing rules of SetUpAndAddRemoteAlerts for one alert, writing Active and
    // EventId onto the loaded asset itself, but does not save the seen records.
    if(m_loadedAlerts.Count == 0)
      return;

    for ( int i = 0; i < m_loadedAlerts.Count; ++i )
    {
      if ( m_loadedAlerts[i].GUID == guid )
      {
        RemoteGenericAlert alert = m_loadedAlerts[i];
        alert.Active  = activate;
        alert.EventId = eventId;

        if ( activate )
        {
          if ( alert.DesiredViewCount < 0)
          {
            AddRemoteAlert( alert );
          }
          else
          {
            if ( m_seenAlerts != null )
            {
              SeenAlert currentSeenAlert = null;
              for ( int j = 0; j < m_seenAlerts.Count; ++j )
              {
                if ( m_seenAlerts[j].GUID == alert.GUID )
                {
                  currentSeenAlert = m_seenAlerts[j];
                  break;
                }
              }

              if ( currentSeenAlert == null || alert.EventId != currentSeenAlert.EventID || alert.DesiredViewCount > currentSeenAlert.SeenCount )
              {
                if ( currentSeenAlert != null )
                  currentSeenAlert.SetEventId( alert.EventId );
                AddRemoteAlert( alert );
              }
            }
          }
        }
        else
        {
          // Deactivating only removes it from the queue; its seen record is left as is.
          m_pendingAlerts.Remove( alert );
        }

        break;
      }
    }
  }

  /// <summary>
  /// Adds an alert as a pending alert to be shown once by GUID
  /// </summary>
  /// <param name="guid"></param>
  public void ShowAlert( string guid )
  {
    // Queues the alert whatever its Active flag or seen count, then tries to show the queue.
    if(m_loadedAlerts.Count == 0)
      return;

    for( int i = 0; i < m_loadedAlerts.Count; ++i )
    {
      if ( m_loadedAlerts[i].GUID == guid )
      {
        AddRemoteAlert( m_loadedAlerts[i] );
        ShowPendingAlerts( );

        break;
      }
    }
  }

  public void ShowPendingAlerts()
  {
    // Does nothing until IsReady, so a call made before loading finishes shows no popup.
    if(HasPendingAlerts)
    {
      StartCoroutine( ShowGenericAlertPopup( ) );
    }
  }

  private IEnumerator ShowGenericAlertPopup()
  {
    // Checks once per frame until no load is running and no popup is open, so the alert popup
    // never opens over another.
    while ( AppManager.TransitionManager.LoadInProgress || AppManager.TransitionManager.IsPopupVisible )
    {
      yield return 0;
    }

    AppManager.TransitionManager.ShowPopup("GenericAlertPopup");
  }

  /// <summary>
  /// Only missed-gacha and remote alert types are handled; an alert of any other type stays queued.
  /// </summary>
  public void RemoveAlert( GenericAlert alert )
  {
    switch ( alert.AlertType )
    {
      case GenericAlertType.MissedGacha:
        RemoveMissedGachaAlert( alert );
        break;
      case GenericAlertType.Remote:
        RemoveRemoteAlert( alert as RemoteGenericAlert );
        break;
    }

    // Seen counts are saved only once the queue is empty, not after each dismissal.
    if ( m_pendingAlerts.Count == 0 )
    {
      SaveAlertsDictionary( );
    }
  }

  private void AddRemoteAlert( RemoteGenericAlert alert )
  {
    if ( !m_pendingAlerts.Contains( alert ) )
    {
      m_pendingAlerts.Add( alert );
    }
  }

  private void RemoveRemoteAlert( RemoteGenericAlert alert )
  {
    SeenAlert alertData = null;
    for ( int i = 0; i < m_seenAlerts.Count; ++i )
    {
      if ( m_seenAlerts[i].GUID == alert.GUID )
      {
        alertData = m_seenAlerts[i];
        break;
      }
    }

    // A first dismissal creates a record with count 1 under the alert's current event id.
    if ( alertData == null )
    {
      m_seenAlerts.Add( new SeenAlert(alert.GUID, alert.EventId, 1 ));
    }
    else
    {
      ++alertData;
    }

    m_pendingAlerts.Remove( alert );
  }

  private void RemoveMissedGachaAlert( GenericAlert alert)
  {
    m_pendingAlerts.Remove( alert );
    AppManager.MissedGachaManager.ClearMissedGachaState();
  }

  private void SaveAlertsDictionary()
  {
    // The read path in SetUpAndAddRemoteAlerts expects each list entry as a string in the
    // pipe-separated format.
    string seenSave = JSON.Serialise(m_seenAlerts, false, true);
    KeyValueStorage.SetValue( SEEN_ALERTS_KEY, seenSave );
  }
}
