/*
 * Button whose ButtonPressed asks the transition manager to go back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiBackButton: Button
{
	public void ButtonPressed()
	{
		AppManager.TransitionManager.BackPressed();
	}
}
