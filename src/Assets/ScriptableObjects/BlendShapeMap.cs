using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "BlendShapeMap", menuName = "College Football/Resources/Blend Shape Map")]
public class BlendShapeMap : ScriptableObject
{
	public BlendShapeGroup Hair;
	public BlendShapeGroup Head;
	public BlendShapeGroup Body;
	public BlendShapeGroup Props;

	public enum BlendShapeOptionType
	{
		OneDimensional, // Single BlendShapeParam with a min and max weight
		TwoDimensional, // Two BlendShapeParams, one along x axis and one along y axis
		Barycentric, // 3 BlendShapeParams all of which has weight from from 0 to 1
		Discrete, // Alternating list of BlendShapeParams with a value from 0 to 1. The largest one is the chosen one
	}

	[System.Serializable]
	public class BlendShapeGroup
	{
		[Tooltip("Group Name")]
		public string Name;
		public List<BlendShapeOption> Options;
		public List<VisibilityOption> VisibilityOptions;
	}

	[System.Serializable]
	public class BlendShapeOption
	{
		[Tooltip("Name of Blend Shape Option")]
		public string Name;

		public int PropertyId;

		public BlendShapeOptionType OptionType;

		public List<BlendShapeParam> Params;

		[Tooltip("Name of GameObjects this param effects")]
		public List<string> Objects;
	}

	[System.Serializable]
	public class BlendShapeParam
	{
		[Tooltip("Name of Blend Shape Param - use Visible to toggle objects")]
		public string Name;

		[Tooltip("Weight of Blend Shape Param over Option value")]
		public AnimationCurve Weighting;

		[Tooltip("Matching Bone Animation for Blend Shape")]
		public AnimationClip Animation;
	}

	[System.Serializable]
	public class VisibilityOption
	{
		public string Name;

		public List<VisibilityParam> Params;

		public bool ShowNone;
		public bool ShowBoth;
	}

	[System.Serializable]
	public class VisibilityParam
	{
		public string ObjectName;
		public int PropertyId;
	}
}
