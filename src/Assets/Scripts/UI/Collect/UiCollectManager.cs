using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCollectManager : MonoBehaviour
{
    #region Members

    private const string NextScene = "RecruitScreen"; // path from Resources (note: NOT actual scene name)

    private int m_numItems     = 0;
    private int m_currentAthlete = 0;
    private int m_currentItem  = 0;
    private int m_currentPlay  = 0;

    private const string ItemCountStringFormat = "ITEM {0} / {1}";

    public GameObject CloseButton;
    public GameObject NextButton;    
    public Text ItemCountText;
    
    private List<AthleteInstance> m_draftedAthletes;
    private List<PlayInstance> m_draftedPlays;

    public GameObject AthleteCard;
    public Text AthleteCardNameText;

    public GameObject PlayCard;
    public Text PlayCardNameText;

    #endregion

    #region Monobehaviour

    /// <summary>
    /// Both lists are rebuilt and all counters reset, then NextOnClick runs once so the first item
    /// shows with the counter at 1 rather than 0.
    /// </summary>
    private void Start()
    {
        m_currentItem        = 0;
        m_currentAthlete    = 0;
        m_currentPlay        = 0;
        m_draftedAthletes   = new List<AthleteInstance>();
        m_draftedPlays      = new List<PlayInstance>();

        FindAthleteInstances();
        FindPlayInstances();

        // The total counts only non-null drafted entries, so the counter and the Next/Close switch
        // match the cards that can actually be shown.
        m_numItems = m_draftedAthletes.Count + m_draftedPlays.Count;    

        NextOnClick();
    }

    #endregion

    #region Ui Event Handling

    public void NextOnClick()
    {
        // m_currentItem is the 1-based position shown to the player, so it is raised before the
        // screen is redrawn.
        m_currentItem++;
        RefreshScreen();
    }

    private void RefreshScreen()
    {
        ItemCountText.text = string.Format(ItemCountStringFormat, m_currentItem, m_numItems);
           
        // Athletes come first, then plays: with 2 athletes and 1 play, successive refreshes show
        // item 1 athlete 0, item 2 athlete 1, then item 3 play 0.
        bool athleteToShow = m_currentAthlete < m_draftedAthletes.Count;

        AthleteCard.SetActive(athleteToShow);
        PlayCard.SetActive(!athleteToShow);
            
        if (m_currentAthlete < m_draftedAthletes.Count)
        {
            PopulateAthleteCard();
            // Each index moves on only after its card is filled, so the card always reads the
            // entry at the index from before the increment.
            m_currentAthlete++;
        }
        else
        {
            PopulatePlayCard();
            m_currentPlay++;
        }
            

        // Exactly one of the two buttons is active: on item 3 of 3 Close appears and Next hides.
        // With no items the screen reads ITEM 1 / 0, shows the play card and offers Close.
        CloseButton.SetActive(m_currentItem >= m_numItems);
        NextButton.SetActive(m_currentItem < m_numItems);
    }

    public void CloseOnClick()
    {
        AppManager.TransitionManager.ChangeToScreen(NextScene, false, false);
    }

    #endregion

    #region Card Item Finding

    private void FindAthleteInstances()
    {
        RecruitmentManager manager      = AppManager.RecruitmentManager;
        AthleteCollection  userAthletes = AppManager.User.AthleteCollection;

        // The user's collection is only checked for null here, while the drafted list itself comes
        // from the recruitment manager.
        if (manager != null && userAthletes != null)
        {
            List<AthleteRecruitData> athleteRecruits = manager.DraftedAthletes;

            for (int i = 0; i < athleteRecruits.Count; i++)
            {
                AthleteInstance athlete = athleteRecruits[i].Athlete;
                if (athlete != null)
                {
                    m_draftedAthletes.Add(athlete);
                }
            }
        }
    }

    private void FindPlayInstances()
    {
        RecruitmentManager manager   = AppManager.RecruitmentManager;
        PlayCollection     userPlays = AppManager.User.PlayCollection;

        if (manager != null && userPlays != null)
        {
            List<PlayRecruitData> playRecruits = manager.DraftedPlays;

            for (int i = 0; i < playRecruits.Count; i++)
            {
                PlayInstance play = playRecruits[i].Play;
                if (play != null)
                {
                    m_draftedPlays.Add(play);
                }
            }
        }
    }

    #endregion

    #region Card Item Populating

    private void PopulateAthleteCard()
    {
        AthleteInstance athlete = m_draftedAthletes[m_currentAthlete];
        if (athlete != null)
        {
            AthleteDefinition athleteDef = athlete.Definition;
            if (athleteDef != null)
            {
                // Only the last name is shown, and if the instance or its definition is null the
                // text keeps whatever the previous card set.
                AthleteCardNameText.text = athleteDef.Name.LastName;
            }
        }
    }

    private void PopulatePlayCard()
    {
        // This bound check keeps the index valid when there are no plays, as with an empty draft
        // where RefreshScreen still takes the play branch.
        if(m_currentPlay < m_draftedPlays.Count)
        {
            PlayInstance play = m_draftedPlays[m_currentPlay];
            if (play != null)
            {
                PlayDefinition playDef = play.Definition;
                if (playDef != null)
                {
                    PlayCardNameText.text = playDef.Name;
                }
            }
        }
    }

    #endregion
}
