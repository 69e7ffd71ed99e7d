/*
 * Labels a row's buttons by position and highlights the one matching a deck index.
 */
using UnityEngine;

public class DeckSelectionButtonRow : MonoBehaviour
{
    public void ButtonRowSetup(CFUser.DeckTypes whichDeck)
    {
        for (int i = 0; i < TheButtons.Length; i++)
        {
            // The array position is the deck index, and the label is a letter counted from 'A', so
            // index 2 gives "C".
            TheButtons[i].ButtonSetup(whichDeck, i, ((char)('A' + i)).ToString());
        }
    }

    public void SetSelectedButton(int selectedIndex)
    {
        for (int i = 0; i < TheButtons.Length; i++)
        {
            // An index outside the array leaves every button unselected.
            TheButtons[i].SetSelected(i == selectedIndex);
        }
    }

    public DeckSelectionButton[] TheButtons;
}
