using System.Collections;
using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's daily knockout calls: starting the next bracket, a bracket match's result,
	/// claiming the consolation reward of a lost bracket, and (QA) resetting the bracket. Any CF answer
	/// (the login's too) may carry the user's bracket, which goes to AppManager.DailyBracketManager.
	///
	/// What the answers carry, each part optional:
	///   "daily_bracket": { "bracket": 2, "round": 1, "end_time": 1700000000, "can_continue": true,
	///                      "opponents": [opponent...], "current_opponent": {opponent} }
	/// (see DailyBracketManager and CFOpponent for the shapes); a reward comes in the answer's wallet.
	/// </summary>
	public class DailyBracketService : CFOnlineService
	{
		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		#region Requests

		/// <summary>
		/// Asks for the user's bracket.
		/// </summary>
		public AsyncOperation<CFUser> GetBracket()
		{
			return Send("/cf/bracket/details", Request.Type.GET, null);
		}

		/// <summary>
		/// Starts the user's next bracket, with a new set of opponents.
		/// </summary>
		public AsyncOperation<CFUser> StartBracket()
		{
			return Send("/cf/bracket/start", Request.Type.POST, null);
		}

		/// <summary>
		/// Sends the result of the current round's match: its scores and the like (see MatchResultData)
		/// with the bracket and round played.
		/// </summary>
		public AsyncOperation<CFUser> SubmitMatchResult(Dictionary<string, object> result)
		{
			return Send("/cf/bracket/result", Request.Type.POST, request => SetArguments(request, result));
		}

		/// <summary>
		/// Claims the reward for the rounds won in a bracket that the user has lost.
		/// </summary>
		public AsyncOperation<CFUser> ClaimConsolationReward()
		{
			return Send("/cf/bracket/claim_consolation", Request.Type.POST, null);
		}

		/// <summary>
		/// QA: puts the user back at the given bracket with no bracket running, or with a new one started.
		/// </summary>
		public AsyncOperation<CFUser> ResetBracket(int bracket, bool startNewBracket)
		{
			return Send("/cf/bracket/reset", Request.Type.POST, request =>
			{
				request.SetArgument("bracket", bracket);
				request.SetArgument("start_new", startNewBracket);
			});
		}

		#endregion

		// Any CF answer: the user's bracket
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> bracket;
			if (Helpers.TryGetTypedValue(data, "daily_bracket", out bracket) && bracket != null && AppManager.DailyBracketManager != null)
			{
				// The login's answer comes before the databases that the bracket's teams are built from
				if (!AppManager.DatabaseManager.ResourcesLoaded)
				{
					AppManager.Instance.StartCoroutine(LoadAfterDatabases(bracket));
					return;
				}
				AppManager.DailyBracketManager.LoadFromData(bracket);
			}
		}

		private static IEnumerator LoadAfterDatabases(IDictionary<string, object> bracket)
		{
			while (!AppManager.DatabaseManager.ResourcesLoaded)
			{
				yield return null;
			}
			AppManager.DailyBracketManager.LoadFromData(bracket);
		}
	}
}
