/*
 * Holds the editable catalog of athlete looks: skin tints, facial hair, eyebrows, hair styles and
 * palettes, prop palettes, team designs with their color palettes, team logos and decals. Texture
 * fields store path strings, tagged with a type and a folder, rather than texture references. Team
 * lookups run from GetTeamColor or GetUserTeamColors through GetTeamDesign and then
 * TeamDesign.GetTeamColors. Both of those fall back to index 0 when an index is out of range.
 * Opponent colors are chosen by comparing a palette's MainColor with the current user's palette,
 * which is read from AppManager.User.
 */
using UnityEngine;

/// <summary>
/// Lets the asset be created from the editor's Create menu; its arrays are then filled in the
/// inspector.
/// </summary>
[CreateAssetMenu(fileName = "ColorMap", menuName = "College Football/Resources/Color Map")]
public class ColorMap : ScriptableObject
{
	/// <summary>
	/// Broad color family of a team palette, compared only for equality, to detect when two teams
	/// would look alike.
	/// </summary>
	public enum MainColor
	{
		Red,
		Maroon,
		Orange,
		Brown,
		Tan,
		Yellow,
		Lime,
		Green,
		Cyan,
		Aqua,
		Blue,
		Indigo,
		Violet,
		LightGray,
		DarkGray,
		Pink
	}

	[System.Serializable]
	public class SkinTint
	{
		public string Name;

		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		public string HeadDiffTexture;
		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		public string BodyDiffTexture;

		public Color[] Tints;
	}

	[System.Serializable]
	public class FacialHairStyle
	{
		public Color DarkColor;
		public Color LightColor;
	}

	[System.Serializable]
	public class HairVariant
	{
		/// <summary>
		/// Names which palette color drives a channel: each of RChannel, GChannel and BChannel
		/// picks one of three team colors, three hair colors or two prop colors.
		/// </summary>
		public enum Source
		{
			TeamColor01,
			TeamColor02,
			TeamColor03,
			HairColor01,
			HairColor02,
			HairColor03,
			PropColor01,
			PropColor02,
		}

		public Source RChannel;
		public Source GChannel;
		public Source BChannel;
	}

	[System.Serializable]
	public class HairStyle
	{
		public string Name;
		public HairVariant[] Variants;
	}

	[System.Serializable]
	public class HairColorPallete
	{
		public Color Color01;
		public Color Color02;
		public Color Color03;
	}

	[System.Serializable]
	public class PropColorPallete
	{
		public Color Color01;
		public Color Color02;
	}

	[System.Serializable]
	public class TeamColorPallete
	{
		public Color Primary;
		public Color Secondary;
		public Color OpponentPrimary;
		public Color OpponentSecondary;

		public Color Tertiary;
		public Color NumberPrimary;
		public Color NumberOutline;
		public Color OpponentNumberPrimary;
		public Color OpponentNumberOutline;

		public MainColor MainColor;

		/// <summary>
		/// When the user's team shares this palette's MainColor, this returns the alternate
		/// opponent color so the two teams differ. For example, a Red user against a Red palette
		/// gets OpponentPrimary, while a Blue user gets Primary. The three methods below follow the
		/// same rule.
		/// </summary>
		public Color GetOpponentPrimary(MainColor userColor)
		{
			if(userColor == MainColor)
			{
				return OpponentPrimary;
			}
			else
			{
				return Primary;
			}
		}

		public Color GetOpponentSecondary(MainColor userColor)
		{
			if(userColor == MainColor)
			{
				return OpponentSecondary;
			}
			else
			{
				return Secondary;
			}
		}

		public Color GetOpponentNumberPrimary(MainColor userColor)
		{
			if(userColor == MainColor)
			{
				return OpponentNumberPrimary;
			}
			else
			{
				return NumberPrimary;
			}
		}

		public Color GetOpponentNumberOutline(MainColor userColor)
		{
			if(userColor == MainColor)
			{
				return OpponentNumberOutline;
			}
			else
			{
				return NumberOutline;
			}
		}
	}

	[System.Serializable]
	public class TeamDesign
	{
		public string Name;

		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		public string StripChannels;

		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		public string Specular;

		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		public string NumbersStrip;

		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		public string PropStrip;

		[ResourceReference(typeof(Texture), "Assets/Art/Swatches/")]
		public string UIUniformIcon;

		[ResourceReference(typeof(Texture), "Assets/Art/Swatches/")]
		public string UILogo;

		public TeamColorPallete[] Colors;

		/// <summary>
		/// Any out-of-range index, negative or past the end, falls back to palette 0, so Colors
		/// needs at least one entry.
		/// </summary>
		public TeamColorPallete GetTeamColors(int color)
		{
			if(color >= Colors.Length || color < 0)
			{
				color = 0;
			}
			return Colors[color];
		}
	}

	[System.Serializable]
	public class DecalTexture
	{
		[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
		[Tooltip("Tileset")]
		public string Texture;

		/// <summary>
		/// Columns go in x and rows in y; SliceCount is stored separately and is not derived from
		/// these values here.
		/// </summary>
		[Tooltip("Number of Columns and Rows in texture")]
		public Vector2 Slicing;
		[Tooltip("Total number of tiles - Probably Slicing.X * Slicing.Y")]
		public int SliceCount;
	}

	[System.Serializable]
	public class Decal
	{
		public string Name;
		public Vector2 Offset;
		public Vector2 Scale;
		public DecalTexture[] DecalTextures;
	}

	public SkinTint[] SkinTints;

	[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
	public string[] FacialHairTextures;
	public FacialHairStyle[] FacialHairTints;

	[ResourceReference(typeof(Texture), "Assets/Art/AthleteTextures/")]
	public string[] EyebrowTextures;

	public HairStyle[] HairStyles;
	public HairColorPallete[] HairColors;

	public PropColorPallete[] PropColors;

	public TeamDesign[] TeamDesigns;

	[ResourceReference(typeof(Texture), "Assets/Art/Swatches/")]
	public string[] TeamLogos;

	public Decal[] FaceDecals;
	public Decal[] BodyDecals;

	public Color[] DecalColors;

	/// <summary>
	/// Unlike TeamColorPallete.GetOpponentPrimary, a clash of main colors here swaps to the athlete
	/// palette's Secondary rather than its OpponentPrimary. Without isOpponent, Primary is always
	/// returned.
	/// </summary>
	public Color GetTeamColor(int design, int color, bool isOpponent = false)
	{
		ColorMap.TeamColorPallete athleteColors = GetTeamColors(design, color);

		if (isOpponent)
		{
			ColorMap.TeamColorPallete userColors = GetUserTeamColors();
			if (athleteColors.MainColor == userColors.MainColor)
			{
				return athleteColors.Secondary;
			}
		}
		return athleteColors.Primary;
	}

	/// <summary>
	/// Reads the design and color indexes from AppManager.User, so that user must exist before any
	/// opponent lookup.
	/// </summary>
	public ColorMap.TeamColorPallete GetUserTeamColors()
	{
		return GetTeamColors(AppManager.User.TeamDesign, AppManager.User.TeamColor);
	}

	public ColorMap.TeamColorPallete GetTeamColors(int design, int color)
	{
		return GetTeamDesign(design).GetTeamColors(color);
	}

	/// <summary>
	/// Uses the same fallback as the palette lookup: any bad design index selects design 0, which
	/// must exist.
	/// </summary>
	public ColorMap.TeamDesign GetTeamDesign(int design)
	{
		if(design >= TeamDesigns.Length || design < 0)
		{
			design = 0;
		}
		return TeamDesigns[design];
	}
}
