using UnityEngine;

//A Colour Map
[CreateAssetMenu(fileName="AllianceColorMap", menuName="College Football/Resources/AllianceColor Map")]
public class AllianceColorMap : ScriptableObject
{
	[ResourceReference(typeof(Texture), "Assets/Art/AllianceIcons/")]
	public string[] IconTextures;
	public Color[] FlagColors;

	public Texture2D GetIconTexture(int id)
	{
		if (id < 0 || id >= IconTextures.Length)
			id = 0; //Clamp, let's just make sure we return a valid icon.

		//We're using bundles, so need to load from those.
		return AppManager.DatabaseManager.AllianceTextureManager.LoadTextureFromBundle(IconTextures[id]);
	}

	public Color GetFlagColor(int id)
	{
		if (id < 0 || id >= FlagColors.Length)
			id = 0; //Clamp, let's just make sure we return a valid flag color
		return FlagColors[id];
	}
}
