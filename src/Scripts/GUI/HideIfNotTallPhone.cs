/*
 * Deactivates its GameObject at start unless screen height exceeds 1.78 times the width.
 */
using UnityEngine;

public class HideIfNotTallPhone : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Vector2 view = new Vector2(Screen.width, Screen.height);
		float scaled_height = view.x * 1.78f;
		
		if(view.y <= scaled_height)
		{
			gameObject.SetActive(false);
		}
	}
}
