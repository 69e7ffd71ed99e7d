/*
 * Runs the user's pick of a defensive play from a row of cards, as a small state machine driven by
 * SetState and Update. Start gives each card the style whose enum value equals its index and hides
 * it. Entering Selectable shows the row, with kicking mode changing the styles. SelectPlay records
 * the chosen card, copies its style onto the shared animation card held by
 * PlaySelectionSubManager, and enters HighlightSelection. Update then waits for that card's
 * animation to end, executes the play, and steps through Selected to SelectionInMiddle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The deck of defensive playcards.
/// </summary>
public class MatchDefensivePlaybook : MonoBehaviour
{
    #region Public variables

    /// <summary>
    /// The array containing the defensive play card prefabs.
    /// </summary>
    public MatchDefensivePlayCard[] DefensivePlayCards;

    #endregion

    #region Private variables

    /// <summary>
    /// Starts as OffScreen, the zero enum value; CanClickCards and Update both branch on it.
    /// </summary>
    private DefPlaybookState m_currentState;
    private MatchDefensivePlayCard m_selectedCard;
    /// <summary>
    /// Read only in ShowAll, so it must be set before SetState(Selectable) to affect the cards
    /// shown.
    /// </summary>
    private bool m_kickingDefenseMode;

    #endregion

    #region Unity functions

    private void Start()
    {
        // Array order must match enum order: the card at index 2 gets the style with value 2.
        for (int i = 0; i < DefensivePlayCards.Length; ++i)
        {
            DefensivePlayCards[i].SetDefensivePlayStyle((DefensivePlayStyle)i);
            DefensivePlayCards[i].SetCardVisible(false);
        }
    }

    private void Update()
    {
        switch (m_currentState)
        {
        	// Polled each frame until the "selecting" animation started in SelectPlay finishes;
        	// the state change below makes ExecutePlay run once.
        	case DefPlaybookState.HighlightSelection:
                // if the card is finished highlighting, move to the next state
                if (CodeAnimationStandardCurves.IsObjectAnimating(PlaySelectionSubManager.Instance.UserDefensivePlayCardForAnim.gameObject) == false)
                {
                    CodeAnimationStandardCurves.AnimateMoveableCurvedMotion(PlaySelectionSubManager.Instance.UserDefensivePlayCardForAnim.gameObject, string.Empty, "*", 0.5f, true);
                    PlaySelectionSubManager.Instance.ExecutePlay();
                    SetState(DefPlaybookState.Selected);
                }
                break;
            // Selected lasts one frame; SelectionInMiddle has no case here, so the playbook idles
            // there until SetState is called again.
            case DefPlaybookState.Selected:
                SetState(DefPlaybookState.SelectionInMiddle);
                break;
        }
    }

    #endregion

    #region Public functions

    public bool CanClickCards()
    {
        // Once SelectPlay moves to HighlightSelection, further clicks are refused.
        return (m_currentState == DefPlaybookState.Selectable);
    }

    public void SetGlowVisible(bool isVisible)
    {
        for (int i = 0; i < DefensivePlayCards.Length; ++i)
        {
            DefensivePlayCards[i].SetGlowVisible(isVisible);
        }
    }

    public void SetKickingDefense(bool kickingDefenseMode)
    {
        m_kickingDefenseMode = kickingDefenseMode;
    }

    public void SetState(DefPlaybookState newState)
    {
        MatchDebugMenu.PushDebug("[DefPlaybook] SetState " + newState.ToString());

        m_currentState = newState;

        switch (m_currentState)
        {
        	// A deactivated GameObject also stops receiving Update, so no state polling happens
        	// while hidden.
        	case DefPlaybookState.OffScreen:
                // hide
                HideAll();
                break;

            case DefPlaybookState.Selectable:
                // show the cards
                ShowAll();
                break;

            // Selected and SelectionInMiddle do nothing on entry; Update alone reacts to Selected.
            case DefPlaybookState.Selected:
                break;

            case DefPlaybookState.SelectionInMiddle:
                break;
        }
    }

    public void ShowAll()
    {
        gameObject.SetActive(true);


        // Only the middle two slots hold kick plays; slots 0 and 3 get None, so at least four
        // cards are needed.
        if(m_kickingDefenseMode == true)
        {
            DefensivePlayCards[0].SetStyleAndAutoVisibility(DefensivePlayStyle.None);
            DefensivePlayCards[1].SetStyleAndAutoVisibility(DefensivePlayStyle.SafeKickDefense);
            DefensivePlayCards[2].SetStyleAndAutoVisibility(DefensivePlayStyle.RiskyKickDefense);
            DefensivePlayCards[3].SetStyleAndAutoVisibility(DefensivePlayStyle.None);
        }
        else
        {
            // Resets every card to its index style, undoing styles set by an earlier kicking
            // round.
            for (int i = 0; i < DefensivePlayCards.Length; ++i)
            {
                DefensivePlayCards[i].SetStyleAndAutoVisibility((DefensivePlayStyle)i);
            }
        }

        // sound!
        if (MatchFlowManager.Instance.IsFirstPlayOfPossession() == true && MatchFlowManager.Instance.AutoPlayRestOfMatch == false)
        {
            // The chanting variant plays only on a possession's first play when the match is not
            // auto-playing.
            MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.DefPlaysSwipeOn);
        }
        else
        {
            MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.DefPlaysSwipeOnNoChant);
        }

        // Runs after SetActive(true) so the animation acts on an active object.
        CodeAnimationStandardCurves.ClassicAnimation(gameObject, "DefensivePlays_In");
    }

    /// <summary>
    /// Returns the card representing the defensive play selected by the user
    /// </summary>
    public MatchDefensivePlayCard GetSelectedPlay()
    {
        return m_selectedCard;
    }

    public void SelectPlayByDefensiveStyle(DefensivePlayStyle theStyle)
    {
        for (int i = 0; i < DefensivePlayCards.Length; ++i)
        {
            // Picks the first card whose style matches; with no match it warns and falls back to
            // card 0, which throws if the array is empty.
            if(DefensivePlayCards[i].GetPlayStyle() == theStyle)
            {
                SelectPlay(DefensivePlayCards[i]);
                return;
            }
        }
        MelriLor.Core.Log.Warning("SelectPlayByDefensiveStyle failed on " + theStyle);
        SelectPlay(DefensivePlayCards[0]);
    }

    /// <summary>
    /// Selects the play this turn
    /// </summary>
    public void SelectPlay(MatchDefensivePlayCard thePlay)
    {
        // Kept for GetSelectedPlay and not cleared here, so it holds the last pick until the next
        // selection.
        m_selectedCard = thePlay;

        PlaySelectionSubManager.Instance.UserDefensivePlayCardForAnim.SetCardVisible(true);
        PlaySelectionSubManager.Instance.UserDefensivePlayCardForAnim.SetDefensivePlayStyle(m_selectedCard.GetPlayStyle());
        // Places the animation card over the chosen card's anchor, found by its name, so it takes
        // the hidden original's place before animating.
        CodeAnimationStandardCurves.SnapToAnchor(PlaySelectionSubManager.Instance.UserDefensivePlayCardForAnim.gameObject, m_selectedCard.name);
        m_selectedCard.SetCardVisible(false);
        CodeAnimationStandardCurves.ClassicAnimation(PlaySelectionSubManager.Instance.UserDefensivePlayCardForAnim.gameObject, "DefensivePlayCard_Selecting");

        CodeAnimationStandardCurves.ClassicAnimation(gameObject, "DefensivePlays_Out");
        MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.DefPlaySelected);
        // Both blocks further clicks and starts the Update polling above.
        SetState(DefPlaybookState.HighlightSelection);
    }

    public void HideAll()
    {
        // Leaves m_currentState unchanged; SetState(OffScreen) hides and updates the state
        // together.
        gameObject.SetActive(false);
    }

    #endregion

    #region Inner structures


    public enum DefPlaybookState
    {
        OffScreen = 0,                  // hiding while someone else is using the Defensive Playbook
        Selectable,                     // user can choose which play to pick
        HighlightSelection,             // of the 3 card chosen by the user, 1 of them will be chosen as the ultimate userSelection
        Selected,                       // of the highlighted 3 cards, 1 is chosen
        SelectionInMiddle,              // the selected card is moved to the center of the cards



    	END
    };

    #endregion
}
