using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains a manifest of live alerts of active alerts
/// </summary>
[CreateAssetMenu(fileName = "AlertManifest", menuName = "College Football/Resources/Alert Manifest")]
public class AlertManifest : ScriptableObject
{
  /// <summary>
  /// a list of GenericAlerts that are live
  /// </summary>
  public List<GenericAlert> LiveAlerts;
}
