/*
 * Forwards a close press to the nearest GenericAlertPopupManager on this object or its parents,
 * and logs an error if there is none.
 */
using MelriLor.Core;
using UnityEngine;

public class GenericAlertPopUpButton : MonoBehaviour
{
  public void OnClosePressed( )
  {
    GenericAlertPopupManager manager = transform.GetComponentInParent< GenericAlertPopupManager >( );
    if(manager != null)
    {
      manager.OnPopupClosePressed( );
    }
    else
    {
      Log.Error("No GenericAlertPopupManager in the parents of: " + gameObject.name);
    }
  }
}
