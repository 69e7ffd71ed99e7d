/*
 * Runs the legend celebration popup: it fills in the athlete's name, a random quote, stars,
 * skills, prestige and earned recruit points, and sets up two models of the same athlete, one of
 * them shown as a statue. Start chooses the athlete, hooks the localised bonus text and then calls
 * Populate. The live model's setup callback fires the popup animator's Enter trigger, and public
 * methods such as AnimatePrestige and ShowSkill1 drive later stages. Update moves the prestige
 * count-up forward and, once, configures the statue animator as soon as it reports being
 * initialised.
 */
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiLegendSequencePopupManager : MonoBehaviour, IAndroidBackButtonListener
{

    public GameObject LegendAthleteObject;
    Animator m_legendAnimator;

    public GameObject StatueAthleteObject;
    Animator m_statueAnimator;

    public Text FirstName;
    public Text LastName;
    public LocaliseText QuoteText;
    public LocaliseText LegendRatingBonusText;

	public UiAthleteStarPopulator StarPopulator;
    public UiLegendAthleteSkillPopulator SkillsPopulator;

    public Animator LegendPopupAnimator;

    // Prestige stuff
    public Image PrestigeBar;
    public SmartText CurrentPrestige;
    public SmartText RecruitPoints;

    public Button ContinueButton;
    public Button OkButton;
    AthleteInstance m_legendAthleteInstance;
    bool m_animatePrestige = false;
    float m_maxPrestigeValue = 0f;
    int m_oldPrestige = 0;
    int m_newPrestige = 0;
    int m_displayPrestige = 0;
    int m_currentPrestigeLevel = 0;
    float m_lerpTime = 0;
    /// <summary>
    /// Makes sure the statue animator receives its position and statue flag only once.
    /// </summary>
    bool m_statueInitialised = false;
    AudioSource m_xpCounterAudioSource;

    void Start()
    {
        AppManager.HUD.ShowTopHUD = false;
        AppManager.HUD.ShowNavigationHUD = false;

        // Pull the last selected athlete for the popup
        m_legendAthleteInstance = AppManager.AppState.SelectedAthlete;
        if (m_legendAthleteInstance == null)
        {
            Debug.Log("LOADING A RANDOM ATHLETE AS A LEGEND");
            // For debug, just pick a random athlete
            int randomPosition = UnityEngine.Random.Range(0, 10);
            m_legendAthleteInstance = AppManager.User.AthleteCollection.GetRandomAthleteForPosition((AthletePosition)randomPosition);

        }

        m_legendAnimator = LegendAthleteObject.GetComponent<Animator>();
        m_statueAnimator = StatueAthleteObject.GetComponent<Animator>();

        if(LegendRatingBonusText != null)
        {
            LegendRatingBonusText.OnLocalise.AddListener(OnLegendBonusRatingLocalised);
            // The text is formatted once now and again whenever it is re-localised. The athlete
            // has to be chosen before this, or the handler returns without setting any text.
            OnLegendBonusRatingLocalised();
        }

        // Populate the screen
        Populate();
    }



    void Update()
    {
        if (m_animatePrestige)
        {
            m_lerpTime += Time.deltaTime;
            // This runs the same count-up as the star-up popup, but here only the bar and the
            // level label are updated; there is no numeric points label.
            float prestigeValue = Mathf.Lerp(m_oldPrestige, m_newPrestige, m_lerpTime);
            m_displayPrestige = Mathf.RoundToInt(prestigeValue);

            if (PrestigeBar != null)
            {
                float prestigeMax = Mathf.Clamp01(prestigeValue / m_maxPrestigeValue);
                PrestigeBar.fillAmount = prestigeMax;
            }

            if (m_lerpTime >= 1.0f)
            {
                StopXPCounterAudio();
                CurrentPrestige.SetText(string.Format("<img=prestige/> {0:N0}", AppManager.User.PrestigeLevel));

                // If the user was on the previous level of prestige
                if (m_currentPrestigeLevel < AppManager.User.PrestigeLevel)
                {
                    // Then lets animate up
                    if (m_newPrestige > 0)
                    {
                        m_lerpTime = 0;
                        PrestigeBar.fillAmount = 0f;
                        m_oldPrestige = 0;
                        m_newPrestige = AppManager.User.PrestigePoints;
                        m_currentPrestigeLevel = AppManager.User.PrestigeLevel;
                        m_maxPrestigeValue = AppManager.User.PrestigePointsForNextLevel;
                    }
                    else
                    {
                        m_animatePrestige = false;
                    }
                }
                else
                {
                    m_animatePrestige = false;
                }
            }
        }

        // The statue animator's parameters are set only after it reports isInitialized, which is
        // checked on each frame until it succeeds.
        if (m_statueAnimator != null && !m_statueInitialised && m_statueAnimator.isInitialized)
        {
            m_statueInitialised = true;
            m_statueAnimator.SetInteger("Position", (int)m_legendAthleteInstance.Definition.Position);
            m_statueAnimator.SetBool("IsStatue", true);
        }
    }

    private void Populate()
    {
        PopulateUI();
        PopulateAthleteAppearance();
    }

    private void PopulateUI()
    {
        FirstName.SetText(m_legendAthleteInstance.Definition.Name.FirstName.ToUpper());
        LastName.SetText(m_legendAthleteInstance.Definition.Name.LastNameAndSuffix.ToUpper());


        // Int Random.Range excludes 8, so the key ends in 1 to 7.
        QuoteText.SetKey("Legend_Quote_" + UnityEngine.Random.Range(1, 8));
        
        if (StarPopulator != null)
        {
            // Unlike the star-up popup, athlete changes are not ignored here, and Populate is not
            // called on the star populator.
            StarPopulator.IgnoreAthleteChange = false;
            StarPopulator.AthleteInstance = m_legendAthleteInstance;
        }

        if(SkillsPopulator != null)
        {
            SkillsPopulator.SetAthleteInstance(m_legendAthleteInstance, true, UiLegendAthleteSkillPopulator.SkillPopulationMode.PreviousSkillLevel);
        }

        // PRESTIGE
        if (AppManager.Instance.DebugMode)
        {
            m_oldPrestige = 20;
            m_newPrestige = 50;
            m_maxPrestigeValue = 100;
            m_currentPrestigeLevel = AppManager.User.PrestigeLevel;
        }else
        {
            CF.Online.AthleteTrainingService athleteTrainingService = AppManager.OnlineServiceManager.GetCFService<CF.Online.AthleteTrainingService>();
            m_oldPrestige = athleteTrainingService.OldPrestigePoints;
            m_currentPrestigeLevel = athleteTrainingService.OldPrestigeLevel;
            // The maximum is the old level's threshold. If the user has since levelled up, the
            // first pass fills the bar to that maximum before Update wraps it around.
            m_maxPrestigeValue = CFUtilities.CalculatePrestigePointsForLevel(athleteTrainingService.OldPrestigeLevel);
            m_newPrestige = AppManager.User.PrestigePoints;
            if (m_currentPrestigeLevel < AppManager.User.PrestigeLevel)
            {
                m_newPrestige = (int)m_maxPrestigeValue;
            }
            m_displayPrestige = m_oldPrestige;
        }

        CurrentPrestige.SetText(string.Format("<img=prestige/> {0:N0}", m_currentPrestigeLevel));

        if (PrestigeBar != null)
        {
            float prestigeMax = Mathf.Clamp01(m_displayPrestige / m_maxPrestigeValue);
            PrestigeBar.fillAmount = prestigeMax;
        }
        // Recruit points earned are the wallet's current amount minus the amount the training
        // service recorded before; the line is hidden unless the difference is above zero.
        int pointsEarned = (AppManager.User.Wallet.RecruitPoints - AppManager.OnlineServiceManager.GetCFService<CF.Online.AthleteTrainingService>().OldRecruitPoints);
        RecruitPoints.text = string.Format("+ <img=legend/> {0:N0}", pointsEarned);
        RecruitPoints.gameObject.SetActive(pointsEarned > 0);
    }

    private void PopulateAthleteAppearance()
    {
        AppManager.AthleteFactory.SetupTeamAthlete(m_legendAthleteInstance, LegendAthleteObject, AthleteModel.ModelPoseMap.None, OnAthletePopulated);
        // The statue copy is set up with no completion callback, so only the live model's load
        // starts the Enter animation. Its animator is configured later in Update.
        AppManager.AthleteFactory.SetupTeamAthlete(m_legendAthleteInstance, StatueAthleteObject, AthleteModel.ModelPoseMap.None, null, false, false, true);


        int positionVal = (int)m_legendAthleteInstance.Definition.Position;
        // The position and Reset are set right after the model setup requests are made, not in the
        // load callback.
        m_legendAnimator.SetInteger("Position", positionVal);
        m_legendAnimator.SetTrigger("Reset");
    }

    private void OnAthletePopulated(GameObject model)
    {
        // Enter the animation manager
        LegendPopupAnimator.SetTrigger("Enter");
    }

    public void AnimatePrestige()
    {
        m_animatePrestige = true;
        StopXPCounterAudio();
        m_xpCounterAudioSource = AppManager.SFXPool.PlaySound(SFXAudioKey.UI_StarUp_XPCounterLoop, true);
    }

    private void StopXPCounterAudio()
    {
        if (m_xpCounterAudioSource != null)
        {
            m_xpCounterAudioSource.Stop();
            m_xpCounterAudioSource = null;
        }
    }

    public void ShowSkill1()
    {
        // These only play a sound when the populator reports that the athlete has the matching
        // skill.
        if(SkillsPopulator.HasSkill1)
        {
            // Bing!
            AppManager.SFXPool.PlaySound(SFXAudioKey.UI_StarUp_SkillLevelUp);
        }
    }

    public void ShowSkill2()
    {
        if(SkillsPopulator.HasSkill2)
        {
            AppManager.SFXPool.PlaySound(SFXAudioKey.UI_StarUp_SkillLevelUp2);
        }
    }

    private void OnLegendBonusRatingLocalised()
    {
        if (m_legendAthleteInstance == null || LegendRatingBonusText == null)
        {
            return;
        }

        // The modifier grows by 0.02 for each rarity step, starting from 0.02: rarity value 0
        // gives 0.02 and value 2 gives 0.06. The localised text is used as a format string, with
        // the modifier as {0} and the long position name as {1}.
        float modifier = (((int)m_legendAthleteInstance.Definition.Rarity + 1) * 0.02f);
        string position = CFUtilities.GetPositionStringLong(m_legendAthleteInstance.Definition.Position);
        LegendRatingBonusText.OverrideText = string.Format(LegendRatingBonusText.LocalisedText, modifier, position);
    }

    public void OnContinuePressed()
    {
        LegendPopupAnimator.SetTrigger("Tapped");
    }

    public void OnOkPressed()
    {
        AppManager.TransitionManager.BackPressed();
    }

    public void OnBackButtonPressed()
    {
        // Back continues the sequence while Continue is showing, and closes the popup while OK is
        // showing; if neither is active, it does nothing.
        if (ContinueButton.gameObject.activeSelf)
        {
            OnContinuePressed();
        }else
        {
            if(OkButton.gameObject.activeSelf)
            {
                OnOkPressed();
            }
        }
    }
}
