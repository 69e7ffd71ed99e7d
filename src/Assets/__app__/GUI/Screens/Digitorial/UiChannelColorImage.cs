/*
 * Raw image that feeds two tint colours and an optional mask texture into its own copy of the
 * material. The property setters and Populate mark the material dirty, which makes the UI system
 * call GetModifiedMaterial. That method clones the material once per stencil value and pushes the
 * current colours and mask onto the clone.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiChannelColorImage : RawImage, IMaterialModifier
{
	#region Constants

	/// <summary>
	/// Shader property IDs shared by all instances; -1 means they have not been looked up yet, and
	/// the first Awake fills all three.
	/// </summary>
	private static int s_primaryColorID = -1;
	private static int s_secondaryColorID = -1;
	private static int s_alphaMaskID = -1;

	#endregion

	#region Inhered Attributes

	[SerializeField]
	private Color m_primaryColor;
	[SerializeField]
	private Color m_secondaryColor;
	[SerializeField]
	private Texture2D m_maskTexture;

	public Color PrimaryColor 
	{
		get { return m_primaryColor; }
		set 
		{ 
			m_primaryColor = value;
			SetMaterialDirty();
		}
	}

	public Color SecondaryColor 
	{
		get { return m_secondaryColor; }
		set 
		{ 
			m_secondaryColor = value;
			SetMaterialDirty();
		}
	}

	public Texture2D MaskTexture 
	{
		get { return m_maskTexture; }
		set 
		{
			m_maskTexture = value;
			SetMaterialDirty();
		}
	}

	#endregion

	#region Private Attributes

	private Material m_myMaterial;
	private int m_myMask;

	#endregion

	#region Procedural Animation

	/// <summary>
	/// Writes the fields directly instead of through the properties, so SetMaterialDirty is called
	/// once after all three values have changed.
	/// </summary>
	public void Populate(Texture2D image, Color primary, Color secondary)
	{
		m_primaryColor = primary;
		m_secondaryColor = secondary;

		texture = image;
		SetMaterialDirty();
	}

	#endregion

	#region Internal Methods

	protected override void Awake()
	{
		if (s_primaryColorID < 0)
		{
			s_primaryColorID = Shader.PropertyToID("_team_color_01");
			s_secondaryColorID = Shader.PropertyToID("_team_color_02");
			s_alphaMaskID = Shader.PropertyToID("_Mask");
		}

		base.Awake();
	}

	public override Material GetModifiedMaterial(Material baseMaterial)
	{
		// The clone is rebuilt only on first use or when the stencil value changes, because the
		// base result carries the stencil setup for the current mask depth. Otherwise the same
		// clone is reused and only its colours and mask are refreshed.
		if (m_myMaterial == null || m_myMask != m_StencilValue)
		{
			m_myMaterial = Object.Instantiate<Material>(base.GetModifiedMaterial(baseMaterial));
			m_myMask = m_StencilValue;
		}
			

		m_myMaterial.SetColor(s_primaryColorID, m_primaryColor);
		m_myMaterial.SetColor(s_secondaryColorID, m_secondaryColor);

		if (m_maskTexture != null)
			m_myMaterial.SetTexture(s_alphaMaskID, m_maskTexture);

		return m_myMaterial;
	}

	#endregion
}
