using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One round of the daily knockout bracket (16, 8, 4 then 2 teams): a slot per team still in,
/// in bracket order, pairs facing each other. The first slot is the user's team and the second
/// its current opponent. After a won match the round first shows the user's slot empty
/// (InitTransition), then plays the user advancing into it once the screen's intro is done
/// (PlayTransition).
/// </summary>
public class UiDailyBracketRoundPopulator : MonoBehaviour
{
    [Serializable]
    public struct TeamSlot
    {
        public GameObject Root;
        public Text NameText;
        public UiTeamHelmetPopulator Helmet;
        public GameObject UserHighlight;
    }

    public TeamSlot[] Teams;
    public Animator Animator;

    private const int UserSlot = 0;
    private const string AdvanceTrigger = "advance";
    private const string ResetTrigger = "reset";

    private bool m_transitionPending;

    /// <summary>
    /// Fills the round's slots from the bracket's teams: index 0 is the user, the others are
    /// opponents; a missing team leaves its slot empty.
    /// </summary>
    public void PopulateTeams(List<CFOpponent> teams)
    {
        for (int i = 0; i < Teams.Length; ++i)
        {
            TeamSlot slot = Teams[i];
            bool isUser = (i == UserSlot);
            CFOpponent opponent = (teams != null && i < teams.Count) ? teams[i] : null;
            bool hasTeam = isUser || opponent != null;

            if (slot.Root != null)
            {
                slot.Root.SetActive(hasTeam && !(isUser && m_transitionPending));
            }
            if (slot.UserHighlight != null)
            {
                slot.UserHighlight.SetActive(isUser);
            }
            if (!hasTeam)
            {
                continue;
            }

            if (isUser)
            {
                CFUser user = AppManager.User;
                SetName(slot, user.Name);
                if (slot.Helmet != null)
                {
                    slot.Helmet.Populate(user.TeamDesign, user.TeamColor, user.TeamLogo, false);
                }
            }
            else
            {
                SetName(slot, opponent.Name);
                if (slot.Helmet != null)
                {
                    slot.Helmet.Populate(opponent.TeamDesign, opponent.TeamColor, opponent.TeamLogo, true);
                }
            }
        }
    }

    /// <summary>
    /// Sets the round up for the user's advance: the user's slot stays empty until PlayTransition.
    /// </summary>
    public void InitTransition()
    {
        m_transitionPending = true;
        SetUserSlotVisible(false);

        if (Animator != null)
        {
            Animator.ResetTrigger(AdvanceTrigger);
            Animator.SetTrigger(ResetTrigger);
        }
    }

    /// <summary>
    /// Plays the user's team advancing into this round.
    /// </summary>
    public void PlayTransition()
    {
        if (!m_transitionPending)
        {
            return;
        }

        m_transitionPending = false;
        SetUserSlotVisible(true);

        if (Animator != null)
        {
            Animator.ResetTrigger(ResetTrigger);
            Animator.SetTrigger(AdvanceTrigger);
        }
    }

    private void SetUserSlotVisible(bool visible)
    {
        if (Teams != null && Teams.Length > UserSlot && Teams[UserSlot].Root != null)
        {
            Teams[UserSlot].Root.SetActive(visible);
        }
    }

    private static void SetName(TeamSlot slot, string name)
    {
        if (slot.NameText != null)
        {
            slot.NameText.text = name ?? string.Empty;
        }
    }
}
