using UnityEngine;

/// <summary>
/// Generic alert, holds a unique id as long as it's local
/// </summary>
public abstract class GenericAlert : ScriptableObject 
{
  /// <summary>
  /// The GUID attached to this alert
  /// used to ensure that this alert has been seen the desired number of times
  /// </summary>
  public string GUID
  {
    get
    {
      return m_guid;
    }
  }

  /// <summary>
  /// The desired type of this alert
  /// </summary>
  public abstract GenericAlertType AlertType { get; }

  #region member
  [SerializeField, RandomId]
  protected string m_guid;
  #endregion
}
