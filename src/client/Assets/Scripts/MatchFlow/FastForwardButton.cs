/*
 * Toggles the shared quick-animation setting, asks MatchFlowManager to recheck the match time
 * scale, and shows whichever graphic matches the new setting; Start syncs the graphic on load.
 */
using UnityEngine;
using Dorvilia;

public class FastForwardButton : MonoBehaviour
{
	public GameObject RegularSpeed;
	public GameObject FastForward;

	void Start ()
	{
		ShowAndHideAuto ();
	}

	void ShowAndHideAuto()
	{
		bool isActive = MatchSettingsSingleton.Instance.UsingQuickAnimations;
		RegularSpeed.SetActive (!isActive);
		FastForward.SetActive (isActive);
	}

	public void ToggleSpeed()
	{
		MatchSettingsSingleton.Instance.UsingQuickAnimations = !MatchSettingsSingleton.Instance.UsingQuickAnimations;
		MatchFlowManager.Instance.RecheckMatchTimeScale ();
		ShowAndHideAuto ();
	}
}
