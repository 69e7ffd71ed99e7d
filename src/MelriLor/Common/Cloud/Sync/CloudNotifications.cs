using UnityEngine;

public class CloudNotifications : MonoBehaviour {

  /// <summary>
  /// Invoked every time the value of a key has changed.
  /// </summary>
  public static System.Action<string> OnKeyValueChangedEvent;

  /// <summary>
  /// Key has changed.
  /// </summary>
  /// <param name="key">This method will be invoked with the key of the changed variable.</param>
  public void OnKeyValueChanged(string key) {
    if (OnKeyValueChangedEvent != null) {
      OnKeyValueChangedEvent(key);
    }
  }

}
