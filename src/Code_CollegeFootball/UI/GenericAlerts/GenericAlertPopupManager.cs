/*
 * Runs the alert popup screen: on Start it takes the head of GenericAlertManager's pending queue,
 * creates that alert's popup under m_prefabParent and plays In. A close press removes the alert
 * and triggers Exit, and OutAnimationFinished then destroys the popup and picks again, so the
 * removal must come first or NextAlert would return the same alert. When nothing is pending, the
 * screen waits for any load to finish and calls BackPressed.
 */
using System.Collections;
using UnityEngine;

public class GenericAlertPopupManager : MonoBehaviour
{
  #region members
  [SerializeField]
  private Transform m_prefabParent;
  [SerializeField]
  private Animator m_thisAnimator;
  [SerializeField]
  private GameObject m_missedGachaPopup;

  private GenericAlertManager m_manager;
  private GenericAlert m_currentAlert;
  private GameObject m_popup;
  #endregion

  #region ucontrols
  private void Start( )
  {
    m_manager = AppManager.GenericAlertManager;
    ChooseNextAlert( );
  }
  #endregion

  private void ChooseNextAlert( )
  {
    if(m_manager.HasPendingAlerts)
    {
      m_currentAlert = m_manager.NextAlert;

      if ( m_currentAlert.AlertType == GenericAlertType.Remote )
      {
        ShowRemoteAlert( );
      }
      else if ( m_currentAlert.AlertType == GenericAlertType.MissedGacha )
      {
        ShowMissedGachaAlert( );
      }
    }
    else
    {
      StartCoroutine( Exit() );
    }
  }

  private void ShowRemoteAlert( )
  {
    m_currentAlert = m_manager.NextAlert;
    GameObject prefab = ( m_currentAlert as RemoteGenericAlert ).PopupPrefab;
    // A remote alert without a prefab is removed and skipped by choosing again.
    if ( prefab == null  )
    {
      m_manager.RemoveAlert( m_currentAlert );
      ChooseNextAlert();
      return;
    }

    m_popup = Instantiate( prefab );
    m_popup.transform.SetParent( m_prefabParent, false );
    // Restarts In from time zero so it replays for each alert shown on this screen.
    m_thisAnimator.Play( "In", -1, 0f );
  }

  private void ShowMissedGachaAlert( )
  {
    m_popup = Instantiate( m_missedGachaPopup );
    m_popup.transform.SetParent( m_prefabParent, false );
    m_thisAnimator.Play( "In", -1, 0f );
  }

  public void OnPopupClosePressed( )
  {
    m_manager.RemoveAlert( m_currentAlert );
    m_thisAnimator.SetTrigger( "Exit" );
  }
  
  public void OutAnimationFinished( )
  {
    Destroy( m_popup );
    ChooseNextAlert( );
  }

  private IEnumerator Exit( )
  {
    do
    {
      yield return 0;
    } while ( AppManager.TransitionManager.LoadInProgress ) ;
 
    AppManager.TransitionManager.BackPressed();
  }
}
