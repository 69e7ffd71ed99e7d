/*
 * Plays a scripted highlight sequence: an ordered list of segments, each contributing one randomly
 * chosen moment that drives a parent Animator, two athlete populators and spawned effect prefabs.
 * PlaySequence queues the first moment and raises a flag. Update then waits until both populators
 * can advance, swaps to the highlight camera and calls NextMoment. NextMoment makes the queued
 * moment current and queues the next segment's moment, so one moment is always prepared a step
 * ahead. MomentFinished either advances to the next segment or calls StopSequence, which destroys
 * spawned effects and restores the default camera. Animation events call SpawnPrefab and
 * TriggerAnimation while a moment runs.
 */
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HighlightManager : MonoBehaviour
{
	[SerializeField] private HighlightAthletePopulator m_athleteA;
	[SerializeField] private HighlightAthletePopulator m_athleteB;
	[SerializeField] private GameObject m_defaultCamera;
	[SerializeField] private GameObject m_highlightCamera;
	[SerializeField] private Animator m_parentAnimator;
	[SerializeField] [Tooltip("Used to position effects that use the Canvas Spawn location")] private Canvas m_canvas;
	[Tooltip("Used to position effects that use the Contact Point Spawn location")] [SerializeField] private Transform m_contactProxy;
	[Tooltip("Used to position effects that use the Ground Point Spawn location")] [SerializeField] private Transform m_groundProxy;

	public UnityEvent OnMomentFinished;
    public UnityEvent OnSequenceFinished;
    
	public GameObject FullscreenClickToDismiss;

    public int CurrentSegment { get; private set; }
	public HighlightSequenceDefinition CurrentSequence { get; set; }
	public HighlightMomentDefinition CurrentMoment { get; set; }

	public AthleteTeam AttackingTeam { get; set; }
    public AthleteTeam DefendingTeam { get; set; }
    
	private bool m_userAttacking = false;
	public AthleteInstance CurrentAthleteA { get { return m_athleteA.AthleteInstance; } }
	public AthleteInstance CurrentAthleteB { get { return m_athleteB.AthleteInstance; } }

	/// <summary>
	/// Holds the moment chosen for the next segment; NextMoment promotes it to CurrentMoment before
	/// queuing the one after it.
	/// </summary>
	private HighlightMomentDefinition m_pendingMoment = null;
	public bool IsPlaying { get; set; }

	/// <summary>
	/// Set by PlaySequence and cleared by Update once both populators can advance, so the first
	/// moment starts on a later frame.
	/// </summary>
	private bool m_playSequence = false;

	/// <summary>
	/// Every effect instantiated by SpawnPrefab during the sequence, destroyed together in
	/// StopSequence.
	/// </summary>
	private List<GameObject> m_spawnedPrefabs;

	/// <summary>
	/// Parent animator clips keyed by clip name, used to sample a moment's first frame while the
	/// animator is disabled.
	/// </summary>
	private Dictionary<string, AnimationClip> m_allClips;
	private CanvasScaler m_canvasScaler;
	public bool UserAttacking 
	{ 
		get
		{
			return m_userAttacking;
		}
		set
		{
			m_userAttacking = value;
			// Both teams are derived from the flag, so AppManager.User and the current match
			// opponent must exist whenever this is set, including from Start.
			AttackingTeam = m_userAttacking ? AppManager.User.Team : AppManager.CurrentMatchMeta.Opponent.Team;
			DefendingTeam = m_userAttacking ? AppManager.CurrentMatchMeta.Opponent.Team : AppManager.User.Team;
		}
	}
	/// <summary>
	/// Assigned in Start, so Instance is null until the first HighlightManager has started; a later
	/// instance replaces it.
	/// </summary>
	private static HighlightManager s_instance = null;
	public static HighlightManager Instance { get {	return s_instance; } }

	private void Start()
	{
		s_instance = this;

		if (m_parentAnimator == null)
		{
			m_parentAnimator = GetComponent<Animator>();
		}

		if (m_highlightCamera != null)
		{
			m_highlightCamera.Hide();
		}

		// A segment of -1 with no pending moment means nothing is queued; PlaySequence relies on
		// this to queue segment 0.
		CurrentSegment = -1;
		m_pendingMoment = null;
		CurrentMoment = null;

		if (AttackingTeam == null)
		{
			UserAttacking = true;
		}

		SetPlaying(false);

		if (m_athleteA != null)
		{
			m_athleteA.Hide();
		}

		if (m_athleteB != null)
		{
			m_athleteB.Hide();
		}

		m_spawnedPrefabs = new List<GameObject>();

		m_allClips = new Dictionary<string, AnimationClip>();

		if (m_parentAnimator != null)
		{
			AnimationClip[] cachedClips = m_parentAnimator.runtimeAnimatorController.animationClips;
			for(int index = 0; index < cachedClips.Length; ++index)
			{
				// Assignment rather than Add, so a clip name repeated in the controller keeps the
				// last clip without throwing.
				m_allClips[cachedClips[index].name] = cachedClips[index];
			}
		}
		m_canvasScaler = m_canvas.GetComponent<CanvasScaler>();
		
	}

	private void Update()
	{
		if (m_playSequence)
		{
			// Update returns until both populators report they can advance, so the sequence stalls
			// while either is not ready.
			if (m_athleteA != null && !m_athleteA.CanAdvance)
			{
				return;
			}

			if (m_athleteB != null && !m_athleteB.CanAdvance)
			{
				return;
			}

			if (m_defaultCamera != null)
			{
				m_defaultCamera.Hide();
			}

			if (m_highlightCamera != null)
			{
				m_highlightCamera.Show();
			}

			if (m_canvasScaler != null)
			{
				// Toggling the scaler off and on re-runs its enable handling in the same frame,
				// after the camera swap.
				m_canvasScaler.enabled = false;
				m_canvasScaler.enabled = true;
			}

			m_playSequence = false;

			NextMoment();
		}
	}

	private void NextMoment()
	{
		// The moment queued earlier becomes current before QueueMoment overwrites m_pendingMoment
		// with the following segment's moment.
		CurrentMoment = m_pendingMoment;

		QueueMoment();

		if (m_athleteA != null)
		{
			m_athleteA.Advance();
		}

		if (m_athleteB != null)
		{
			m_athleteB.Advance();
		}

		if (m_parentAnimator != null)
		{
			m_parentAnimator.Play(CurrentMoment.ParentAnimation, 0, 0.0f);
			// The animator is disabled for this frame and the clip is sampled at time 0 directly
			// onto the object, so the first pose shows at once; PlayNextMoment re-enables it at
			// the end of the frame and restarts the state from 0.
			m_parentAnimator.enabled = false;
			AnimationClip clipToPlay = null;
			if(m_allClips != null && m_allClips.TryGetValue(CurrentMoment.ParentAnimation, out clipToPlay))
			{
				clipToPlay.SampleAnimation(m_parentAnimator.gameObject, 0.0f);
			}
			
			StartCoroutine(PlayNextMoment());
		}
	}

	private IEnumerator PlayNextMoment()
	{
		yield return new WaitForEndOfFrame();
		m_parentAnimator.enabled = true;
		m_parentAnimator.Play(CurrentMoment.ParentAnimation, 0, 0.0f);
	}

	private void QueueMoment()
	{
		// Nothing is queued for the last segment: with Length 3 the call returns once
		// CurrentSegment is 2, and m_pendingMoment keeps its old value.
		if (CurrentSegment >= CurrentSequence.Length - 1)
		{
			return;
		}

		HighlightSequenceDefinition.HighlightSequenceSegment currentSegment = CurrentSequence.HighlightSegments[CurrentSegment + 1];

		// The integer overload excludes the upper bound, so any of the segment's Count moments can
		// be chosen.
		var randomIndex = UnityEngine.Random.Range(0, currentSegment.HighlightMoments.Count);
		m_pendingMoment = currentSegment.HighlightMoments[randomIndex];

		if (m_athleteA != null)
		{
			AthleteInstance athleteInstance = null;
			bool reverseHighlight = false;

			// An empty animation name queues a null athlete with no reversal for that slot.
			if (!string.IsNullOrEmpty(m_pendingMoment.AthleteAAnimation))
			{
				if (CFUtilities.IsOffensivePosition(currentSegment.AthleteA))
				{
					athleteInstance = AttackingTeam.GetAthlete(currentSegment.AthleteA);
					// Reversal is true exactly when the athlete comes from the opponent's team:
					// offensive positions read the attacking team, defensive ones the defending
					// team.
					reverseHighlight = !UserAttacking;
				}
				else
				{
					athleteInstance = DefendingTeam.GetAthlete(currentSegment.AthleteA);
					reverseHighlight = UserAttacking;
				}
			}

			m_athleteA.QueueAthlete(athleteInstance, reverseHighlight, m_pendingMoment.AthleteAAnimation);
		}

		if (m_athleteB != null)
		{
			AthleteInstance athleteInstance = null;
			bool reverseHighlight = false;

			if (!string.IsNullOrEmpty(m_pendingMoment.AthleteBAnimation))
			{
				if (CFUtilities.IsOffensivePosition(currentSegment.AthleteB))
				{
					athleteInstance = AttackingTeam.GetAthlete(currentSegment.AthleteB);
					reverseHighlight = !UserAttacking;
				}
				else
				{
					athleteInstance = DefendingTeam.GetAthlete(currentSegment.AthleteB);
					reverseHighlight = UserAttacking;
				}
			}

			m_athleteB.QueueAthlete(athleteInstance, reverseHighlight, m_pendingMoment.AthleteBAnimation);
		}
	}

	private void SetPlaying(bool isPlaying)
	{
		IsPlaying = isPlaying;
		
		if (FullscreenClickToDismiss != null)
		{
			FullscreenClickToDismiss.SetActive(IsPlaying);
		}

		if (MatchUiElements.Instance!=null)
		{
			MatchUiElements.Instance.AthleteDetailDarkinator.SetShouldBeActive(isPlaying);
			MatchUiElements.Instance.NotifyHighlightActive(isPlaying);
		}

		MatchSoundManager.Instance.CrossFadeToHighlightAmbient(isPlaying);

		// Frame rate is raised to 60 during highlights and dropped to 30 otherwise.
		Application.targetFrameRate = isPlaying ? 60 : 30;
	}

	public void PlaySequence(HighlightSequenceDefinition sequence, bool userAttacking)
	{
		CurrentSequence = sequence;
		UserAttacking = userAttacking;

		// kick off background loading of effect prefabs on sequence load
		for (int segmentIndex = 0; segmentIndex < sequence.Length; ++segmentIndex)
		{
			HighlightSequenceDefinition.HighlightSequenceSegment currentSegment = sequence.HighlightSegments[segmentIndex];
			for(int momentIndex = 0; momentIndex < currentSegment.HighlightMoments.Count; ++momentIndex)
			{
				var highlightDefinition = currentSegment.HighlightMoments[momentIndex];
				for(int effectIndex = 0; effectIndex < highlightDefinition.Effects.Length; ++effectIndex)
				{
					var effectData = highlightDefinition.Effects[effectIndex];
					// Only effects without a loaded prefab and with a resource path start a load,
					// so a sequence played again reuses prefabs loaded before.
					if(effectData.PrefabObject == null && !string.IsNullOrEmpty(effectData.EffectPrefabResource))
					{
						StartCoroutine(LoadEffect(effectData, Resources.LoadAsync(highlightDefinition.Effects[effectIndex].EffectPrefabResource, typeof(GameObject))));	
					}
				}
			}
		}
		if(CurrentSequence == null)
		{
			return;
		}
		PlaySequence();
	}

	IEnumerator LoadEffect(HighlightMomentDefinition.AnimEffectData effectData, ResourceRequest request)
	{
		yield return request;
		// The result is stored on the shared effect data; a non-GameObject asset leaves it null,
		// and SpawnPrefab skips the effect.
		effectData.PrefabObject = request.asset as GameObject;
	}

	public void PlaySequence()
	{
		if (m_parentAnimator == null)
		{
			return;
		}

		// The -1 makes QueueMoment pick from segment 0; the segment is then set to 0 so
		// MomentFinished counts from the first segment.
		CurrentSegment = -1;
		QueueMoment();
		CurrentSegment = 0;

		m_playSequence = true;
		SetPlaying(true);
	}

	public void StopSequence()
	{
		if (!IsPlaying)
		{
			return;
		}

		if (m_parentAnimator == null)
		{
			return;
		}

		// A stop requested after PlaySequence but before Update has started the first moment finds
		// no CurrentMoment and is ignored.
		if (CurrentMoment == null)
		{
			Log.Debug("Can't stop sequence - CurrentMoment = null");
			return;
		}

		CurrentSegment = -1;
		m_pendingMoment = null;
		CurrentMoment = null;

		if (m_parentAnimator != null)
		{
			m_parentAnimator.Play("default");
			m_parentAnimator.StopPlayback();
		}

		for (int i = 0; i < m_spawnedPrefabs.Count; i++)
		{
			if (m_spawnedPrefabs[i] != null)
			{
				Destroy(m_spawnedPrefabs[i]);
			}
		}

		m_spawnedPrefabs.Clear();

		if (m_athleteA != null)
		{
			m_athleteA.Clear();
		}

		if (m_athleteB != null)
		{
			m_athleteB.Clear();
		}
		
		if (m_highlightCamera != null)
		{
			m_highlightCamera.Hide();
		}

		if (m_defaultCamera != null)
		{
			m_defaultCamera.Show();
		}

		// Listeners run before SetPlaying(false), so they still see IsPlaying as true.
		OnSequenceFinished.Invoke();

		SetPlaying(false);
	}

	public void MomentFinished()
	{
		if (!IsPlaying)
		{
			return;
		}

		if (m_athleteA != null)
		{
			m_athleteA.Hide();
		}

		if (m_athleteB != null)
		{
			m_athleteB.Hide();
		}

		OnMomentFinished.Invoke();

		// With Length 2: finishing segment 0 moves to 1 and calls NextMoment; finishing segment 1
		// reaches 2 and stops the sequence.
		CurrentSegment++;
		if (CurrentSegment >= CurrentSequence.Length)
		{
			StopSequence();
		}
		else
		{
			NextMoment();
		}
	}

	//called from anim event
	public void SpawnPrefab(string effects)
	{
		if (CurrentMoment == null)
		{
			return;
		}

        // Keys are matched exactly after splitting, with no trimming, so "a, b" looks for " b".
        string[] splitEffects = effects.Split(',');

        for(int i = 0; i < splitEffects.Length; ++i)
        {
            for (int j = 0; j < CurrentMoment.Effects.Length; j++)
            {
                // For each key, only the first matching effect that has a loaded prefab is
                // spawned; unloaded matches are skipped in favour of later entries with the same
                // key.
                if (CurrentMoment.Effects[j].Key == splitEffects[i])
                {
                    if (CurrentMoment.Effects[j].PrefabObject == null)
                    {
                       continue;
                    }

                    GameObject effectObject = Instantiate(CurrentMoment.Effects[j].PrefabObject);

                    if (effectObject != null)
                    {
                        switch (CurrentMoment.Effects[j].SpawnLocation)
                        {
                            case HighlightMomentDefinition.EffectSpawnLocation.Ball:
                                ParentEffect(effectObject, m_athleteA.BallLocator, CurrentMoment.Effects[j].SpawnOffset);
                                break;
                            case HighlightMomentDefinition.EffectSpawnLocation.Canvas:
                                ParentEffect(effectObject, m_canvas.transform, CurrentMoment.Effects[j].SpawnOffset);
                                break;
                            case HighlightMomentDefinition.EffectSpawnLocation.ContactPoint:
                                ParentEffect(effectObject, m_contactProxy, CurrentMoment.Effects[j].SpawnOffset);
                                break;
                            case HighlightMomentDefinition.EffectSpawnLocation.GroundPoint:
                                ParentEffect(effectObject, m_groundProxy, CurrentMoment.Effects[j].SpawnOffset);
                                break;
                            case HighlightMomentDefinition.EffectSpawnLocation.Camera:
                                ParentEffect(effectObject, m_highlightCamera.transform, CurrentMoment.Effects[j].SpawnOffset);
                                break;
                            // EffectSpawnLocation.None and any unlisted value parent to this
                            // manager's own transform.
                            default:
                                ParentEffect(effectObject, transform, CurrentMoment.Effects[j].SpawnOffset);
                                break;
                        }

                        m_spawnedPrefabs.Add(effectObject);

                        Animator anim = effectObject.GetComponent<Animator>();
                        if (anim != null)
                        {
                            // A zero-time update applies the effect's first animated frame at
                            // once, before it renders.
                            anim.Update(0.0f);
                        }
                    }
                    break;
                }
            }
        }
	}

	public void TriggerAnimation(string trigger)
	{
		if (m_parentAnimator != null)
		{
			m_parentAnimator.SetTrigger(trigger);
		}
	}

	void ParentEffect(GameObject effectObject, Transform locator, Vector3 offset)
	{
		// With worldPositionStays false the effect keeps its local values, so SpawnOffset below is
		// measured in the locator's space; a null locator leaves the effect at the root, with the
		// offset in world space.
		effectObject.transform.SetParent(locator, false);
		effectObject.transform.localPosition = offset;
		// The effect takes the locator's layer, so it is drawn or culled like the object it is
		// attached to.
		if (locator != null && effectObject.layer != locator.gameObject.layer)
		{
			effectObject.SetLayerRecursive(locator.gameObject.layer);
		}
	}
}
