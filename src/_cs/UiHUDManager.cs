/*
 * Keeps the persistent HUD's visibility flags and selected tab, and forwards each change to the
 * top animator, the bottom animator or the tab strip.
 */
using CF.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiHUDManager : MonoBehaviour
{
	public Animator TopHUDAnimator;
	public Animator BottomHUDAnimator;
	public HudTabForground NavigationTabs;
	public UiTopFramePopulator TopFramePopulator;

    // Show state is full screen
	private bool m_topHUDVisible;

    // Compact state
    private bool m_navigationHUDVisible;

	private ForgroundTab m_currentTab;

	// Use this for initialization
	private void Start()
	{
		// Only a root object can be marked persistent, so a parented HUD relies on its parent
		// surviving scene loads.
		if (transform.parent == null) { // Enspure its persisted or we might get an exception at Awake
			DontDestroyOnLoad(gameObject);
		}
	}

	#region Top Frame Animation (Player Profile and Resource Chips) 
	public bool ShowTopHUD
	{
		get
		{ 
			return m_topHUDVisible;
		}
		set
		{
			// The animator bool is set only when the value changes, so assigning the same value
			// again has no visible effect.
			if (value != m_topHUDVisible) {
				TopHUDAnimator.SetBool("ShowHUD", value);
			}
			m_topHUDVisible = value;
		}
	}
	#endregion

	#region Navigation HUD state management
	public enum ForgroundTab
	{
		None = 0,
		Campus = 1,
		Alliance = 2,
		Recruit = 3,
		Manage = 4,
		Play = 5
	};

	public bool ShowNavigationHUD
	{
		get
		{
			return m_navigationHUDVisible;
		}
		set
		{ 
			if (value != m_navigationHUDVisible) {
				BottomHUDAnimator.SetBool("ShowHUD", value);
			}
			m_navigationHUDVisible = value;
		}
	}

	public ForgroundTab CurrentNavigationTab
	{ 
		get
		{
			return m_currentTab;
		}
		set
		{ 
			// Unlike the visibility setters, the tab is pushed to the tab strip on every
			// assignment, even when it is unchanged.
			NavigationTabs.SetTab(value);
			m_currentTab = value;
		}
	}
	#endregion
}
