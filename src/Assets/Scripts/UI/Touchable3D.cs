/*
 * Invokes OnClick when its collider is clicked. Awake makes all physics queries hit triggers,
 * which is a global setting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Touchable3D : MonoBehaviour 
{
	public UnityEvent OnClick;

	private void Awake()
	{
		Physics.queriesHitTriggers = true;
	}

	private void OnMouseDown()
	{
		if( OnClick != null )
		{
			OnClick.Invoke();
		}
	}
}
