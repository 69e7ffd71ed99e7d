/*
 * Fills a player tournament prize panel each time it is enabled, from the first entry of
 * MultiplayerManager.PendingResults. It does nothing when no result is pending, and ends by
 * logging the tournament end with tracking.
 */
using UnityEngine;

public class UiTournamentResultPrizesPopupManager : MonoBehaviour
{
    public LocaliseText DivisionTitle;

    public LocaliseText TournamentName;

    public UnityEngine.UI.Text TierNumber;

    public UnityEngine.UI.Text MinRank;
    public UnityEngine.UI.Text MaxRank;
    public UnityEngine.UI.Text UserRank;

    public GameObject[] DivisionIcons;

    public MelriLor.UI.SmartText CurrencyReward;
    public GameObject TicketParent;
    public GameObject[] Tickets;

    public UnityEngine.UI.Image TierFlag;

    void OnEnable()
    {
        Populate();
    }

    public void Populate()
    {
        if( !AppManager.MultiplayerManager.HasResult )
        {
            return;
        }

        TeamTournamentResult result = AppManager.MultiplayerManager.PendingResults[0];

        // The title key is built from the division number, so division 2 gives
        // Tournament_Division_2.
        DivisionTitle.SetKey( "Tournament_Division_" + result.UserDivision );

        TournamentName.SetKey( result.Tournament.LeaderboardName );

        for( int i = 0; DivisionIcons != null && i < DivisionIcons.Length; i++ )
        {
            // Only the icon at division minus 1 is visible, so division 3 shows icon 2.
            DivisionIcons[i].SetVisible( i == ( result.UserDivision - 1 ) );
        }

        MinRank.SetText( string.Format( "#{0:N0}", result.UserTier.MinRank ) );
        MaxRank.SetText( string.Format( "#{0:N0}", result.UserTier.MaxRank ) );
        UserRank.SetText( string.Format( "#{0:N0}", result.UserScore.Rank ) );
        TierNumber.SetText( result.UserTier.ID.ToString("N0") );

        // Tier ID 1 maps to flag index 0.
        int flagIndex = result.UserTier.ID - 1;

        CFUtilities.SetFlagImageFromPayload( TierFlag, flagIndex );

        CurrencyReward.SetText(string.Format( "<img=gold/> {0}", result.Reward.PremiumCurrency ));

        if( result.Reward.PremiumScoutTickets > 0 )
        {
            TicketParent.Show();
            for( int i = 0; Tickets != null && i < Tickets.Length; i++ )
            {
                // The first N ticket objects show, N being the ticket count. For example, 2
                // tickets with 5 objects shows objects 0 and 1.
                Tickets[i].SetVisible( i < result.Reward.PremiumScoutTickets );
            }
        }
        else
        {
            TicketParent.Hide();
        }

        //Track LTE Finishing
        AppManager.TrackingManager.LogLTEEnd(result.Tournament.ID, result.UserDivision, result.UserScore.Tier, result.UserScore.Rank, 0, 0);
    }
}
