/*
 * Keeps the list of AthleteMask components under this object and shows or hides their renderers
 * together; the masks add and remove themselves. The last requested visibility is remembered and
 * reapplied on enable when HideAthletesOnDisabled is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class AthleteUICardParent : MonoBehaviour
{
	List<AthleteMask> m_athletes;
	bool m_visible = true;
	public bool HideAthletesOnDisabled;

	public void OnEnable()
	{
		Init();

		if (HideAthletesOnDisabled && m_visible)
		{
			SetAthletesVisible(true);
		}
	}

	public void OnDisable()
	{
		Init();
		if (HideAthletesOnDisabled)
		{
			// Disabling turns off the mask components, not their renderers. OnEnable shows the
			// renderers again only if the last request was for visible.
			for (int i = 0; i < m_athletes.Count; ++i)
			{
				if (m_athletes[i] != null)
				{
					m_athletes[i].enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Every entry point calls this first, so the list exists whichever method runs first.
	/// </summary>
	private void Init()
	{
		if (m_athletes == null)
		{
			m_athletes = new List<AthleteMask>();
		}
	}

	public void HideAthletes()
	{
		SetAthletesVisible(false);
	}

	public void ShowAthletes()
	{
		SetAthletesVisible(true);
	}

	public void SetAthletesVisible(bool visible)
	{
		Init();
		m_visible = visible;
		for (int i = 0; i < m_athletes.Count; ++i)
		{
			if (m_athletes[i] != null)
			{
				m_athletes[i].Visible = m_visible;
			}
		}
	}

	public void AddAthlete(AthleteMask athlete)
	{
		Init();
		// Duplicates are ignored, so adding the same mask twice keeps a single entry.
		for (int i = 0; i < m_athletes.Count; ++i)
		{
			if (m_athletes[i] == athlete)
				return;
		}

		m_athletes.Add(athlete);
	}

	public void RemoveAthlete(AthleteMask athlete)
	{
		Init();
		m_athletes.Remove(athlete);
	}
}
