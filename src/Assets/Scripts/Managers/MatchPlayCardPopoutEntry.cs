/*
 * One popout row holding a heading, a description and a player name. All three texts are drawn in
 * the single colour passed in, which the popout picks by sign through GetColorGoodOrBad.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchPlayCardPopoutEntry : MonoBehaviour
{
    public Text Heading;
    public Text Description;
    public Text PlayerName;

    public void SetDetails(string heading, string description, string playerName, Color theColor)
    {
        Heading.text = heading;
        Description.text = description;
        PlayerName.text = playerName;
        Heading.color = theColor;
        Description.color = theColor;
        PlayerName.color = theColor;
    }
}
