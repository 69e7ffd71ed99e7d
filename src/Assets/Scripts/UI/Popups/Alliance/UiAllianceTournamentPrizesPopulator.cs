/*
 * Shows the alliance tournament prize list. On its first enable, Populate sets the title, takes
 * the tiers of partition 1 of the current alliance tournament and sizes the scrolling list to
 * them. Each row then gets its tier, plus a flag marking the user's current tier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceTournamentPrizesPopulator : ScrollRectContentPopulator
{
	public ScrollRectContentLayout Content;
    public LocaliseText TournamentTitle;

    public List<TournamentTier> m_tiers;

	[System.NonSerialized]
	public bool Populated = false;

	private void OnEnable()
	{
		Populate();
	}

	public void Populate()
	{
		// Once populated, later enables keep the existing list.
		if(Populated)
			return;

        // Tiers are always read from partition 1.
        int partitionId = 1;
        TournamentTitle.SetKey(AppManager.AllianceMultiplayerManager.LeaderboardName);
        m_tiers = AppManager.AllianceMultiplayerManager.CurrentAllianceTournament.GetPartition(partitionId).Tiers;

		// An unchanged row count triggers Repopulate; a different count is applied through
		// ElementCount.
		if(Content.ElementCount == m_tiers.Count)
			Content.Repopulate();
		else
            Content.ElementCount = m_tiers.Count;

		Populated = true;
	}

	public override void PopulateChild(GameObject child, int index)
	{
		UiAllianceTournamentPrizePopulator prizePopulator = child.GetComponentInChildren<UiAllianceTournamentPrizePopulator>();

		if(prizePopulator != null && index >= 0 && index < m_tiers.Count)
        {
            TournamentTier tier = m_tiers[index];
			// The user marker shows on the row whose tier ID equals CurrentTier.
			prizePopulator.Populate(tier, tier.ID == AppManager.AllianceMultiplayerManager.CurrentTier);
        }
	}
}
