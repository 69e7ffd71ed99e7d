/*
 * On Awake, the screen sorts the shared achievement list, keeps only enabled achievements whose
 * metric is not OLD_CHEEVO, and fills the scroll list rows with them. Each row gets a
 * back-reference and an index, and calls ClaimAchievementReward, which runs a retrying completion
 * request and marks the row collected on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiAchievementScreenManager : MonoBehaviour
{
	public GameObject AchievementContainerPrefab;
	public Transform ParentObject;

	List<UiAchievementPopulator> m_populators;
	List<UserAchievement>        m_achievements;

	void Awake()
	{
		m_populators = new List<UiAchievementPopulator>();
		// Passing true also finds inactive rows, so hidden rows are part of the list handed to
		// PopulateScrollableList.
		ParentObject.GetComponentsInChildren<UiAchievementPopulator>(true, m_populators);

		// Sorting happens before filtering, so the kept achievements follow the manager's order.
		AppManager.AchievementManager.SortAchievements();

		List<UserAchievement> achievements = AppManager.AchievementManager.Achievements;
		
		m_achievements = new List<UserAchievement>();
		for (int i = 0; i < achievements.Count; i++)
		{
			UserAchievement achievement = achievements[i];
			if(!achievement.Definition.Enabled)
			{
				continue;
			}
			if(achievement.Definition.Metric == AchievementMetric.OLD_CHEEVO)
			{
				continue;
			}

			m_achievements.Add(achievement);
		}
		
		PopulateRecords();
	}

	void PopulateRecords()
	{
		CFUtilities.PopulateScrollableList(m_achievements, m_populators, AchievementContainerPrefab, ParentObject, true);

		for (int i = 0; i < m_populators.Count; i++)
		{
			// Each row's index is its position in m_populators after population.
			m_populators[i].SetManager(this, i);
		}
	}

	public void ClaimAchievementReward(UiAchievementPopulator populator)
	{
		UserAchievement achievement = populator.Achievement;
		if (achievement == null || !achievement.HasCurrentTier)
		{
			return;
		}

		// If the current tier is not awaiting collection, the row is only redrawn and no request
		// is sent.
		if (achievement.CurrentState != AchievementTierState.AwaitingCollection)
		{
			populator.Refresh();
			return;
		}

		StartCoroutine(DoAchievementClaimReward(achievement.ID, populator));
	}

	private IEnumerator DoAchievementClaimReward(int achievementId, UiAchievementPopulator populator)
	{
		CF.Online.AutoRetryRequestHandler request = new CF.Online.AutoRetryRequestHandler(new CF.Online.CompleteAchievementRequest());
		yield return StartCoroutine(request.Run(achievementId));

		// On failure the row is left as it was.
		if (request.IsSuccessful)
		{
			populator.OnCollected();
		}
	}
}
