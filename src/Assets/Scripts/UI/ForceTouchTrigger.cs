/*
 * Relays pointer down and up events to UnityEvents assigned in the inspector, whether the events
 * come from the EventSystem or from direct calls. The parameterless overloads let ForceTouchable
 * fire the same events without a PointerEventData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ForceTouchTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public UnityEvent OnMouseDown;
	public UnityEvent OnMouseUp;

	public void OnPointerDown(PointerEventData eventData) 
	{
		OnMouseDown.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData) 
	{
		OnMouseUp.Invoke();
	}

	public void OnPointerDown() 
	{
		OnMouseDown.Invoke();
	}

	public void OnPointerUp() 
	{
		OnMouseUp.Invoke();
	}
	
}
