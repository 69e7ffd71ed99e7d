/*
 * Represents one deck choice in a row. ButtonSetup stores its deck type and index and writes the
 * same label to both texts. DeckButtonPressed forwards the stored values to
 * DeckButtonsManager.Instance, and SetSelected shows exactly one of the two backgrounds.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class DeckSelectionButton : MonoBehaviour
{
    public void ButtonSetup(CFUser.DeckTypes whichDeck, int deckIndex, string buttonLabel)
    {
        m_whichDeck = whichDeck;
        m_deckIndex = deckIndex;

        SelectedText.text = buttonLabel;
        UnselectedText.text = buttonLabel;
    }

    public void DeckButtonPressed()
    {
        Log.Debug("DeckButtonPressed " + m_whichDeck + " " + m_deckIndex);

        // Needs DeckButtonsManager to have run Start, since Instance is set there.
        DeckButtonsManager.Instance.DeckButtonPressed(m_whichDeck, m_deckIndex);
    }

    public void SetSelected(bool isSelected)
    {
        SelectedBackground.SetActive(isSelected);
        UnselectedBackground.SetActive(!isSelected);
    }

    #region Editor Fields
    public GameObject SelectedBackground;
    public GameObject UnselectedBackground;
    public Text SelectedText;
    public Text UnselectedText;

    #endregion

    private CFUser.DeckTypes m_whichDeck;
    private int m_deckIndex;
}
