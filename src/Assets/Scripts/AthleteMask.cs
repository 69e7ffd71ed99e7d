/*
 * Gives each masked athlete renderer its own stencil value, written to its material, and registers
 * the mask with the nearest AthleteUICardParent above it. Values start at 42 and are tracked in a
 * static registry shared by every mask. The first mask to wake fills the registry from all masks
 * in the scene, and masks that wake later take the next free value. The registry is dropped when
 * its last mask is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using AthleteModel;

[AddComponentMenu("College Football/UI/Athlete Mask")]
[RequireComponent(typeof(Renderer))]
public class AthleteMask : MonoBehaviour {
	#region Fields
	[SerializeField]
	private int m_stencilID;
	AthleteUICardParent m_uiParent;

	Renderer m_renderer;
	bool m_stencilSet = false;

	[SerializeField]
	bool m_fixedStencilID = false;

	static List<AthleteMask> s_maskRegistry;
	#endregion


	#region Properties
	/// <summary>
	/// Setting the value marks it as assigned, which stops Awake from numbering this mask again,
	/// and pushes the value to the material at once.
	/// </summary>
	public int StencilID
	{
		get
		{
			return m_stencilID;
		}
		set
		{
			m_stencilID = value;
			m_stencilSet = true;
			UpdateMaterial();
		}
	}

	public bool Visible
	{
		get
		{
			return Renderer.enabled;
		}
		set
		{
			Renderer.enabled = value;
		}
	}

	public AthleteUICardParent UIParent
	{
		get
		{
			return m_uiParent;
		}
	}

	public Renderer Renderer
	{
		get
		{
			if (m_renderer == null)
			{
				m_renderer = GetComponent<Renderer>();
			}
			return m_renderer;
		}
	}
	#endregion


	#region MonoBehaviour functions
	private void Awake()
	{
		m_uiParent = GetComponentInParent<AthleteUICardParent>();
		if (m_uiParent != null)
		{
			m_uiParent.AddAthlete(this);
		}

		if (!m_stencilSet)
		{
			if (m_fixedStencilID)
			{
				m_stencilSet = true;
				UpdateMaterial();
			}
			else if (s_maskRegistry == null)
			{
				// Initialize system, set our stencil ID to 42 +.
				AthleteMask[] masks = FindObjectsOfType<AthleteMask>();
				s_maskRegistry = new List<AthleteMask>(masks);
				for (int i = 0; i < masks.Length; ++i)
				{
					if (masks[i].m_fixedStencilID)
						continue;
					// Index i also counts fixed masks, so their slots are skipped rather than
					// reused.
					masks[i].StencilID = 42 + i;
				}
			}
			else
			{
				// Picks one above the highest value already assigned, never below 42; for example,
				// 42, 43 and 45 give 46.
				int stencil = 42;
				for (int i = 0; i < s_maskRegistry.Count; ++i)
				{
					if (s_maskRegistry[i].m_stencilSet && s_maskRegistry[i].StencilID >= stencil)
						stencil = s_maskRegistry[i].StencilID + 1;
				}
				StencilID = stencil;

				s_maskRegistry.Add(this);
			}
		}
	}

	private void OnDestroy()
	{
		if (m_uiParent != null)
		{
			m_uiParent.RemoveAthlete(this);
		}

		if (s_maskRegistry != null)
		{
			s_maskRegistry.Remove(this);

			if (s_maskRegistry.Count == 0)
				s_maskRegistry = null;
		}
	}

	private void OnTransformParentChanged()
	{
		if (m_uiParent != null)
		{
			m_uiParent.RemoveAthlete(this);
		}
		m_uiParent = GetComponentInParent<AthleteUICardParent>();
		if (m_uiParent != null)
		{
			m_uiParent.AddAthlete(this);
		}
	}
	#endregion


	#region Public functions
	/// <summary>
	/// Renumbers every mask in the scene from 42, fixed ones included, and rebuilds the registry.
	/// </summary>
	public static void ResetStencilIDs()
	{
		const int startID = 42;

		AthleteMask[] masks = FindObjectsOfType<AthleteMask>();
		s_maskRegistry = new List<AthleteMask>(masks);
		for (int i = 0; i < masks.Length; ++i)
		{
			masks[i].StencilID = startID + i;
		}
	}

	public void UpdateMaterial()
	{
		// Renderer.material gives this renderer its own material instance, so the stencil value
		// does not reach other renderers sharing the asset.
		Renderer.material.SetInt(ModelHelpers.StencilIDProp, m_stencilID);
	}
	#endregion
}
