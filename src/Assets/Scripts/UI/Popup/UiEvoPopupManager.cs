/*
 * Runs the star-up popup for one athlete: it shows the athlete's name, stars, bolt and skills,
 * loads the athlete model, and animates the prestige bar from the old value to the new one. Start
 * hides the HUD, chooses the athlete and poses, then calls Populate. Populate sets the starting
 * prestige values and requests the model, and the model-loaded callback fires the enter animation.
 * The public methods AnimatePrestige, OnStarUp, OnSkillChange and OnAthleteAnim advance later
 * stages, while Update moves the prestige count-up forward each frame, wrapping to a second pass
 * when the user has gained a level.
 */
using HutongGames.PlayMaker.Actions;
using MelriLor.UI;
using pooh;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiEvoPopupManager : MonoBehaviour, IAndroidBackButtonListener
{
    public GameObject AthleteObject;
    
    public GameObject StarUpHeader;
    public GameObject LegendHeader;

    public GameObject ShareButton;

    public Text FirstName;
    public Text LastName;

    public Text PrestigeValue;
    public Image PrestigeBar;
    public SmartText CurrentPrestige;

	public UiAthleteStarPopulator StarPopulator;

    public UiLegendAthleteSkillPopulator LegendLikeSkillPopulator;

    // Stars and bolt fills
    public GameObject[] LightningBolts;
    public GameObject[] StarFills;

    // Skill stuffs
    public LocaliseText Skill1Title;
    public LocaliseText Skill2Title;
    /// <summary>
    /// Athlete shown by the popup; Populate does nothing while this is null.
    /// </summary>
    AthleteInstance m_athlete = null;
    public string EnterTrigger;
    public string ExitTrigger;
    public string ActiveSkillFlashTrigger;
    public string PassiveSkillFlashTrigger;
    public Animator Skill1Animator;
    public Animator Skill2Animator;
    public string UpgradeActiveTrigger;
    public string UpgradePassiveTrigger;
    public string UnlockTrigger;

    // Athlete pose stuff
    public int IdlePoseCount;
    public int TriggerPoseCount;
    public string AthletePoseValue;
    public string AthletePoseTrigger;
    

    Animator m_animator;
    Animator m_athleteAnimator;

    // Prestige stuff
    bool m_animatePrestige = false;
    float m_maxPrestigeValue = 0f;
    int m_oldPrestige = 0;
    int m_newPrestige = 0;
    int m_displayPrestige = 0;
    int m_currentPrestigeLevel = 0;
    float m_lerpTime = 0;
    /// <summary>
    /// Looping counter sound that is kept so it can be stopped when the count-up finishes or
    /// restarts.
    /// </summary>
    AudioSource m_xpCounterAudioSource;

    void Start()
    {
        // We don't want to display the prestige on top HUD here, so override it
        AppManager.HUD.TopFramePopulator.PauseCurrency = true;
        // PauseCurrency is set back to false in OnDisable; the HUD visibility flags set here are
        // not restored by this class.
        AppManager.HUD.ShowTopHUD = false;
        AppManager.HUD.ShowNavigationHUD = false;

        // Pull in the athlete passed in
        m_athlete = AppManager.AppState.SelectedAthlete;
        
        // Debug to grab a random athlete
        if (m_athlete == null)
        {
            // When no athlete has been selected, a random QB from the user's collection is used
            // instead.
            m_athlete = AppManager.User.AthleteCollection.GetRandomAthleteForPosition(AthletePosition.QB);
        }

        // DEBUG TO GET PAST LEVEL 1 TO LEGEND
        if (AppManager.Instance.DebugMode)
        {
            // The loop adds levels until the athlete reaches evo level 1 or becomes a legend, so
            // debug runs always have at least one level to show.
            while (m_athlete.EvoLevel < 1 && !m_athlete.IsLegend)
            {
                m_athlete.DebugAddLevel();
            }
        }

        // Get animators
        m_animator = GetComponent<Animator>();
        m_athleteAnimator = AthleteObject.GetComponent<Animator>();
        if(m_athleteAnimator != null)
        {
            // Random.Range with ints excludes the upper bound, so with IdlePoseCount 4 the pose is
            // 0 to 3.
            m_athleteAnimator.SetInteger("IdlePose", Random.Range(0, IdlePoseCount));
            m_athleteAnimator.SetInteger(AthletePoseValue, Random.Range(0, TriggerPoseCount));
        }

        Populate();
    }

    private void OnDisable()
    {
        AppManager.HUD.TopFramePopulator.PauseCurrency = false;
    }


    void Update()
    {
        if(m_animatePrestige)
        {
            // Time.deltaTime accumulates toward 1, so each pass of the count-up takes about one
            // second; Mathf.Lerp clamps t, so overshooting 1 still yields m_newPrestige.
            m_lerpTime += Time.deltaTime;
            float prestigeValue = Mathf.Lerp(m_oldPrestige, m_newPrestige, m_lerpTime);
            m_displayPrestige = Mathf.RoundToInt(prestigeValue);

            PrestigeValue.SetText(string.Format("{0:N0}/{1:N0}", m_displayPrestige, (int)m_maxPrestigeValue));

            if (PrestigeBar != null)
            {
                float prestigeMax = Mathf.Clamp01(prestigeValue / m_maxPrestigeValue);
                PrestigeBar.fillAmount = prestigeMax;
            }

            if(m_lerpTime >= 1.0f)
            {
                StopXPCounterAudio();
                // At the end of a pass the label shows the user's current level, even while the
                // count-up is about to run a second pass.
                CurrentPrestige.SetText(string.Format("<img=prestige/> {0:N0}", AppManager.User.PrestigeLevel));

                // If the user was on the previous level of prestige
                if(m_currentPrestigeLevel < AppManager.User.PrestigeLevel)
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
                    }else
                    {
                        m_animatePrestige = false;
                    }
                }else
                {
                    m_animatePrestige = false;
                }
            }
        }
    }


    /// <summary>
    /// Stops and releases the looping counter sound if one is playing, so that at most one loop is
    /// held at a time.
    /// </summary>
    private void StopXPCounterAudio()
    {
        if (m_xpCounterAudioSource != null)
        {
            m_xpCounterAudioSource.Stop();
            m_xpCounterAudioSource = null;
        }
    }
    

    public void Populate()
    {
        if (m_athlete == null)
        {
            return;
        }

        StarUpHeader.SetVisible(!m_athlete.IsLegend);
        LegendHeader.SetVisible(m_athlete.IsLegend);
        ShareButton.SetVisible(m_athlete.IsLegend);


        FirstName.SetText(m_athlete.Definition.Name.FirstName.ToUpper());
        LastName.SetText(m_athlete.Definition.Name.LastNameAndSuffix.ToUpper());

        // A bolt is shown at index evoLevel and a star fill at evoLevel minus 1, with the level
        // treated as at least 1. EvoLevel 3 shows bolt 3 and star fill 2, while EvoLevel 0 shows
        // bolt 1 and star fill 0. The bounds checks skip indices past the end of each array.
        if (StarPopulator != null)
        {
            StarPopulator.IgnoreAthleteChange = true;
            StarPopulator.AthleteInstance = m_athlete;
            StarPopulator.Populate(true, false);
            int evoLevel = m_athlete.EvoLevel;

            if (evoLevel < 1)
            {
                evoLevel = 1;
            }

            if (evoLevel < LightningBolts.Length)
            {
                LightningBolts[evoLevel].Show();
            }

            evoLevel = evoLevel - 1;
            if(evoLevel < StarFills.Length)
            {
                StarFills[evoLevel].Show();
            }
        }

        if(LegendLikeSkillPopulator != null)
        {
            // Skills are first drawn at their previous level, and OnSkillChange later redraws them
            // at the new level.
            LegendLikeSkillPopulator.SetAthleteInstance(m_athlete, true, UiLegendAthleteSkillPopulator.SkillPopulationMode.PreviousSkillLevel);
        }

        #region Prestige
        if (AppManager.Instance.DebugMode)
        {
            // Debug mode uses fixed values, counting from 20 up to 50 of 100. In this branch
            // m_displayPrestige keeps whatever value it already had.
            m_oldPrestige = 20;
            m_newPrestige = 50;
            m_maxPrestigeValue = 100;
            m_currentPrestigeLevel = AppManager.User.PrestigeLevel;
        }else
        {
            CF.Online.AthleteTrainingService athleteTrainingService = AppManager.OnlineServiceManager.GetCFService<CF.Online.AthleteTrainingService>();
            m_oldPrestige = athleteTrainingService.OldPrestigePoints;
            m_currentPrestigeLevel = athleteTrainingService.OldPrestigeLevel;
            // The bar's maximum is the threshold of the old level. If the user has since levelled
            // up, the first pass targets that maximum, so the bar fills completely before Update
            // starts the wrap-around pass.
            m_maxPrestigeValue = CFUtilities.CalculatePrestigePointsForLevel(athleteTrainingService.OldPrestigeLevel);
            m_newPrestige = AppManager.User.PrestigePoints;
            if (m_currentPrestigeLevel < AppManager.User.PrestigeLevel)
            {
                m_newPrestige = (int)m_maxPrestigeValue;
            }
            m_displayPrestige = m_oldPrestige;
        }

        PrestigeValue.SetText(string.Format("{0:N0}/{1:N0}", m_displayPrestige, (int)m_maxPrestigeValue));
        CurrentPrestige.SetText(string.Format("<img=prestige/> {0:N0}", m_currentPrestigeLevel));

        if (PrestigeBar != null)
        {
            // m_displayPrestige is an int but m_maxPrestigeValue is a float, so this is float
            // division and gives a fraction rather than 0 or 1.
            float prestigeMax = Mathf.Clamp01(m_displayPrestige/m_maxPrestigeValue);
            PrestigeBar.fillAmount = prestigeMax;
        }
        #endregion

        // Populate Athlete
        AppManager.AthleteFactory.SetupTeamAthlete(m_athlete, AthleteObject, AthleteModel.ModelPoseMap.None, OnAthleteLoaded);
    }

    /// <summary>
    /// Starts the count-up that Update runs, replacing any loop sound already playing with a new
    /// looping counter sound.
    /// </summary>
    public void AnimatePrestige()
    {
        m_animatePrestige = true;

        StopXPCounterAudio();
        m_xpCounterAudioSource = AppManager.SFXPool.PlaySound(SFXAudioKey.UI_StarUp_XPCounterLoop, true);
    }

    public void OnStarUp()
    {
        if(StarPopulator != null)
        {
            StarPopulator.Populate(false, false);
        }
    }

    public void OnSkillChange()
    {
        // Bing!
        AppManager.SFXPool.PlaySound(SFXAudioKey.UI_StarUp_SkillLevelUp);

        if (LegendLikeSkillPopulator != null)
        {
            LegendLikeSkillPopulator.Populate(UiLegendAthleteSkillPopulator.SkillPopulationMode.NewSkillLevel);
        }

        // Level 0 is treated as 1 so that the previous level, 0, is never negative. A skill
        // changed when Skill1AtEvo or Skill2AtEvo returns a different id for the previous and
        // current levels.
        int evoLevel = m_athlete.EvoLevel;
        if (evoLevel == 0)
        {
            evoLevel = 1;
        }

        int previousEvoLevel = evoLevel - 1;
        int previousLevelActive = m_athlete.Definition.Skill1AtEvo(previousEvoLevel);
        int currentLevelActive = m_athlete.Definition.Skill1AtEvo(evoLevel);

        SkillDatabase skillDB = AppManager.DatabaseManager.SkillDatabase;

        // If there was a change
        if (previousLevelActive != currentLevelActive)
        {                       
            // The skill looked up is the one at the current level. If it is passive, the passive
            // flash and upgrade triggers are used; otherwise, or if it is missing, the active
            // triggers are used.
            AthleteSkill previousSkill = skillDB[currentLevelActive];
            string activeTrigger = ActiveSkillFlashTrigger;
            if(previousSkill != null)
            {
                if (previousSkill.IsPassive)
                {
                    activeTrigger = PassiveSkillFlashTrigger;
                }
            }

            m_animator.SetTrigger(activeTrigger);
                        
            // A negative id at the previous level means there was no skill before, so the change
            // is shown as an unlock and not an upgrade.
            if (previousLevelActive < 0)
            {
                Skill1Title.SetKey("StarAchieved_SkillUnlocked");
				Skill1Animator.SetTrigger(UnlockTrigger);
            }
            else
            {
                Skill1Title.SetKey("StarAchieved_SkillUpgraded");
                string skillTrigger = UpgradeActiveTrigger;
                if (previousSkill != null)
                {
                    if (previousSkill.IsPassive)
                    {
                        skillTrigger = UpgradePassiveTrigger;
                    }
                }
                Skill1Animator.SetTrigger(skillTrigger);
            }
        }else
        {
            // With no change, the title key is set to empty.
            Skill1Title.SetKey(string.Empty);
        }
        // The second skill slot goes through the same steps as the first, using Skill2AtEvo,
        // Skill2Title and Skill2Animator.
        int previousLevelPassive = m_athlete.Definition.Skill2AtEvo(previousEvoLevel);
        int currentLevelPassive = m_athlete.Definition.Skill2AtEvo(evoLevel);
        if (previousLevelPassive != currentLevelPassive)
        {           
            AthleteSkill previousSkill = skillDB[currentLevelPassive];
            string activeTrigger = ActiveSkillFlashTrigger;
            if (previousSkill != null)
            {
                if (previousSkill.IsPassive)
                {
                    activeTrigger = PassiveSkillFlashTrigger;
                }
            }
            m_animator.SetTrigger(activeTrigger);

            if (previousLevelPassive < 0)
            {
                Skill2Title.SetKey("StarAchieved_SkillUnlocked");
				Skill2Animator.SetTrigger(UnlockTrigger);
            }
            else
            {
                Skill2Title.SetKey("StarAchieved_SkillUpgraded");
                string skillTrigger = UpgradeActiveTrigger;
                if (previousSkill != null)
                {
                    if (previousSkill.IsPassive)
                    {
                        skillTrigger = UpgradePassiveTrigger;
                    }
                }
                Skill2Animator.SetTrigger(skillTrigger);
            }
        }else
        {
            Skill2Title.SetKey(string.Empty);
        }
    }

    public void OnAthleteAnim()
    {
        if(m_athleteAnimator != null)
        {
            // Flash.
            m_athleteAnimator.SetTrigger(AthletePoseTrigger);
        }
    }

    /// <summary>
    /// Fires the exit animation instead of leaving at once; OnExit performs the actual back
    /// navigation.
    /// </summary>
    public void OkPressed()
    {
        m_animator.SetTrigger(ExitTrigger);
    }

    public void OnExit()
    {
        AppManager.TransitionManager.BackPressed();
    }

    void OnAthleteLoaded(GameObject athlete)
    {
        // Start fade in
        m_animator.SetTrigger(EnterTrigger);
    }

    public void OnBackButtonPressed()
    {
        // The Android back button takes the same animated exit as the OK button.
        OkPressed();
    }

    public void PlayInitialStarUpThingLowVolume(SFXAudioKey key)
    {
        // Plays the given sound once at half volume.
        AppManager.SFXPool.PlaySound(key, false, 0.5f);
    }
}
