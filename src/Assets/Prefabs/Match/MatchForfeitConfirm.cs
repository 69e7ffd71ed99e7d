/*
 * Runs a forfeit confirmation popup that the pause menu opens, playing the Animator states "In"
 * and "Out" and turning a darkening overlay on and off. The deployed flag blocks a second show or
 * hide in a row. The object is switched off only when the "Out" animation calls
 * OutAnimationFinished and the popup is still undeployed.
 */
using UnityEngine;

public class MatchForfeitConfirm : MonoBehaviour
{
	public DarkinatorInstance ForfeitConfirmDarkinator;
	private bool m_forfeitConfirmDeployed;

	MatchPauseMenu m_pauseParent;

	public bool ForfeitConfirmDeployed
	{
		get { return m_forfeitConfirmDeployed; }
	}

	private Animator m_myAnimator;
	public Animator MyAnimator
	{
		get
		{
			if(m_myAnimator == null)
			{
				m_myAnimator = gameObject.GetComponent<Animator>();
			}
			return m_myAnimator;
		}
	}

	private void Start()
	{
		gameObject.SetActive(false);
	}

	public void ShowForfeitConfirm(MatchPauseMenu pauseParent)
	{
		// The parent is stored before the early return, so ConfirmForfeit closes whichever pause
		// menu asked last.
		m_pauseParent = pauseParent;
		if(m_forfeitConfirmDeployed)
		{
			return;
		}
		
		m_forfeitConfirmDeployed = true;
		gameObject.SetActive(true);
		MyAnimator.Play("In");
		ForfeitConfirmDarkinator.SetShouldBeActive(true);
	}

	public void ConfirmForfeit()
	{
		MatchFlowManager.Instance.ForfeitMatch();
		HideForfeitConfirm();
		m_pauseParent.HideSettings();
	}

	public void HideForfeitConfirm()
	{
		if(!m_forfeitConfirmDeployed)
		{
			return;
		}

		m_forfeitConfirmDeployed = false;
		MyAnimator.Play("Out");
		ForfeitConfirmDarkinator.SetShouldBeActive(false);
	}

	public void OutAnimationFinished()
	{
		if(! m_forfeitConfirmDeployed)
		{
			gameObject.SetActive(false);
		}
	}
}
