using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's division tournament calls: the leaderboard of the user's division, the tournament's
	/// games limit, finding (or buying more) matchups, a tournament match's result, and claiming the reward
	/// of an ended tournament.
	/// The answers go to AppManager.MultiplayerManager.
	///
	/// Any CF answer (the login's and refresh's too) may carry the user's tournament state:
	///   "tournament_state": { "division": 3, "joined": true, "tournament": {event} or null, "results": [result...],
	///     "limited_time_events": [{ "id", "name", "start_time", "end_time", "data": { "live_event": { "guid", "costRow" } } }...] }.
	/// The answers to this service's calls may also carry:
	///   "tournament_leaderboard": { "division": 3, "user": {score}, "leaderboard": [score...] },
	///   "games_limit": { "played": 4, "limit": 10 },
	///   "matchups": [opponent...] (the rivals found, each with its "rank")
	/// (see MultiplayerManager for the event, score and result shapes).
	/// </summary>
	public class DivisionTournamentService : CFOnlineService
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
			return Send("/cf/tournament/leaderboard", Request.Type.GET, eventId, null);
		}

		public AsyncOperation<CFUser> GetLimitGamesDetails(int eventId)
		{
			return Send("/cf/tournament/games_limit", Request.Type.GET, eventId, null);
		}

		public AsyncOperation<CFUser> FindMatchups()
		{
			return Send("/cf/tournament/find_matchups", Request.Type.POST, CurrentEventId, null);
		}

		public AsyncOperation<CFUser> BuyFindMatchups()
		{
			return Send("/cf/tournament/buy_find_matchups", Request.Type.POST, CurrentEventId, null);
		}

		/// <summary>
		/// Sends the result of a tournament match just played (see MatchResultData, with the points gained and
		/// the opponent's rank); the answer carries the user's tournament state.
		/// </summary>
		public AsyncOperation<CFUser> SubmitMatchResult(Dictionary<string, object> result)
		{
			return Send("/cf/tournament/result", Request.Type.POST, CurrentEventId, request =>
			{
				SetArguments(request, result);
			});
		}

		public AsyncOperation<CFUser> ClaimReward(int eventId, int messageId)
		{
			return Send("/cf/tournament/claim", Request.Type.POST, eventId, request =>
			{
				request.SetArgument("message_id", messageId);
			});
		}

		private static int CurrentEventId
		{
			get
			{
				TournamentEvent tournament = AppManager.MultiplayerManager.CurrentTournament;
				return tournament != null ? tournament.ID : -1;
			}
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

				if (setArguments != null)
				{
					setArguments(request);
				}

				m_requestEventId = eventId;
			});
		}

		/// <summary>
		/// The answer to one of this service's calls: the leaderboard or games limit of the tournament asked about.
		/// </summary>
		public void OnResponseReceived(IDictionary<string, object> data)
		{
			MultiplayerManager manager = AppManager.MultiplayerManager;

			IDictionary<string, object> leaderboard;
			if (Helpers.TryGetTypedValue(data, "tournament_leaderboard", out leaderboard))
			{
				manager.LoadLeaderboardData(m_requestEventId, leaderboard);
			}

			IDictionary<string, object> gamesLimit;
			if (Helpers.TryGetTypedValue(data, "games_limit", out gamesLimit))
			{
				manager.LoadGamesLimitData(gamesLimit);
			}

			IList<object> matchups;
			if (Helpers.TryGetTypedValue(data, "matchups", out matchups))
			{
				manager.LoadMatchupsData(matchups);
			}
		}

		// Any CF answer: the user's division, the current tournament and the ended ones waiting for their reward
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> state;
			if (Helpers.TryGetTypedValue(data, "tournament_state", out state) && state != null && AppManager.MultiplayerManager != null)
			{
				AppManager.MultiplayerManager.LoadFromData(state);

				// The platform's limited time events running now: those that carry a live event become the live events
				IList<object> events;
				if (Helpers.TryGetTypedValue(state, "limited_time_events", out events) && events != null)
				{
					var limitedTimeEvents = new List<MelriLor.FenbeLio.Services.LimitedTimeEvent>();
					for (int i = 0; i < events.Count; i++)
					{
						limitedTimeEvents.Add(MelriLor.FenbeLio.Services.LimitedTimeEvent.CreateFromDataTree(events[i] as IDictionary<string, object>));
					}
					AppManager.LiveEventsManager.LoadEvents(limitedTimeEvents);
				}
			}
		}
	}
}
