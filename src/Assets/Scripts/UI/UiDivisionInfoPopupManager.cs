/*
 * Switches the division info popup between its tiers and rewards panels, tinting the pressed tab's
 * button and setting the other back to white; closing it brings the tournament window and bottom
 * frame back and deactivates the popup.
 */
using UnityEngine;

public class UiDivisionInfoPopupManager : MonoBehaviour {
    public GameObject DivisionTiers;
    public GameObject DivisionRewards;

    public GameObject BottomFrame;

    public UnityEngine.UI.Image DivisionButtonBackground;
    public UnityEngine.UI.Image PrizesButtonBackground;

    public GameObject TournamentWindow;

    public void OnClosePressed() {
        TournamentWindow.SetActive(true);
        this.gameObject.SetActive(false);
        BottomFrame.SetActive(true);
    }

    public void OnRewardsPressed() {
        DivisionRewards.SetActive(true);
        DivisionTiers.SetActive(false);

        PrizesButtonBackground.color  = new Color(0.52f, 0.49f, 0.49f);
        DivisionButtonBackground.color= new Color(1f,1f,1f);
    }

    public void OnDivisionsPressed() {
        DivisionRewards.SetActive(false);
        DivisionTiers.SetActive(true);

        DivisionButtonBackground.color= new Color(0.52f, 0.49f, 0.49f);
        PrizesButtonBackground.color  = new Color(1f,1f,1f);
    }
}
