/*
 * Lets the user browse the athletes they own for one team position, pick which one plays there and
 * level athletes up. Entry starts at Start, which derives the position from the app's selected
 * athlete; swipes, LaunchPopup and ChangeSortType then change the position or the order. Populate
 * sets the position and legend-bonus labels, and PopulateAthletes fills m_currentAthleteList and
 * hands its count to the scroll layout. The layout then calls PopulateChild for each visible row.
 * m_currentAthleteList is shared by every step, is refilled only when empty, and is marked as seen
 * when the screen goes back or is disabled.
 */
using CF;
using CF.Online;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UiAthleteSelectionManager : ScrollRectContentPopulator
{
    #region Member Variables

    /// <summary>
    /// Position being browsed; m_positionTextLUT is indexed with its int value, so positions map to
    /// indices 0 to 9 in the table's order.
    /// </summary>
    private AthletePosition m_position;

    //references
    public GameObject AthleteSelectionParent;
    public ScrollRectContentLayout AthleteListParent;
    public UiAthleteCardPopulator CurrentAthleteInTeam;

    //legend bonus text
    public LocaliseText PositionText;
    public LocaliseText PositionTextIfNoLegendBonus;
    public LocaliseText SortText;
    public Text LegendBonusText;
    public GameObject LegendBonusBackground;
    public GameObject EmptyListObject;
    public UiBackButton backButton;

    //states
    private List<AthleteInstance> m_currentAthleteList; //Only this list needs to be alloc'ed and sorted when list is needed.
    /// <summary>
    /// Values outside 1 to 3 are reset to 0 by Sort, which is how ChangeSortType wraps around.
    /// </summary>
    private int m_currentSortingType = 0;   // index for sorting types (0 - Rating, 1 - Star, 2 - Name, 3 - NoOfDupes)
    private bool m_enableSwipe = true;      // swiping changes position only while enabled (the NUF turns it off)

    /// <summary>Raised when the user swaps an athlete into the team, with the athlete now equipped.</summary>
    public event Action<AthleteInstance> OnAthleteSwapped;

    public bool EnableSwipe { get { return m_enableSwipe; } set { m_enableSwipe = value; } }
    public AthletePosition CurrentPosition { get { return m_position; } }

    /* lookup table for mapping Athlete Position Enum into their localized string */
    private string[] m_positionTextLUT = new string[] {
        "AthletePosition_QB_Long_Plural",
        "AthletePosition_RB_Long_Plural",
        "AthletePosition_WR_Long_Plural",
        "AthletePosition_TE_Long_Plural",
        "AthletePosition_C_Long_Plural",
        "AthletePosition_ML_Long_Plural",
        "AthletePosition_OL_Long_Plural",
        "AthletePosition_CB_Long_Plural",
        "AthletePosition_S_Long_Plural",
        "AthletePosition_DT_Long_Plural"
};

    /* lookup table for mapping Athlete sorting type */
    private string[] m_sortingNames = new string[] {
        "Manage_Sort_Play_Ratings",
        "Manage_Sort_Athlete_Star",
        "Manage_Sort_Athlete_Name",
        "Manage_Sort_Athlete_Dupes",
        "Manage_Sort_Athlete_New",
        "Manage_Sort_Athlete_Lvl",
        "Manage_Sort_Athlete_SP",
        "Manage_Sort_Athlete_LP",
        "Manage_Sort_Athlete_IR",
        "Manage_Sort_Athlete_OR",
        "Manage_Sort_Athlete_Dream",
        "Manage_Sort_Athlete_Legend"
    };

    #endregion // Member Declarations


    #region Init

    /// <summary>
    /// The swipe event is static, so this subscription lives past this object unless OnDestroy
    /// removes it.
    /// </summary>
    private void Start()
    {
        SwipeDetector.OnSwipeDetected += this.OnSwipeDetected;
        this.PopulateScene();
    }

    private void PopulateScene()
    {
        // A fresh empty list makes PopulateAthletes query and sort the collection again for the
        // new position.
        m_currentAthleteList = new List<AthleteInstance>();

        AthleteInstance selectedAthlete = AppManager.AppState.SelectedAthlete;
        // With no selected athlete the screen opens on QB.
        m_position = (selectedAthlete != null) ? selectedAthlete.Position : AthletePosition.QB;

        this.Populate();
        CheckAndShowPrestigePopup();

        AppManager.HUD.TopFramePopulator.Refresh();
    }

    private void OnDestroy()
    {
        SwipeDetector.OnSwipeDetected -= this.OnSwipeDetected;
    }

    #endregion // Init


    #region Swipe Inputs

    /// <summary>
    /// Steps through positions one at a time, each side wrapping within its own ring of five: QB to
    /// C and MLB to DT. For example, swiping left on QB gives C, and swiping right on DT gives MLB.
    /// </summary>
    private void OnSwipeDetected(SwipeDetector.SwipeDirection direction)
    {
        if (!m_enableSwipe) { return; }

        AthletePosition newPosition = m_position;

        //swipe left
        if (direction == SwipeDetector.SwipeDirection.Left)
        {
            if (m_position == AthletePosition.QB)
            {
                newPosition = AthletePosition.C;
            }
            else if (m_position == AthletePosition.MLB)
            {
                newPosition = AthletePosition.DT;
            }
            else
            {
                newPosition = m_position - 1;
            }
        }
        //swipe right
        else if (direction == SwipeDetector.SwipeDirection.Right)
        {
            if (m_position == AthletePosition.C)
            {
                newPosition = AthletePosition.QB;
            }
            else if (m_position == AthletePosition.DT)
            {
                newPosition = AthletePosition.MLB;
            }
            else
            {
                newPosition = m_position + 1;
            }
        }

        m_position = newPosition;
        // The selected athlete must be updated before PopulateScene, which reads it back to set
        // m_position; otherwise the screen would return to the old position.
        AppManager.AppState.SelectedAthlete = AppManager.User.Team.GetAthlete(m_position);

        this.PopulateScene();
    }

    #endregion // Swipe Inputs


    #region Events

    private void OnSceneRegainedFocus()
    {
        this.PopulateAthletes();
        AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>().HasNewLevelUp = false;
        AppManager.HUD.TopFramePopulator.Refresh();
    }

    /// <summary>
    /// The string must be an AthletePosition name such as "QB"; Enum.Parse throws on an unknown
    /// name. Unlike PopulateScene this does not refresh the top frame or check for the prestige
    /// popup.
    /// </summary>
    public void LaunchPopup(string position)
    {
        //set parameters
        m_position = (AthletePosition)(int)Enum.Parse(typeof(AthletePosition), position);
        m_currentAthleteList = new List<AthleteInstance>();

        //populate
        this.Populate();
    }

    public void BackFromAthleteSelection()
    {
        // The team athlete is added so it is marked seen along with the listed athletes.
        m_currentAthleteList.Add(this.CurrentAthleteInTeam.AthleteInstance); //Ensure the athlete in the team in the list
        AppManager.User.AthleteCollection.SetToSeen(m_currentAthleteList);

        this.backButton.ButtonPressed();
    }

    public void ChangeSortType()
    {
        // Going from 3 to 4 falls into Sort's default case, which sets the type back to 0, so the
        // order cycles Rating, Star, Name, Dupes.
        m_currentSortingType = (m_currentSortingType + 1);    // update sorting method

        this.Sort();

        this.AthleteListParent.Repopulate();
    }

    #endregion // Events


    #region Population

    /// <summary>
    /// Shows exactly one of the two position labels: PositionText when the legend bonus is above
    /// zero, and the other label when it is zero. For example, a bonus of 15 gives "&lt;translated
    /// label in capitals&gt;: +15%".
    /// </summary>
    private void Populate()
    {
        //position text
        int legendBonus = AppManager.User.GetLegendBonusForPosition(m_position);
        if (PositionText != null)
        {
            this.PositionText.gameObject.SetActive(legendBonus > 0);
            this.PositionText.Key = m_positionTextLUT[(int)m_position];
        }

        if (PositionTextIfNoLegendBonus != null)
        {
            this.PositionTextIfNoLegendBonus.gameObject.SetActive(legendBonus == 0);
            this.PositionTextIfNoLegendBonus.Key = m_positionTextLUT[(int)m_position];
        }

        if (this.LegendBonusText != null && this.LegendBonusBackground != null)
        {
            this.LegendBonusBackground.gameObject.SetActive(legendBonus > 0);
            this.LegendBonusText.gameObject.SetActive(legendBonus > 0);
            this.LegendBonusText.text = AppManager.DatabaseManager.LanguageDatabase.Translate("Manage_LegendBonus").ToUpper() + ": +" + legendBonus + "%";
        }

        //athlete list
        this.PopulateAthletes();
    }

    /// <summary>
    /// The team's athlete at this position is shown in its own card with zero deltas, since it is
    /// the baseline the listed cards are compared with.
    /// </summary>
    private void PopulateAthletes()
    {
        AthleteTeam team = AppManager.User.Team;
        AthleteCollection collection = AppManager.User.AthleteCollection;

        //set athlete currently in team
        this.CurrentAthleteInTeam.StatPopulator.PopulateStatDeltas(0, 0, 0, 0);

        AthleteInstance scrollTo = team.GetAthlete(m_position);
        this.CurrentAthleteInTeam.AthleteInstance = scrollTo;

        //Only sort the first time this list is populated, or when user changes to a new position
        if (m_currentAthleteList.Count == 0)
        {
            // Filling and sorting happen only when the list is empty, so swaps and level-ups
            // refresh rows without reordering them.
            collection.GetAthletesByPosition(ref m_currentAthleteList, m_position, scrollTo.Definition.Id);
            this.Sort();
        }

        //Pass it to the scroller to populate
        int elementCount = m_currentAthleteList.Count;
        if (this.AthleteListParent != null)
        {
            // A new count is assigned when the size changed; otherwise the existing elements are
            // redrawn through Repopulate.
            if (this.AthleteListParent.ElementCount != elementCount)
            {
                this.AthleteListParent.ElementCount = elementCount;
            }
            else
            {
                this.AthleteListParent.Repopulate();
            }
        }

        this.EmptyListObject.SetVisible(elementCount == 0);
    }

    /// <summary>
    /// Sets m_currentSortingType back to 0 before it indexes m_sortingNames, so the label always
    /// matches the order used.
    /// </summary>
    private void Sort()
    {
        switch (m_currentSortingType)
        {
            case 1:
                m_currentAthleteList.Sort(this.SortAthleteByStars);
                break;
            case 2:
                m_currentAthleteList.Sort(this.SortAthleteByName);
                break;
            case 3:
                m_currentAthleteList.Sort(this.SortAthleteByNumDupes);
                break;
            default:
                m_currentSortingType = 0; // Default to updated athlete at the top
                m_currentAthleteList.Sort(this.SortAthleteByRatings);
                break;
        }

        //Set localized sorting text
        if (this.SortText != null)
        {
            this.SortText.Key = m_sortingNames[m_currentSortingType];
        }
    }

    /// <summary>
    /// Marks every listed athlete, plus the team athlete, as seen whenever the component is
    /// disabled.
    /// </summary>
    void OnDisable()
    {
        m_currentAthleteList.Add(this.CurrentAthleteInTeam.AthleteInstance); //Ensure the athlete in the team stays seen
        AppManager.User.AthleteCollection.SetToSeen(m_currentAthleteList);
    }
    #endregion // Population


    #region ScrollRectContentPopulator

    /// <summary>
    /// Called by the scroll layout for each row; an index outside the list leaves the child
    /// untouched.
    /// </summary>
    public override void PopulateChild(GameObject child, Int32 index)
    {
        if (m_currentAthleteList == null) { return; }
        if (index < 0 || index >= m_currentAthleteList.Count) { return; }

        AthleteInstance athlete = m_currentAthleteList[index];

        UiAthleteCardPopulator populator = child.GetComponentInChildren<UiAthleteCardPopulator>();
        if (athlete != null && populator != null)
        {
            populator.AthleteInstance = athlete;

            if (this.CurrentAthleteInTeam != null && this.CurrentAthleteInTeam.AthleteInstance != null)
            {
                AthleteInstance currentInTeam = this.CurrentAthleteInTeam.AthleteInstance;
                // Deltas are computed against the four ratings of the athlete currently in the
                // team.
                populator.StatPopulator.PopulateStatDeltas(currentInTeam.ShortPass, currentInTeam.LongPass, currentInTeam.InsideRun, currentInTeam.OutsideRun);
            }
        }
    }

    #endregion // ScrollRectContentPopulator


    #region Button Events

    public void Refresh()
    {
        this.PopulateAthletes();
    }

    /// <summary>
    /// Puts the chosen card's athlete into the team at this position. The previous team athlete
    /// takes its slot in the list, so the list keeps its length and order, and no re-sort happens.
    /// </summary>
    public void SwapAthlete(UiAthleteCardPopulator selectedCard)
    {
        AthleteTeam team = AppManager.User.Team;
        if (team == null) { return; }

        AthleteInstance currentAthlete = this.CurrentAthleteInTeam.AthleteInstance;
        AthleteInstance selectedAthlete = selectedCard.AthleteInstance;
        if (currentAthlete != null && selectedAthlete != null)
        {
            team.ReplaceAthlete(currentAthlete, selectedAthlete);
            this.CurrentAthleteInTeam.AthleteInstance = selectedAthlete;

            //swap athletes in collection list
            for (int i = 0; i < m_currentAthleteList.Count; i++)
            {
                if (m_currentAthleteList[i] == selectedAthlete)
                {
                    m_currentAthleteList[i] = currentAthlete;
                    break;
                }
            }
            // Listeners are notified before the rows redraw and the team and play ratings are
            // recalculated; OnAthleteSwapped is raised last with the athlete that is now equipped.
            AppManager.AppState.NotifyDataChanged();
            this.AthleteListParent.Repopulate();

            AppManager.User.UpdateTeamAndPlaysRating();

            if (this.OnAthleteSwapped != null)
            {
                this.OnAthleteSwapped(selectedAthlete);
            }
        }
    }

    /// <summary>Where the athlete is in the shown list; -1 when not listed.</summary>
    public int GetAthleteIndexInList(AthleteInstance athlete)
    {
        return (m_currentAthleteList == null) ? -1 : m_currentAthleteList.IndexOf(athlete);
    }

    /// <summary>Swaps two athletes of the shown list, and shows the list again.</summary>
    public void SwapIndexInList(int first, int second)
    {
        AthleteInstance athlete = m_currentAthleteList[first];
        m_currentAthleteList[first] = m_currentAthleteList[second];
        m_currentAthleteList[second] = athlete;
        this.AthleteListParent.Repopulate();
    }

    /// <summary>
    /// In debug mode a level is added locally and the card redrawn, with no training request sent.
    /// </summary>
    public void LevelUpButtonClicked(UiAthleteCardPopulator cardPopulator)
    {
        if (AppManager.Instance.DebugMode)
        {
            cardPopulator.AthleteInstance.DebugAddLevel();
            cardPopulator.Populate(false);
        }
        else
        {
            StartCoroutine(this.LaunchAthleteTrainingFlow(cardPopulator));
        }
    }
    #endregion // Button Events

    #region Coroutines

    /// <summary>
    /// Waits for the training request to finish, with retries handled by AutoRetryRequestHandler,
    /// before it reads any of the service's old and new values.
    /// </summary>
    private IEnumerator LaunchAthleteTrainingFlow(UiAthleteCardPopulator cardPopulator)
    {
        AutoRetryRequestHandler requestHandler = new AutoRetryRequestHandler(new AthleteTrainingRequest());
        yield return requestHandler.Run(cardPopulator.AthleteInstance.Definition.Id);

        AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Athlete_Level_Up, false, 0.7f);

        //update cards
        cardPopulator.Populate(true);
        AppManager.HUD.NavigationTabs.RefreshNotifications();

        AthleteTrainingService trainingService = AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>();
        if (trainingService != null)
        {
            // The trained athlete is made the selected one, so the screens opened below and any
            // later PopulateScene use it.
            AppManager.AppState.SelectedAthlete = cardPopulator.AthleteInstance;

            // Only the largest change gets a response: becoming a legend opens
            // LegendSequencePopup; otherwise a higher evo level opens StarUp; otherwise a plain
            // level gain plays the card animation. For example, a gain in both level and evo opens
            // StarUp only.
            if (trainingService.NewIsLegend && !trainingService.OldIsLegend)
            {
                AppManager.TransitionManager.ChangeToScreen("LegendSequencePopup", false, false);
            }
            else if (trainingService.NewEvoLevel > trainingService.OldEvoLevel)
            {
                AppManager.TransitionManager.ChangeToScreen("StarUp", false, false);
            }
            else if (trainingService.NewLevel > trainingService.OldLevel)
            {
                cardPopulator.LevelUpAnimation.Play();
                AppManager.HUD.TopFramePopulator.Refresh();
            }
        }
        // Runs whatever outcome occurred, and it does not re-sort the list.
        PopulateAthletes();

        AppManager.User.UpdateTeamAndPlaysRating();
    }

    #endregion // Coroutines


    #region Sorting

    /// <summary>
    /// Orders by rarity from highest to lowest, then by evo level from highest to lowest, then by
    /// last name. For example, rarity 3 against 5 gives 5 - 3 = 2, which is positive, so b comes
    /// first.
    /// </summary>
    private int SortAthleteByStars(AthleteInstance a, AthleteInstance b)
    {
        int result = (int)b.Definition.Rarity - (int)a.Definition.Rarity;
        if (result == 0)
        {
            result = (int)b.EvoLevel - a.EvoLevel;
        }

        if (result == 0) //Sort by name if evo is still zero
        {
            return this.SortAthleteByName(a, b);
        }
        return result;
    }

    /// <summary>
    /// Orders by level from highest to lowest; ties fall through to the star order.
    /// </summary>
    private int SortAthleteByLevel(AthleteInstance a, AthleteInstance b)
    {
        int result = b.Level - a.Level;

        if (result == 0)
        {
            return this.SortAthleteByStars(a, b);
        }
        return result;
    }

    /// <summary>
    /// Orders by the sum of the four ratings from highest to lowest. For example, sums of 300 for a
    /// and 320 for b give 20, so b comes first; equal sums fall back to the level order.
    /// </summary>
    private int SortAthleteByRatings(AthleteInstance a, AthleteInstance b)
    {
        int aSum = a.OutsideRun + a.InsideRun + a.ShortPass + a.LongPass;
        int bSum = b.OutsideRun + b.InsideRun + b.ShortPass + b.LongPass;
        int result = bSum - aSum;

        if (result == 0)
        {
            return this.SortAthleteByLevel(a, b); ; //Tie-breaking is sorting by level
        }
        return result;
    }

    private int SortAthleteByOR(AthleteInstance a, AthleteInstance b)
    {
        int result = b.OutsideRun - a.OutsideRun;

        if (result == 0)
        {
            return this.SortAthleteByLevel(a, b);
        }
        return result;
    }

    private int SortAthleteByIR(AthleteInstance a, AthleteInstance b)
    {
        int result = b.InsideRun - a.InsideRun;

        if (result == 0)
        {
            return this.SortAthleteByLevel(a, b); ; //Tie-breaking is sorting by level
        }
        return result;
    }

    private int SortAthleteBySP(AthleteInstance a, AthleteInstance b)
    {
        int result = b.ShortPass - a.ShortPass;

        if (result == 0)
        {
            return this.SortAthleteByLevel(a, b); //Tie-breaking is sorting by level
        }
        return result;
    }

    private int SortAthleteByLP(AthleteInstance a, AthleteInstance b)
    {
        int result = b.LongPass - a.LongPass;
        if (result == 0)
        {
            return this.SortAthleteByLevel(a, b);
        }
        return result;
    }

    /// <summary>
    /// Orders by last name from A to Z using string.CompareTo, which compares with the current
    /// culture.
    /// </summary>
    private int SortAthleteByName(AthleteInstance a, AthleteInstance b)
    {
        return a.Definition.Name.LastName.CompareTo(b.Definition.Name.LastName);
    }

    private int SortAthleteByDream(AthleteInstance a, AthleteInstance b)
    {
        int result = (int)(100 * (b.DreamProgressProportion - a.DreamProgressProportion));

        if (result == 0)
        {
            return this.SortAthleteByLevel(a, b);
        }
        return result;
    }

    private int SortAthleteByLegend(AthleteInstance a, AthleteInstance b)
    {
        if (a.IsLegend == b.IsLegend)
        {
            return this.SortAthleteByLevel(a, b);
        }

        if (b.IsLegend) //b is legend, sort it to the top
        {
            return 1;
        }
        return -1;
    }

    private int SortAthleteByNew(AthleteInstance a, AthleteInstance b)
    {
        if (a.SeenOnAthleteSelection == b.SeenOnAthleteSelection)
        {
            return this.SortAthleteByLevel(a, b);
        }

        if (!b.SeenOnAthleteSelection)
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Orders by duplicate count from highest to lowest; ties fall back to the star order.
    /// </summary>
    private int SortAthleteByNumDupes(AthleteInstance a, AthleteInstance b)
    {
        int result = b.NumDupes - a.NumDupes;
        if (result == 0)
        {
            return this.SortAthleteByStars(a, b); ; //Tie-breaking is sorting by number of stars
        }
        return result;
    }

    #endregion // Sorting

    #region Private Helpers
    /// <summary>
    /// Runs only when the previous screen is StarUp or LegendSequencePopup, the screens the
    /// training flow opens. If either prestige reward is non-zero, it attaches a
    /// UiChangeSceneButton to this object and presses it to move to PrestigeIncreased.
    /// </summary>
    private void CheckAndShowPrestigePopup()
    {
        string previousScreen = AppManager.TransitionManager.PreviousScreen;
        if (previousScreen == "StarUp" || previousScreen == "LegendSequencePopup")
        {
            AthleteTrainingService trainingService = AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>();
            if (trainingService.PrestigeLevelUpPCReward != 0 || trainingService.PrestigeLevelUpSCReward != 0)
            {
                UiChangeSceneButton changeScene = this.gameObject.AddComponent<UiChangeSceneButton>();
                changeScene.TargetScene = "PrestigeIncreased";
                changeScene.ButtonPressed();
            }
        }
    }
    #endregion
}
