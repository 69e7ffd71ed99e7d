/*
 * Collects the shared constants and small utilities used to build athlete models: asset paths,
 * material names, cached shader property IDs, a height-to-scale rule and a direct-child lookup by
 * name. The static constructor resolves each property ID once, before the class is first used.
 * Callers can then set material values by integer ID rather than by string.
 */
using UnityEngine;

namespace AthleteModel
{
	public static class ModelHelpers
	{
		// Material setup
		public const string BlendShapeMapPath = "AthleteModels/AthleteShapeMap";
		public const string ColorMapPath = "AthleteModels/AthleteColorMap";
		public const string PoseMapPath = "AthleteModels/AthletePoseMap";
		public const string ModelPrefabPath = "AthleteModels/Athlete";

		/// <summary>
		/// Names of the athlete model's uniform, prop, head skin and body skin materials.
		/// </summary>
		public const string UniformMaterialName = "body_diff";
		public const string PropsMaterialName = "props_diff";
		public const string HeadSkinMaterialName = "head_facial_hair_diff";
		public const string BodySkinMaterialName = "hands_01_diff";

		// Shader Properties
		public static readonly int UniformChannelsTextureProp;
		public static readonly int UniformSpecTextureProp;
		public static readonly int NumberChannelsTextureProp;
		public static readonly int PropChannelsTextureProp;

		// Stencil properties
		public static readonly int StencilIDProp;
		public static readonly int StencilMaskProp;
		public static readonly int StencilCompProp;

		// uniform channels
		public static readonly int TeamColor01Prop;
		public static readonly int TeamColor02Prop;
		public static readonly int TeamColor03Prop;

		public static readonly int NumberColor01Prop;
		public static readonly int NumberColor02Prop;

		// skin channels
		public static readonly int HeadDiffuseTextureProp;
		public static readonly int BodyDiffuseTextureProp;
		public static readonly int SkinTintProp;

		public static readonly int FacialHairTextureProp;
		public static readonly int UseFacialHairProp;
		public static readonly int FacialHairLightTintProp;
		public static readonly int FacialHairDarkTintProp;

		/// <summary>
		/// Face paint has an on/off switch, a texture, a tile, a slice offset, a separate x and y
		/// scale and a tint.
		/// </summary>
		public static readonly int UseFacePaintProp;
		public static readonly int FacePaintTextureProp;
		public static readonly int FacePaintSliceOffsetProp;
		public static readonly int FacePaintScaleXProp;
		public static readonly int FacePaintScaleYProp;
		public static readonly int FacePaintTileProp;
		public static readonly int FacePaintColorProp;

		/// <summary>
		/// The two skin decal slots each have a switch, a texture and a tile, and they share one
		/// offset, one scale and one slice setting.
		/// </summary>
		public static readonly int UseSkinDecal01Prop;
		public static readonly int SkinDecal01TextureProp;
		public static readonly int SkinDecal01TileProp;
		public static readonly int UseSkinDecal02Prop;
		public static readonly int SkinDecal02TextureProp;
		public static readonly int SkinDecal02TileProp;
		public static readonly int SkinDecalOffsetProp;
		public static readonly int SkinDecalScaleProp;
		public static readonly int SkinDecalSliceProp;

		public static readonly int EyebrowsTextureProp;
		public static readonly int EyebrowsLightTintProp;
		public static readonly int EyebrowsDarkTintProp;

		// hair channels
		public static readonly int HairColor01Prop;
		public static readonly int HairColor02Prop;
		public static readonly int HairColor03Prop;

		// prop channels
		public static readonly int PropColor01Prop;
		public static readonly int PropColor02Prop;

		// number channels
		public static readonly int AthleteNumberProp;

		// wrap lighting sphere
		public static readonly int WrapLightColorProp;
		public static readonly int WrapLightDirProp;

		/// <summary>
		/// Runs once before the first access to any member. Shader.PropertyToID returns the same ID
		/// for a given name for the whole session, so the cached values stay valid.
		/// </summary>
		static ModelHelpers()
		{
            StencilIDProp = Shader.PropertyToID("_Stencil");
            StencilMaskProp = Shader.PropertyToID("_StencilMask");
            StencilCompProp = Shader.PropertyToID("_StencilComp");

            UniformChannelsTextureProp = Shader.PropertyToID("_uniform_channels");
            UniformSpecTextureProp = Shader.PropertyToID("_uniform_spec");

            NumberChannelsTextureProp = Shader.PropertyToID("_number_channels");

            PropChannelsTextureProp = Shader.PropertyToID("_prop_channels");

            TeamColor01Prop = Shader.PropertyToID("_team_color_01");
			TeamColor02Prop = Shader.PropertyToID("_team_color_02");
			TeamColor03Prop = Shader.PropertyToID("_team_color_03");

			NumberColor01Prop = Shader.PropertyToID("_number_color_01");
			NumberColor02Prop = Shader.PropertyToID("_number_color_02");

			// skin channels
			HeadDiffuseTextureProp = Shader.PropertyToID("_HeadDiffuse");
			BodyDiffuseTextureProp = Shader.PropertyToID("_BodyDiffuse");
			SkinTintProp = Shader.PropertyToID("_SkinTint");
			FacialHairTextureProp = Shader.PropertyToID("_FacialHair");
			UseFacialHairProp = Shader.PropertyToID("_UseFacialHair");
			// Light maps to _FacialHairTint01 and dark maps to _FacialHairTint02.
			FacialHairLightTintProp = Shader.PropertyToID("_FacialHairTint01");
			FacialHairDarkTintProp = Shader.PropertyToID("_FacialHairTint02");
			UseFacePaintProp = Shader.PropertyToID("_UseFacePaint");
			FacePaintTextureProp = Shader.PropertyToID("_FacePaint");
			FacePaintSliceOffsetProp = Shader.PropertyToID("_FacePaintSliceOffset");
			FacePaintScaleXProp = Shader.PropertyToID("_FacePaintScaleX");
			FacePaintScaleYProp = Shader.PropertyToID("_FacePaintScaleY");
			FacePaintTileProp = Shader.PropertyToID("_FacePaintTile");
			// The field is named Color, but the shader property is _FacePaintTint.
			FacePaintColorProp = Shader.PropertyToID("_FacePaintTint");
			UseSkinDecal01Prop = Shader.PropertyToID("_UseDecal01");
			SkinDecal01TextureProp = Shader.PropertyToID("_SkinDecal01");
			SkinDecal01TileProp = Shader.PropertyToID("_SkinDecal01Tile");
			UseSkinDecal02Prop = Shader.PropertyToID("_UseDecal02");
			SkinDecal02TextureProp = Shader.PropertyToID("_SkinDecal02");
			SkinDecal02TileProp = Shader.PropertyToID("_SkinDecal02Tile");
			SkinDecalSliceProp = Shader.PropertyToID("_SkinDecalSlice");
			SkinDecalOffsetProp = Shader.PropertyToID("_SkinDecalOffset");
			SkinDecalScaleProp = Shader.PropertyToID("_SkinDecalScale");
			EyebrowsTextureProp = Shader.PropertyToID("_EyebrowDiffuse");
			EyebrowsLightTintProp = Shader.PropertyToID("_EyebrowLight");
			EyebrowsDarkTintProp = Shader.PropertyToID("_EyebrowDark");

			// hair channels
			HairColor01Prop = Shader.PropertyToID("_color_01");
			HairColor02Prop = Shader.PropertyToID("_color_02");
			HairColor03Prop = Shader.PropertyToID("_color_03");

			// prop channels
			PropColor01Prop = Shader.PropertyToID("_prop_color_01");
			PropColor02Prop = Shader.PropertyToID("_prop_color_02");

			// number channels
			AthleteNumberProp = Shader.PropertyToID("_Number");

			WrapLightColorProp = Shader.PropertyToID("_WrapLightColour");
			WrapLightDirProp = Shader.PropertyToID("_WrapLightDirection");
		}

		/// <summary>
		/// Scales linearly from a height of 70, which yields (1, 1, 1); each step adds 0.6% to
		/// height and 0.5% to width and depth. For example, height 76 gives a height scale of 1.036
		/// and a width of 1.03, and height 60 gives 0.94 and 0.95.
		/// </summary>
		public static Vector3 GetModelScaleFromHeight(int height)
		{
			float ht = 100f + (height - 70f) * 0.6f;
			ht *= 0.01f;

			float wd = 100f + (height - 70f) * 0.5f;
			wd *= 0.01f;

			return new Vector3(wd, ht, wd);
		}

		/// <summary>
		/// Searches only direct children, not deeper descendants, and returns the first one whose
		/// name matches exactly, or null if none does.
		/// </summary>
		public static Transform FindObjectNamed(Transform parent, string name)
		{
			for (int c = 0; c < parent.childCount; ++c)
			{
				Transform t = parent.GetChild(c);
				if (t.gameObject.name == name)
				{
					return t;
				}
			}

			return null;
		}
	}
}
