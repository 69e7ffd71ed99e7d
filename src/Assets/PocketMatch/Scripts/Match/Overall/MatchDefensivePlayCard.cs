using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A defensive play card of the match, showing one defensive play style (its name and icon). The user's cards
/// sit in the defensive playbook and are picked with a tap; the AI's card and the card that flies to the
/// middle show the style chosen, and glow when the defense read the play right.
/// </summary>
public class MatchDefensivePlayCard : MonoBehaviour
{
    public LocaliseText PlayNameText;
    public Image PlayIcon;
    public Sprite[] StyleIcons;     // indexed by DefensivePlayStyle
    public GameObject ClashWonGlow;

    private DefensivePlayStyle m_playStyle = DefensivePlayStyle.None;

    public DefensivePlayStyle GetPlayStyle()
    {
        return m_playStyle;
    }

    public void SetDefensivePlayStyle(DefensivePlayStyle theStyle)
    {
        m_playStyle = theStyle;

        if (PlayNameText != null)
        {
            PlayNameText.SetKey("DefensivePlayStyle_" + theStyle.ToString());
        }

        int styleIndex = (int)theStyle;
        if (PlayIcon != null && StyleIcons != null && styleIndex < StyleIcons.Length && StyleIcons[styleIndex] != null)
        {
            PlayIcon.sprite = StyleIcons[styleIndex];
        }
    }

    /// <summary>Shows the style, or hides the card when there is no style for this slot.</summary>
    public void SetStyleAndAutoVisibility(DefensivePlayStyle theStyle)
    {
        SetDefensivePlayStyle(theStyle);
        SetCardVisible(theStyle != DefensivePlayStyle.None && theStyle != DefensivePlayStyle.END);
    }

    public void SetCardVisible(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    public void SetGlowVisible(bool isVisible)
    {
        if (ClashWonGlow != null)
        {
            ClashWonGlow.SetActive(isVisible);
        }
    }

    /// <summary>The card's button: picks this defensive play when the playbook takes a choice.</summary>
    public void CardClicked()
    {
        if (!MatchFlowManager.Instance.CanCardClickBeResolved())
        {
            return;
        }

        MatchDefensivePlaybook playbook = GetComponentInParent<MatchDefensivePlaybook>();
        if (playbook == null || !playbook.CanClickCards())
        {
            return;
        }

        playbook.SelectPlay(this);
        NufManagerMatch.ButtonPressed(gameObject);
    }
}
