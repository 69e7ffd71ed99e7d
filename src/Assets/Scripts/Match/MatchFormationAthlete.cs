/*
 * One athlete marker in a formation display: Show and Hide turn its GameObject on or off after
 * both pip visuals refresh, and the refresh is skipped when either pip is unassigned.
 */
using UnityEngine;

public class MatchFormationAthlete : MonoBehaviour
{
	public PlayerMarkerVisual OffensePip;
	public PlayerMarkerVisual DefensePip;

	public void Hide()
	{
		if(OffensePip != null && DefensePip != null)
		{
			OffensePip.UpdateMarkerVisibility();
			DefensePip.UpdateMarkerVisibility();
		}
		gameObject.SetActive(false);
	}
		
	public void Show()
	{
		if(OffensePip != null && DefensePip != null)
		{
			OffensePip.UpdateMarkerVisibility();
			DefensePip.UpdateMarkerVisibility();
		}
		gameObject.SetActive(true);		
	}

	public void UpdateLocalPosition(Vector3 local)
	{
		gameObject.transform.localPosition = local;
	}
}
