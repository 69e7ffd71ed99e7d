/*
 * Scales a foreground RectTransform to show a fraction of a background bar, along its width or its
 * height depending on the bar type.
 */
using UnityEngine;

public class ProgressBarPopulator : MonoBehaviour {
	enum ProgressBarType
	{
		Horizontal,
		Vertical
	}

	[SerializeField]
	private ProgressBarType m_barType;

	[SerializeField]
	private RectTransform backgroundBar;
	
	[SerializeField]
	private RectTransform foregroundBar;
	
	private float maxHeight;
	private float maxWidth;
	
	/// <summary>
	/// The background size is read once here, so later resizes of the background are not reflected.
	/// </summary>
	void Awake()
	{
		maxWidth = backgroundBar.rect.width;
		maxHeight = backgroundBar.rect.height;
	}

	public void PopulatePercentage(float percentage)
	{
		// Clamped to 0..1; for example 0.25 on a 400-wide horizontal bar gives a width of 100 at
		// full height.
		float lerpValue = Mathf.Clamp(percentage, 0f, 1f);

		if (m_barType == ProgressBarType.Horizontal)
		{
			foregroundBar.sizeDelta = new Vector2( lerpValue * maxWidth, maxHeight);
		}
		else
		{
			foregroundBar.sizeDelta = new Vector2(maxWidth, lerpValue * maxHeight);
		}
	}

	public void Populate(float progress, float max)
	{
		PopulatePercentage(progress / max);
	}

	public void Populate(float progress, float min, float max)
	{
		// Example: progress 30 between 10 and 50 maps to (30 - 10) / 40 = 0.5.
		PopulatePercentage((progress - min) / (max - min));
	}
}
