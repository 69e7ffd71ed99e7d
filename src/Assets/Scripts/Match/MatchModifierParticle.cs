/*
 * Moves one pooled effect from an origin to a target along a curved path, lingers there, then
 * switches itself off. StartMotion fixes the straight travel vector and a sideways arc offset.
 * Update advances a timer through the Travel and PostTravel states. SetState reports entering and
 * leaving Travel to MatchModifierParticleManager, which counts active particles and treats an
 * inactive GameObject as free for reuse.
 */
using UnityEngine;

public class MatchModifierParticle : MonoBehaviour 
{
	public enum ParticleState
	{
		Initial = 0,
		Travel,
		PostTravel,
		Finished,
		END
	}

	public float ArcProportion = 0.2f;
	Vector3 m_originVector;
	Vector3 m_travelVector;
	Vector3 m_offsetVector;
	float m_movePeriod;
	float m_moveTimer;
	float m_movePeriodInverse; //just so we dont have to divide by the m_movePeriod every frame
	float m_postTravelDelay;
	AnimationCurve m_animCurve;
	Transform m_myTransform;
	TeamColorUIImage[] m_teamImages;
	TeamColorTrail[] m_teamTrails;
	ParticleState m_currentState;
	/// <summary>
	/// Defaults to false, so a first SetOpponentTeam(false) skips the colour refresh and the
	/// component lookup.
	/// </summary>
	bool m_isOpponentTeam;
	Animator m_myAnimator;
	public Animator MyAnimator
	{
		get 
		{ 
			if(m_myAnimator == null)
			{
				m_myAnimator = gameObject.GetComponentInChildren<Animator>();
			}
			return m_myAnimator; 
		}
	}

	void Awake()
	{
		m_myTransform = gameObject.transform;
	}

	void Update()
	{
		if(m_currentState == ParticleState.Travel)
		{
			m_moveTimer += Time.deltaTime;
			ApplyTimer();
			// ApplyTimer caps the curve input at 1, so the last travel frame uses the curve's end
			// value.
			if(m_moveTimer >= m_movePeriod)
			{
				SetState(ParticleState.PostTravel);
			}
		}
		else if(m_currentState == ParticleState.PostTravel)
		{
			m_moveTimer += Time.deltaTime;
			if(m_moveTimer > m_postTravelDelay)
			{
				SetState(ParticleState.Finished);
			}
		}
	}

	public void SetOpponentTeam(bool isOpponentTeam)
	{
		if(m_isOpponentTeam == isOpponentTeam)
		{
			return;
		}
		m_isOpponentTeam = isOpponentTeam;
		if(m_teamImages == null || m_teamTrails == null)
		{
			m_teamImages = gameObject.GetComponentsInChildren<TeamColorUIImage>(true);
			m_teamTrails = gameObject.GetComponentsInChildren<TeamColorTrail>(true);
		}
		for(int i = 0; i < m_teamImages.Length; i++)
		{
			m_teamImages[i].UseOpponentColor = m_isOpponentTeam;
			m_teamImages[i].RefreshColor();
		}
		for(int i = 0; i < m_teamTrails.Length; i++)
		{
			m_teamTrails[i].UseOpponentColor = m_isOpponentTeam;
			m_teamTrails[i].RefreshColor();
		}
	}

	public void SetState(ParticleState newState)
	{
		// Repeating the current state does nothing, so one particle can't raise the manager's
		// active count twice.
		if(m_currentState == newState)
		{
			return;
		}
		m_currentState = newState;
		switch(m_currentState)
		{
		case ParticleState.Travel:
			MatchModifierParticleManager.Instance.ParticleBecomesActive(true);
			gameObject.SetActive(true);
			break;
		case ParticleState.PostTravel:
			MatchModifierParticleManager.Instance.ParticleBecomesActive(false);
			// The same timer then measures the post-travel delay, so it restarts at 0.
			m_moveTimer = 0;
			break;
		case ParticleState.Finished:
			gameObject.SetActive(false);
			break;
		case ParticleState.END:
			break;
		}
	}

	public void StartMotion(Transform origin, Transform target, bool isOpponentTeam, float period, AnimationCurve animCurve, float postTravelDelay)
	{
		SetState(ParticleState.Travel);
		m_postTravelDelay = postTravelDelay;
		m_animCurve = animCurve;
		m_movePeriod = period;
		// A period of 0 or less uses an inverse of 1 to avoid dividing by zero; Update then leaves
		// Travel after the first frame.
		m_movePeriodInverse = (period > 0)?1.0f / period : 1.0f;
		m_moveTimer = 0;
		m_originVector = origin.position;
		m_travelVector = target.position - m_originVector;
		// For travel (1,-1) both flags are true, so the offset is (y,-x)*0.2 = (-0.2,-0.2). For
		// (1,1) they differ, so it is (-y,x)*0.2 = (-0.2,0.2). In these cases the offset's x sign
		// is opposite to the travel's.
		bool travelYPos = m_travelVector.y < 0;
		bool travelXPos = m_travelVector.x > 0;
		bool rotateClockwise = true;
		if(travelYPos == travelXPos)
		{
			rotateClockwise = false;
		}
		m_offsetVector = RotateNinety(m_travelVector, rotateClockwise) * ArcProportion;

		SetOpponentTeam(isOpponentTeam);
		MyAnimator.SetTrigger("StartFx");
		ApplyTimer();
	}

	Vector3 RotateNinety(Vector3 theVector, bool rotateClockwise)
	{
		if(rotateClockwise)
		{
			// The result keeps only x and y, with z left at 0.
			return new Vector3(-theVector.y, theVector.x);
		}
		return new Vector3(theVector.y, -theVector.x);
	}

	void ApplyTimer()
	{
		float curveValue = m_animCurve.Evaluate(Mathf.Min(1.0f, m_moveTimer * m_movePeriodInverse));
		// sin(pi*c) is 0 at curve values 0 and 1 and peaks at 0.5, so the sideways offset is
		// largest mid-path and adds nothing at those ends. Example: c=0.5 puts the particle at
		// origin + half travel + the full offset.
		float rotationValue = Mathf.Sin(Mathf.PI * curveValue);
		m_myTransform.position = m_originVector + curveValue * m_travelVector + rotationValue * m_offsetVector;
	}
}
