/*
 * Generic pool for UI prefab components. GetUIPrefabInstance reuses the front pooled object or
 * instantiates the prefab, then reparents it and copies the cached prefab rect's anchored position
 * and size onto it. RecyclePrefabInstance deactivates an instance and queues it again. Instances
 * it hands out are not reactivated, so callers must call SetActive(true) themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIObjectPool<T> : MonoBehaviour where T : Component
{

	[Tooltip("the prefab this object pool deals with")]
	public GameObject prefab;
	[Tooltip("the cached rect transform of the prefab object")]
	[SerializeField]
	RectTransform m_PrefabRect;
	[SerializeField]
	[Tooltip("the cached transform of this object pool")]
	Transform m_PoolRoot;
	/// <summary>
	/// Counts only instances created at run time, on top of the number entered here.
	/// </summary>
	[Tooltip("insert here the number of initial pooled objects, this gets updated at run time with the actual number of instances avaialable in the scene")]
	[SerializeField]
    int m_instancesCount = 0;

	[SerializeField]
	[Tooltip("insert here initial pooled objects, this gets updated at run time with the actual available objects from this pool")]
    List<T> m_pooledObjects = new List<T>();

	/// <summary>
	/// When T is RectTransform, the pooled component already is the rect, so no GetComponent call
	/// is needed.
	/// </summary>
	readonly bool IsRectTransformType = (typeof(T) == typeof(RectTransform));


	#region Mono Behaviour API, Unity3D

	void Awake () {
		InitializePool();
	}

	#endregion

	#region Pool implementation

	void InitializePool () {

		// Needs prefab assigned, otherwise Awake throws.
		this.gameObject.name = prefab.name + " - OBJECT POOL - ";
	}

	public T GetUIPrefabInstance (Transform parent, bool setAsFirstSibling = true) {

		T clonedPrefab = null;
		if (m_pooledObjects.Count > 0) {
			// Reuses the oldest recycled instance first.
			clonedPrefab = m_pooledObjects[0];
			m_pooledObjects.RemoveAt(0);	
		} else {
			// The prefab must carry a T component, or later member access on the null result
			// throws.
			clonedPrefab = (Instantiate(prefab) as GameObject).GetComponent<T>();
			m_instancesCount++;
		}

		RectTransform rectTransform = IsRectTransformType ? 
											(clonedPrefab as RectTransform) : clonedPrefab.GetComponent<RectTransform>();

		rectTransform.SetParent(parent);
		if (setAsFirstSibling) {
			rectTransform.SetAsFirstSibling();
		}

		// Resets the local position first, then the anchored position from the cached prefab rect
		// sets the final placement.
		rectTransform.localPosition = Vector3.zero;
		rectTransform.anchoredPosition = m_PrefabRect.anchoredPosition;
		rectTransform.sizeDelta = m_PrefabRect.sizeDelta;

		return clonedPrefab;
	}

	public void RecyclePrefabInstance (T instance, bool moveToPoolHierarchy = false) {
		
		// Deactivates the instance but does not hand back ownership checks; recycling the same
		// instance twice queues it twice.
		instance.gameObject.SetActive(false);
		m_pooledObjects.Add(instance);

		if (moveToPoolHierarchy) {
			// Without this flag the instance stays under its current parent, only hidden.
			instance.transform.parent = m_PoolRoot;
		}
	}

	#endregion

}
