/*
 * Keeps a singleton pool of modifier particles and a count of those in flight. LaunchParticle
 * reuses the first inactive pooled particle or creates a new one under ParticleParent. Each
 * particle reports entering and leaving Travel through ParticleBecomesActive. When that count
 * drops back to 0, a registered play card is lerped to its final values once and then forgotten.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchModifierParticleManager : MonoBehaviour
{
	public GameObject ParticleParent;
	public MatchModifierParticle ParticlePrefab;
	public AnimationCurve EaseInAndOut;

	List<MatchModifierParticle> m_particlePool;
	public int NumActiveParticles { get { return m_numActiveParticles; } }
	int m_numActiveParticles;

	MatchPlayCard m_lerpThisCardToFinalWhenParticlesFinished;
	float m_lerpDuration;

	static MatchModifierParticleManager ms_instance;
	public static MatchModifierParticleManager Instance { get { return ms_instance; } }

	void Awake()
	{
		// The last instance to wake becomes Instance; particles call it from SetState, so it must
		// exist before any particle travels.
		ms_instance = this;
		m_particlePool = new List<MatchModifierParticle>();
	}

	public void RegisterPlayCardForLerpWhenComplete(MatchPlayCard theCard, float theDuration = 0.5f)
	{
		// Only one card can wait at a time; a later registration replaces the earlier one.
		m_lerpThisCardToFinalWhenParticlesFinished = theCard;
		m_lerpDuration = theDuration; 
	}
	
	public MatchModifierParticle LaunchParticle(Transform originLocation, Transform targetLocation, bool isOpponentTeam, float period = 0.6f, float postTravelDelay = 0.5f)
	{
		MatchModifierParticle theFx = GetFreeParticle();
		theFx.StartMotion(originLocation, targetLocation, isOpponentTeam, period, EaseInAndOut, postTravelDelay);
		return theFx;
	}

	MatchModifierParticle GetFreeParticle()
	{
		for(int i = 0; i < m_particlePool.Count; i++)
		{
			if( ! m_particlePool[i].gameObject.activeSelf )
			{
				return m_particlePool[i];
			}
		}
		// The pool grows only when every pooled particle is active, and it never shrinks.
		MatchModifierParticle theFx = GameObject.Instantiate<MatchModifierParticle>(ParticlePrefab);
		theFx.transform.SetParent(ParticleParent.transform, false);
		m_particlePool.Add(theFx);
		return theFx;
	}

	public void ParticleBecomesActive(bool isActive)
	{
		if(isActive)
		{
			m_numActiveParticles++;
		}
		else
		{
			m_numActiveParticles--;
			if(m_numActiveParticles == 0 && m_lerpThisCardToFinalWhenParticlesFinished != null)
			{
				m_lerpThisCardToFinalWhenParticlesFinished.LerpToFinalValues(m_lerpDuration);
				m_lerpThisCardToFinalWhenParticlesFinished = null;
			}
		}
	}
}
