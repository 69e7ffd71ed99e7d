/*
 * Runs the in-match pause menu. Showing it plays "In", darkens the screen, stops match time and
 * pauses the spin loop sound. Hiding it undoes each of those steps and also sends the tutorial
 * manager a pause-closed event. The object stays active through the "Out" animation and is
 * switched off in OutAnimationFinished. The speed button flips quick animations and relabels
 * itself, and the forfeit button opens MatchForfeitConfirm, which calls HideSettings back on
 * confirm.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchPauseMenu : MonoBehaviour
{
	public DarkinatorInstance SettingsDarkinator;
	public LocaliseText SpeedButtonText;
	public Button OpenMenuButton;
	bool m_settingsDeployed;
	public MatchForfeitConfirm ForfeitConfirm;

	public bool SettingsDeployed
	{
		get { return m_settingsDeployed; }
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
    public GameObject ForfeitButton;
    MatchSoundManager   m_MatchSoundManager;

	void Start()
	{
		gameObject.SetActive(false);

		m_MatchSoundManager = FindObjectOfType<MatchSoundManager>();
        // Forfeit is hidden while NufStep is from 1 to 8 inclusive; the check runs only in Start,
        // so later step changes do not bring the button back.
        if (AppManager.User.NufStep > 0 && AppManager.User.NufStep <= 8)
        {
            ForfeitButton.SetActive(false);
        }
	}

	public void ShowSettings()
	{
		if(m_settingsDeployed)
		{
			return;
		}
		
		m_settingsDeployed = true;
		gameObject.SetActive(true);
		MyAnimator.Play("In");
		SettingsDarkinator.SetShouldBeActive(true);
		UpdateSpeedButtonText();
		NufManagerMatch.ButtonPressed(OpenMenuButton.gameObject);
		MatchFlowManager.Instance.PopupStopsTime(true);

        if (m_MatchSoundManager != null)
            m_MatchSoundManager.PieSpinLoop.Pause();
	}

	public void HideSettings()
	{
		if(!m_settingsDeployed)
		{
			return;
		}

		m_settingsDeployed = false;
		MyAnimator.Play("Out");
		SettingsDarkinator.SetShouldBeActive(false);
        MatchFlowManager.Instance.PopupStopsTime(false);
		NufManagerMatch.ButtonPressed(SettingsDarkinator.ButtonComponent);
		NufManagerMatch.Instance.CheckNufTrigger(NufScriptMatch.MatchNufSpecialEvent.PauseMenuClosed);

		if (m_MatchSoundManager != null)
			m_MatchSoundManager.PieSpinLoop.UnPause();
	}

	public void OutAnimationFinished()
	{
		if(!m_settingsDeployed)
		{
			gameObject.SetActive(false);
		}
	}

	public void SpeedButtonPressed()
	{
		// Flips the global setting, asks the flow manager to recompute the time scale so the new
		// speed takes effect, then updates the label to match.
		MatchSettingsSingleton.Instance.UsingQuickAnimations = ! MatchSettingsSingleton.Instance.UsingQuickAnimations;
		MatchFlowManager.Instance.RecheckMatchTimeScale();
		UpdateSpeedButtonText();
	}

	void UpdateSpeedButtonText()
	{
		string neededKey = MatchSettingsSingleton.Instance.UsingQuickAnimations ? "Match_Speed2" : "Match_Speed1";
		SpeedButtonText.SetKey(neededKey);
	}

	public void ForfeitMatchButtonPressed()
	{
		ForfeitConfirm.ShowForfeitConfirm(this);
	}
}
