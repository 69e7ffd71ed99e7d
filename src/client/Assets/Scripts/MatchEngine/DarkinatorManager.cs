/*
 * A lazily created singleton that tracks which overlays want to be shown and displays only the
 * highest-priority one. SetDarkinatorActive adds or removes an overlay, recalculates the topmost
 * entry, and tells the old and new topmost overlays whether to fade or snap. A separate registry
 * holds objects that are visible only while no overlay is active, and they are toggled together
 * whenever the list becomes empty or non-empty. Cleanup drops the instance, so the next Instance
 * access builds a fresh manager with empty lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Dorvilia;

public class DarkinatorManager
{
	/// <summary>
	/// This is false and never changes, so the single-topmost branch of SetDarkinatorActive is the
	/// one that runs.
	/// </summary>
	private bool AllowMultipleDarkinatorsActiveAtOnce = false; 

	private List<DarkinatorInstance> m_activeDarkinators = null;
	private DarkinatorInstance m_topmostDarkinator = null;

	private List<GameObject> m_objectsThatShouldBeActiveOnlyIfNoDarkinator;

	/// <summary>
	/// Holds the frame on which the last overlay was hidden, so that an overlay appearing in that
	/// same frame snaps on instead of fading in.
	/// </summary>
	private int m_frameCountWhenCleared = -1;

	private bool m_undarkenedObjectsCurrentlyVisible = true;

    #region Singleton

    public DarkinatorManager()
	{
		m_activeDarkinators = new List<DarkinatorInstance>();
		m_objectsThatShouldBeActiveOnlyIfNoDarkinator = new List<GameObject>();
	}

	private static DarkinatorManager ms_instance = null;
	public static DarkinatorManager Instance
	{
		get {
			if( ms_instance == null ) {
				ms_instance = new DarkinatorManager();
			}
			return ms_instance;
		}
	}

	public static void Cleanup()
	{
		if( ms_instance != null ) {
			ms_instance = null;
		}
	}

	#endregion


	public void SetUndarkenedObjectActive(GameObject theObject, bool isActive)
	{
		if (isActive) {
			// Duplicate registrations are ignored, and a newly registered object immediately takes
			// the current shared visibility.
			int existing_index = m_objectsThatShouldBeActiveOnlyIfNoDarkinator.IndexOf (theObject);
			if (existing_index < 0) {
				m_objectsThatShouldBeActiveOnlyIfNoDarkinator.Add (theObject);
			}
			theObject.SetActive (m_undarkenedObjectsCurrentlyVisible);
		} else {
			// Unregistering always hides the object, whatever the overlay state.
			theObject.SetActive (false);
			m_objectsThatShouldBeActiveOnlyIfNoDarkinator.Remove (theObject);
		}
	}


	public bool AnyDarkinatorsActive()
	{
		return m_activeDarkinators.Count > 0;
	}

	public void ClickDarkinatorButtonIfAny()
	{
		// This fires the topmost overlay's button as if it had been clicked, which needs a Button
		// component on the ButtonComponent object.
		if (m_topmostDarkinator != null && m_topmostDarkinator.ButtonComponent != null) {
			m_topmostDarkinator.ButtonComponent.GetComponent <UnityEngine.UI.Button>().onClick.Invoke();
		}
	}

	public void SetDarkinatorActive(DarkinatorInstance theDarkinator, bool isActive)
	{
		if (AllowMultipleDarkinatorsActiveAtOnce) {
			theDarkinator.ManagerSetsDarkinatorActuallyActive (isActive, false);
		} else {
			if (isActive) {
				if (!m_activeDarkinators.Contains (theDarkinator)) {
					m_activeDarkinators.Add (theDarkinator);
					RecalculateTopmostDarkinator ();
				}
			} else {
				// The topmost overlay is recomputed only when the removed overlay was the topmost
				// one; removing any other leaves the display unchanged.
				if (m_activeDarkinators.Remove (theDarkinator)) { 
					if (m_topmostDarkinator == theDarkinator) {
						RecalculateTopmostDarkinator ();
					}
				} // If we weren't in the list in the first place, that's probably unexpected, but we don't really need to error about that.
			}
				
			// Registered objects are visible only while no overlay is in the list.
			SetUndarkenedObjectsVisible(m_activeDarkinators.Count == 0);
		}
	}

	void SetUndarkenedObjectsVisible(bool areVisible)
	{
		// Objects are touched only when the shared visibility actually flips.
		if (m_undarkenedObjectsCurrentlyVisible != areVisible) {
			m_undarkenedObjectsCurrentlyVisible = areVisible;
			for (int i = 0; i < m_objectsThatShouldBeActiveOnlyIfNoDarkinator.Count; ++i) {
                m_objectsThatShouldBeActiveOnlyIfNoDarkinator [i].SetActive (m_undarkenedObjectsCurrentlyVisible);
			}
		}
	}

	DarkinatorInstance GetHighestPriorityDarkinator()
	{
		// The search seeds from the most recently added entry and replaces it only on a strictly
		// greater priority, so ties go to the newest. For example, priorities [10, 20, 20] keep
		// index 2. The list must be non-empty.
		DarkinatorInstance returnVal = m_activeDarkinators [m_activeDarkinators.Count - 1];
		for (int i = 0; i < m_activeDarkinators.Count - 1; ++i) {
			if (m_activeDarkinators [i].CurrentDarkinatorPriority > returnVal.CurrentDarkinatorPriority) {
				returnVal = m_activeDarkinators [i];
			}
		}

		return returnVal;
	}

	void RecalculateTopmostDarkinator()
	{
		DarkinatorInstance newTopmostDarkinator = null;
		if (m_activeDarkinators.Count > 0) {
			newTopmostDarkinator = GetHighestPriorityDarkinator ();
		}

		if (m_topmostDarkinator == newTopmostDarkinator) {
			return;
		}

		// Three transitions are handled here. When the last overlay goes away, it fades out. When
		// the first one appears, it fades in, unless it appears in the same frame as a clear, in
		// which case it snaps. When the topmost overlay swaps, both snap, so there is no
		// crossfade.
		if (newTopmostDarkinator == null) {
			m_topmostDarkinator.ManagerSetsDarkinatorActuallyActive (false, false);
			m_frameCountWhenCleared = Time.frameCount;
        } else if (m_topmostDarkinator == null) {
			if (m_frameCountWhenCleared == Time.frameCount) {
				newTopmostDarkinator.ManagerSetsDarkinatorActuallyActive (true, true);
			} else {
				newTopmostDarkinator.ManagerSetsDarkinatorActuallyActive (true, false);
			}
		} else {
			m_topmostDarkinator.ManagerSetsDarkinatorActuallyActive (false, true);
			newTopmostDarkinator.ManagerSetsDarkinatorActuallyActive (true, true);
		}

		m_topmostDarkinator = newTopmostDarkinator;

	}
}
