/*
 * Labels a button with a match state's name, written into the first Text found on the button or
 * its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaceholderStateChangeButton : MonoBehaviour
{
	private MatchFlowManager.MatchState m_stateToChangeTo;
	
	public void SetTargetState(MatchFlowManager.MatchState targetState)
	{
		m_stateToChangeTo = targetState;
		
		GetComponentInChildren<Text>().text = m_stateToChangeTo.ToString();
	}
	
	public void ButtonPressed()
	{
	}
}
