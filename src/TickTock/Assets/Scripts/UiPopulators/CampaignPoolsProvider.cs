/*
 * Hands out the campaign UI pools by kind, looking each one up by its enum position in a single
 * array filled in the inspector.
 */
using UnityEngine;

public class CampaignPoolProvider : MonoBehaviour {
	[SerializeField]
	MonoBehaviour[] m_pools = new MonoBehaviour[] {};
	public enum PoolType {
		MatchHelmet,
		MatchCompleted,
		MatchFinished,
		MatchAnimated,
		BowlMatchAnimated,
		BowlMatchVictory,
		BowlMatchNormal,
		SeasonClouds,
	}

	/// <summary>
	/// The enum value is the array index, so m_pools must list the pools in PoolType order; callers
	/// cast the result to the concrete pool type.
	/// </summary>
	public MonoBehaviour GetPool(PoolType poolType) {
		return m_pools[(int)poolType];
	}
}
