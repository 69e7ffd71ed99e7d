/*
 * On enable, resizes this RectTransform to the screen's pixel width and/or height on the flagged
 * axes, keeping its current anchors; screen changes after that point are not followed.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UiMatchScreenDimensions : MonoBehaviour
{
	#region Public Attributes

	public bool MatchWidth;
	public bool MatchHeight;

	#endregion

	#region MonoBehaviour

	private void OnEnable()
	{
		RectTransform rt = transform as RectTransform;

		if (MatchWidth)
		{
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width);
		}

		if (MatchHeight)
		{
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height);
		}
	}

	#endregion
}
