using UnityEngine;
using System.Collections.Generic;

public class UiPopulateTeam : MonoBehaviour
{
	private AthleteTeam m_team;

	public List<UiAthleteCardPopulator> Attackers;
	public List<UiAthleteCardPopulator> Defenders;

	bool m_initialised = false;

	// Update is called once per frame
	void Update()
	{
		if (!m_initialised) {
			PopulateTeam();
		}
	}

	private void PopulateTeam()
	{
		if (AppManager.User != null)
		{
			// Find our list of Team athletes (which is a singleton and should always have the same instances while we view it), then iterate our attacker & defender card lists populating with those athletes
			m_team = AppManager.User.Team;
            if (m_team != null)
            {
                for (int i = 0; i < Attackers.Count; i++)
                {
                    Attackers[i].AthleteInstance = m_team.Attackers [i];
                }

                for (int i = 0; i < Defenders.Count; i++)
                {
                    Defenders[i].AthleteInstance = m_team.Defenders [i];
                }
            }
            m_initialised = true;
		}
	}
}
