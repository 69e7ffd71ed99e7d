/*
 * Claims a tournament reward and records what it paid out. It reads a TournamentResult from the
 * first parameter and finds the matching inbox reward message by its message ID. It snapshots the
 * wallet before the claim, then waits on the team or alliance tournament service. On success it
 * marks the message read and logs the wallet change as currency gained. Either way, it then tells
 * the matching multiplayer manager that the reward was claimed.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
    public class ClaimEventRewardRequest : ServiceRequest
    {
        public ClaimEventRewardRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            // first param should be result
            if (parameters.Length < 1)
            {
                Log.Debug("ClaimEventRewardRequest.Run requires TournamentResult param");
                IsSuccessful = false;
                yield break;
            }
            // The cast throws if the first parameter is some other type; only a missing or null
            // result is handled gently.
            TournamentResult result = (TournamentResult)parameters[0];
            if (result == null)
            {
                Log.Debug("ClaimEventRewardRequest.Run requires TournamentResult param");
                IsSuccessful = false;
                yield break;
            }
           
            int messageId = result.RewardMessageID;
            //Get the message
            List<CFMessage> messages = AppManager.InboxManager.GetTournamentRewardMessages();
            // List.Find returns null when no tournament reward message has this ID, so the claim
            // still goes ahead and only the read flag is skipped.
            CFMessage message = messages.Find(m => m.Message.TypedMessageID == messageId);

            // This snapshot has to be taken before the service call so the post-claim wallet can
            // be compared against it.
            CFWallet prevWallet = new CFWallet();
            prevWallet.CopyFrom(AppManager.User.Wallet);

            // Any result type other than Team goes to the alliance service, but the tracking label
            // and cache step below only act on an explicit Alliance type.
            if(result.ResultType == TournamentResult.TournamentResultType.Team)
            {
                DivisionTournamentService tournService = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();
                m_request = tournService.ClaimReward(result.Tournament.ID, messageId);
            }
            else // assume alliance
            {
                AllianceTournamentService tournService = AppManager.OnlineServiceManager.GetCFService<AllianceTournamentService>();
                m_request = tournService.ClaimReward(result.Tournament.ID, messageId);
            }
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
            if (m_request.IsSuccessful)
            {
                if(message != null)
                    message.IsLocallyRead = true; // on claim consider this read
                string rewardFor = "Tournament rewards";
                if (result.ResultType == TournamentResult.TournamentResultType.Alliance)
                {
                    rewardFor = "Alliance Tournament rewards";
                }
                CFWallet rewardWallet = new CFWallet();
                rewardWallet.CopyFrom(AppManager.User.Wallet);
                // Copies the post-claim wallet and applies SubtractDelta with the pre-claim
                // snapshot to get the amount logged as gained.
                rewardWallet.SubtractDelta(prevWallet);

                AppManager.TrackingManager.LogCurrenciesGained(rewardFor, rewardWallet);
            }

            // Erase certain tournaments from the cache
            if (result.ResultType == TournamentResult.TournamentResultType.Team)
            {
                // Runs whether or not the claim succeeded.
                AppManager.MultiplayerManager.OnRewardClaimed(result.Tournament.ID);
            }
            else if (result.ResultType == TournamentResult.TournamentResultType.Alliance)
            {
                AppManager.AllianceMultiplayerManager.OnRewardClaimed(result.Tournament.ID);
            }
        }
    }
}
