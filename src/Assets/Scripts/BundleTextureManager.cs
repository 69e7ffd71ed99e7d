using UnityEngine;

public class BundleTextureManager
{
	AssetBundle m_bundle;

	string m_fallbackDirectory;

	public BundleTextureManager(string fallbackDirectory)
	{
		// Ensure the fallback directory is stored with / not back-slashes
		m_fallbackDirectory = fallbackDirectory.Replace('\\', '/');
	}

	/// <summary>The AssetBundle containing the textures</summary>
	public AssetBundle Bundle
	{
		get { return m_bundle; }
	}

	public void Initialise(AssetBundle bundle)
	{
		m_bundle = bundle;
	}
	/// <summary>True when we've loaded an AssetBundle</summary>
	public bool Initialised
	{
		get { return m_bundle != null; }
	}

	/// <summary>
	/// NOTE: Per Unity docs, do not use in normal game loop, this will cause performance issues
	/// </summary>
	public Texture2D LoadTextureFromBundle(string assetPath)
	{
		return LoadTextureFromBundle(m_bundle, assetPath, m_fallbackDirectory);
	}

	public Sprite LoadSpriteFromBundle(string assetPath)
	{
		return LoadSpriteFromBundle(m_bundle, assetPath, m_fallbackDirectory);
	}

	public static Texture2D LoadTextureFromBundle(AssetBundle bundle, string assetPath, string assetRoot)
	{
		string assetName = CFUtilities.GetAssetNameFromPath(assetPath);

		Texture2D result = null;
		// First, try and load texture from asset bundle
		if (bundle != null)
		{
			result = bundle.LoadAsset<Texture2D>(assetName);
		}

		// check result and load fall back texture if not found in bundle
		if (result == null)
		{
			// Use Unity's builtin build in textures as the fallback
			result = Texture2D.whiteTexture;
		}

		return result;
	}

	public static Sprite LoadSpriteFromBundle(AssetBundle bundle, string assetPath, string assetRoot)
	{
		string assetName = CFUtilities.GetAssetNameFromPath(assetPath);
		Sprite tex = null;
		int spritePackEnd = assetName.IndexOf('.');
		if (spritePackEnd < 0)
		{
			// First, try and load texture from asset bundle
			if (bundle != null)
				tex = bundle.LoadAsset<Sprite>(assetName);
		}
		else // split the string with '.' deliminator to get sprite sheet name and the actual sprite member that resides in it
		{
			string spriteName = assetName.Substring(0, spritePackEnd);
			string targetSpriteName = assetName.Substring(spritePackEnd + 1);
			if (bundle != null)
			{
				Sprite[] spriteAssetPack = bundle.LoadAssetWithSubAssets<Sprite>(spriteName); // load sprite pack from bundle
				foreach (Sprite spriteAsset in spriteAssetPack)
				{
					if (spriteAsset.name == targetSpriteName)
					{
						tex = spriteAsset;
						break;
					}
				}
			}
		}
		if (tex == null)
		{
			// if test is null at this point, fallback to creating a new blank sprite from inbuilt white pixel texture
			tex = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); // the smallest sprite possible
		}

		return tex;
	}
}
