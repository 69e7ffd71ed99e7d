using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// It is a trigger to check if there is a cloud save conflict, showing the conflict popup when one is detected.
/// </summary>
public class CloudConflictChecker : MonoBehaviour {

  bool m_checkingCloudConflict = false;

  public void StartCloudConflictCheck() {
    if (!m_checkingCloudConflict) {
      if (AppManager.FacebookManager.UserIsAnonymous()) {
        StartCoroutine("CheckForCloudConflict");
      }
    }
  }

  public void StopCloudConflictCheck() {
    StopCoroutine("CheckForCloudConflict");

    m_checkingCloudConflict = false;
  }

  IEnumerator CheckForCloudConflict() {
    m_checkingCloudConflict = true;
    while (true) {
      yield return new WaitForSeconds(1f);

      CloudSaveManager CSM = AppManager.CloudSaveManager;
      if (CSM != null) {
        if (CSM.ShouldShowConflictPopup) {
          CloudSaveManager.Log("Conflict detected, showing popup");
          CSM.ShowConflictPopup();
        }
      }
    }
  }

}
