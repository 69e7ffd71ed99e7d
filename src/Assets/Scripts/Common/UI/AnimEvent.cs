/*
 * Fires configured UnityEvents by name when TriggerAnimationEvent is called with a key, either at
 * once or after a per-entry delay run as a coroutine. It also offers small destroy and hide
 * methods that those events can target.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class AnimEvent : MonoBehaviour {

    [System.Serializable]
    public class EventData {
        public string		        Name;
        public float		        Delay;
        public UnityEvent    Event;
    }

    public EventData[]          Events;

    public void TriggerAnimationEvent(string key) {
        if (enabled) {
            foreach (EventData ev in Events) {
                if (ev.Name == key) {
                    // Every entry whose Name equals key fires, not just the first; a delay of zero
                    // or less runs the event without a coroutine.
                    if (ev.Delay <= 0) {
                        ev.Event.Invoke();
                    } else {
                        StartCoroutine(Invoke(ev));
                    }
                }
            }
        }
    }

    private IEnumerator Invoke(EventData ev) {
        yield return new WaitForSeconds(ev.Delay);
        ev.Event.Invoke();
    }

    // Some functionality for pass through events
    public void DestroySelf() {
        Destroy (gameObject);
    }

    public void DestroyObject(GameObject obj) {
        Destroy (obj);
    }

    public void HideSelf() {
        gameObject.SetActive (false);
    }
}
