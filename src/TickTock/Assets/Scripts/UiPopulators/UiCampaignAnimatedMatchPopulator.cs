/*
 * Plays one animator trigger on a match marker shortly after it becomes active. Populate stores
 * the marker type and trigger and returns the helmet populator for the caller to fill; Populate
 * must run before the object is activated, because OnEnable captures the stored values when it
 * starts the routine. The routine runs on TransitionManager and is stopped on disable.
 */
using System.Collections;
using UnityEngine;

public class UiCampaignAnimatedMatchPopulator : MonoBehaviour {
	public Animator animator;
	public UiTeamHelmetPopulator helmetPopulator;
	MatchAnimatorType m_animatorType;
	MatchAnimatorTriggerType m_triggerType;
	Coroutine m_animatorRoutine;

	public enum MatchAnimatorType {
		NormalMatch,
		BowlMatch,
	}

	/// <summary>
	/// Play shares value 0 with Complete; the value is used as an index into the hash array for the
	/// marker type, so bowl markers only accept 0.
	/// </summary>
	public enum MatchAnimatorTriggerType {
		Complete = 0,
		Unlock = 1,
		Won1Ball = 2,
		Won2Balls = 3,

		Play = 0,
	}

	/// <summary>
	/// Order must match the NormalMatch trigger values 0 to 3.
	/// </summary>
	readonly int[] MatchAnimatorTriggerHashes = new int[] {
		Animator.StringToHash("complete"),
		Animator.StringToHash("unlock"),
		Animator.StringToHash("unlock_gem_1"),
		Animator.StringToHash("unlock_gem_2")
	};

	readonly int[] BowlMatchAnimatorTriggerHashes = new int[] {
		Animator.StringToHash("play")
	};

	public UiTeamHelmetPopulator Populate(MatchAnimatorType animatorType, MatchAnimatorTriggerType trigger) {
		m_animatorType = animatorType;
		m_triggerType = trigger;
		return helmetPopulator;
	}

	void OnEnable() {
		if (m_animatorRoutine != null) {
			AppManager.TransitionManager.StopCoroutine(m_animatorRoutine);
		}
		// Started on TransitionManager instead of this object, and stopped first if a previous
		// routine exists.
		m_animatorRoutine = AppManager.TransitionManager.StartCoroutine(AnimatorRoutine(m_animatorType, m_triggerType));
	}

	void OnDisable() {
		// Skips stopping once AppManager no longer exists, for example during teardown.
		if (m_animatorRoutine != null && AppManager.Exists) {
			AppManager.TransitionManager.StopCoroutine(m_animatorRoutine);
		}
	}

	IEnumerator AnimatorRoutine(MatchAnimatorType animatorType, MatchAnimatorTriggerType trigger) {
		// Waits until the animator is initialized or destroyed, then 0.3 s more before firing the
		// trigger.
		yield return new WaitUntil(() => animator == null || animator.isInitialized);
		if (animator == null) {
			yield break;
		}
		yield return new WaitForSeconds(0.3f);
		switch (animatorType) {
		case MatchAnimatorType.NormalMatch:
			animator.SetTrigger(MatchAnimatorTriggerHashes[(int)trigger]);
			break;
		case MatchAnimatorType.BowlMatch:
			animator.SetTrigger(BowlMatchAnimatorTriggerHashes[(int)trigger]);
			break;
		}
	}
}
