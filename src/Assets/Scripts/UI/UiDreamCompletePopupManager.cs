/*
 * Shows the dream-completed celebration. Start plays the celebration audio and loads the athletes
 * whose dream completed. If there are none, it adds a random QB. Athletes are shown one at a time,
 * taken from the end of the list. Each one fills the name, stars, dream quote and completion text,
 * and stages the athlete beside random teammates from the same side. The enter trigger fires once
 * the dream athlete's model has loaded. OK or back shows an optional contextual tutorial before
 * the exit trigger. When the list is empty, the team rating is updated and the screen changes back
 * to a hub.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UiDreamCompletePopupManager : MonoBehaviour, IAndroidBackButtonListener {

    public GameObject   DreamAthleteObject;
    public GameObject[] TeamAthletesObjects;

    public Text FirstName;
    public Text LastName;

    public UiAthleteStarPopulator StarPopulator;

    public LocaliseText[]   DreamDecriptions;
    public Text[]           DreamCompletion;

    public DreamContextualNuf DreamContextualNufObj;

    private List<AthleteInstance> m_dreamAthletesList;
    private AthleteInstance       m_currentDreamAthleteInstance;

    public String EnterTrigger;
    public String ExitTrigger;

    Animator m_animator;

    // audio
    private AudioSource m_celebrationLoopSource;

    /// <summary>
    /// Starts the loop 3 seconds before the celebration clip ends so the two overlap; for example,
    /// a 10-second clip starts the loop after 7 seconds.
    /// </summary>
    public IEnumerator PlayCelebrationAudio()
    {
        AudioSource source = AppManager.SFXPool.PlaySound(SFXAudioKey.UI_DreamAchieved_Celebration, false, 1.0f);

        // start loop 3 seconds before ending "Celebration Raw"
        yield return new WaitForSeconds(source.clip.length - 3.0f);
        m_celebrationLoopSource = AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Prestege_Legend_Dream_CelebrationLoop, true, 1.0f);
    }

    /// <summary>
    /// Stops the looping celebration sound when the popup is destroyed.
    /// </summary>
    void OnDestroy()
    {
        AppManager.SFXPool.StopSound(m_celebrationLoopSource);
    }

    void Start()
    {
        StartCoroutine(PlayCelebrationAudio());

        m_dreamAthletesList = AppManager.User.AthleteCollection.DreamCompletedAthletes;

        if(m_dreamAthletesList.Count == 0)
        {
            m_dreamAthletesList.Add(AppManager.User.AthleteCollection.GetRandomAthleteForPosition(AthletePosition.QB));
        }

        m_animator = GetComponent<Animator>();

        SetAndPopulateCurrentDreamAthleteInstaceOrReturn();
    }

    /// <summary>
    /// Takes the last entry and removes it, so athletes are shown in reverse list order. An empty
    /// list ends the sequence instead.
    /// </summary>
    private void SetAndPopulateCurrentDreamAthleteInstaceOrReturn()
    {
        if (m_dreamAthletesList.Count > 0)
        {
            m_currentDreamAthleteInstance = m_dreamAthletesList[m_dreamAthletesList.Count - 1];
            m_dreamAthletesList.RemoveAt(m_dreamAthletesList.Count - 1);
            Populate();
        }
        else
        {
            AppManager.User.UpdateTeamAndPlaysRating();
            StartCoroutine(ReturnToHub());
        }
    }

	/// <summary>
	/// A null entry is skipped by moving straight on to the next one.
	/// </summary>
	private void Populate()
    {
        if (m_currentDreamAthleteInstance == null)
        {
            SetAndPopulateCurrentDreamAthleteInstaceOrReturn();
        }
        else
        {
            PopulateUI();
            PopulateTeamAndDreamAthletesAppareance();
        }
	}

    private void PopulateUI()
    {
        FirstName.SetText(m_currentDreamAthleteInstance.Definition.Name.FirstName.ToUpper());
        LastName.SetText(m_currentDreamAthleteInstance.Definition.Name.LastNameAndSuffix.ToUpper());

        if (StarPopulator != null)
        {
            StarPopulator.IgnoreAthleteChange = false;
            StarPopulator.AthleteInstance = m_currentDreamAthleteInstance;
        }

        AthleteDream dreams = m_currentDreamAthleteInstance.GetDream();

        for (int i = 0; i < DreamDecriptions.Length; ++i)
        {
            DreamDecriptions[i].SetKey(dreams.QuoteStringKey);
        }

        string unitHappyString              = AppManager.DatabaseManager.LanguageDatabase.Translate(dreams.UnitsStringKey);
        // Uses the event amount on both sides of the slash to show the dream as complete; for
        // example, an amount of 5 with units "wins" gives "5/5 wins".
        string formattedCompletionString    = string.Format("{0}/{0} {1}", dreams.EventAmount, unitHappyString);

        for(int i = 0; i < DreamCompletion.Length; ++i)
        {
            DreamCompletion[i].SetText(formattedCompletionString);
        }
    }

    private void PopulateTeamAndDreamAthletesAppareance()
    {
        bool isAthleteAttacker = CFUtilities.IsOffensivePosition(m_currentDreamAthleteInstance.Definition.Position);
        // Copies the same-side team list so the removals below do not touch the team. The dream
        // athlete is removed first so it is never picked as a teammate.
        List<AthleteInstance> allAthletesList = new List<AthleteInstance>(isAthleteAttacker ? AppManager.User.Team.Attackers
                                                                                            : AppManager.User.Team.Defenders);
        allAthletesList.Remove(m_currentDreamAthleteInstance);

        for(int i = 0; i < TeamAthletesObjects.Length; ++i)
        {
            // Each filler slot takes a random teammate and removes it, so no teammate appears
            // twice.
            int teamAtheleteIndex = UnityEngine.Random.Range(0, allAthletesList.Count);
            AthleteInstance teamAthelete = allAthletesList[teamAtheleteIndex];
            allAthletesList.RemoveAt(teamAtheleteIndex);

            AppManager.AthleteFactory.SetupTeamAthlete(teamAthelete,
                                                       TeamAthletesObjects[i],
                                                       AthleteModel.ModelPoseMap.None,
                                                       null,
                                                       false,
                                                       false,
                                                       false);
        }

        // Only the dream athlete gets a load callback, which drives the enter animation.
        AppManager.AthleteFactory.SetupTeamAthlete(m_currentDreamAthleteInstance,
                                                   DreamAthleteObject,
                                                   AthleteModel.ModelPoseMap.None,
                                                   new AthleteFactory.AthleteCreated(OnDreamAthleteLoaded),
                                                   false,
                                                   false,
                                                   false);
    }

    /// <summary>
    /// Waits one frame, then goes to AllianceOverview after a friendly match and to PlayHUB
    /// otherwise.
    /// </summary>
    private IEnumerator ReturnToHub()
    {
        yield return 0;

        if (AppManager.CurrentMatchMeta.IsFriendlyOpponent)
        {
            AppManager.TransitionManager.ChangeToScreen("AllianceOverview", false, false);
        }
        else
        {
            AppManager.TransitionManager.ChangeToScreen("PlayHUB", false, false);
        }
        
    }

    private void OnDreamAthleteLoaded(GameObject athlete)
    {
        m_animator.SetTrigger(EnterTrigger);
    }

    /// <summary>
    /// When Show returns false, the exit runs at once; otherwise the tutorial calls it back when it
    /// finishes.
    /// </summary>
    public void OnOkPressed()
    {
        if (DreamContextualNufObj.Show(ShowNextDreamAchievedOrFinishScene) == false)
        {
            ShowNextDreamAchievedOrFinishScene();
        }
    }

    private void ShowNextDreamAchievedOrFinishScene()
    {
        m_animator.SetTrigger(ExitTrigger);
    }

    public void OnBackButtonPressed()
    {
        OnOkPressed();
    }
}
