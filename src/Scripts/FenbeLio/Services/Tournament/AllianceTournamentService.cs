using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's alliance tournament calls: a tournament's alliance leaderboard, what each member of the
	/// user's alliance scored in it, and claiming the reward of an ended one. The answers go to
	/// AppManager.AllianceMultiplayerManager.
	///
	/// Any CF answer (the login's and refresh's too) may carry the alliance tournaments:
	///   "alliance_tournament": { "tournament": {event} or null, "results": [result...] }.
	/// The answers to this service's calls may also carry:
	///   "alliance_leaderboard": { "alliance": {score}, "leaderboard": [score...] },
	///   "contributions": [ { "user_id": 12, "score": 40, "rank": 1 }... ]
	/// (see AllianceMultiplayerManager for the event, score and result shapes).
	/// </summary>
	public class AllianceTournamentService : CFOnlineService
	{
		// The tournament the call in flight is about, -1 for none
		private int m_requestEventId = -1;

		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		public AsyncOperation<CFUser> GetLeaderboard(int eventId)
		{
			return Send("/cf/alliance_tournament/leaderboard", Request.Type.GET, eventId, null);
		}

		public AsyncOperation<CFUser> GetMemberContributions(int eventId)
		{
			return Send("/cf/alliance_tournament/contributions", Request.Type.GET, eventId, null);
		}

		public AsyncOperation<CFUser> ClaimReward(int eventId, int messageId)
		{
			return Send("/cf/alliance_tournament/claim", Request.Type.POST, eventId, request =>
			{
				request.SetArgument("message_id", messageId);
			});
		}

		// Sends one call about tournament eventId (-1 for none), whose answer is read as that tournament's
		private AsyncOperation<CFUser> Send(string url, Request.Type type, int eventId, Action<Request> setArguments)
		{
			return Send(url, type, request =>
			{
				if (eventId >= 0)
				{
					request.SetArgument("event", eventId);
				}
				request.SetArgument("alliance_id", AppManager.AllianceManager.Alliance.AllianceId);

				if (setArguments != null)
				{
					setArguments(request);
				}

				m_requestEventId = eventId;
			});
		}

		/// <summary>
		/// The answer to one of this service's calls: the leaderboard or contributions of the tournament asked about.
		/// </summary>
		public void OnResponseReceived(IDictionary<string, object> data)
		{
			AllianceMultiplayerManager manager = AppManager.AllianceMultiplayerManager;

			IDictionary<string, object> leaderboard;
			if (Helpers.TryGetTypedValue(data, "alliance_leaderboard", out leaderboard))
			{
				manager.LoadLeaderboardData(m_requestEventId, leaderboard);
			}

			IList<object> contributions;
			if (Helpers.TryGetTypedValue(data, "contributions", out contributions))
			{
				manager.LoadMemberContributions(m_requestEventId, contributions);
			}
		}

		// Any CF answer: the current alliance tournament and the ended ones waiting for their reward
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> state;
			if (Helpers.TryGetTypedValue(data, "alliance_tournament", out state) && state != null && AppManager.AllianceMultiplayerManager != null)
			{
				AppManager.AllianceMultiplayerManager.LoadFromData(state);
			}
		}
	}
}
