/*
 * Sizes this RectTransform to Proportion times Parent's rect on Awake and before each layout; a
 * 400x200 parent with Proportion (0.5, 0.25) gives 200x50, and a null Parent leaves the size as it
 * is.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ProportionalDimensions : StaticLinearLayoutListener
{
	public RectTransform Parent;

	public Vector2 Proportion;


	private void Awake()
	{
		SetDimensions();
	}


	public override void PreLayout()
	{
		SetDimensions();
	}


	private void SetDimensions()
	{
		if (Parent != null)
		{
			RectTransform rect = base.transform as RectTransform;

			float width = Parent.rect.width * Proportion.x;
			float height = Parent.rect.height * Proportion.y;

			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}
}
