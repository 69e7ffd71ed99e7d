using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class EventSystemDPI : MonoBehaviour {
	void Start () {
        var eventSystem = GetComponent<EventSystem>();
        eventSystem.pixelDragThreshold = CFUtilities.ConvertScreenPixelDistance(eventSystem.pixelDragThreshold);
	}
}
