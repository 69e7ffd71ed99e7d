using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's QA calls behind the debug menus: reading a user (by id or team name), changing
	/// a user's data, copying one user onto another, reading reward records, and inspecting or changing
	/// alliances and their treasury. The data of the last answer is kept for the menus to show.
	/// </summary>
	public class QADebugService : CFOnlineService
	{
		/// <summary>The data of the last successful answer.</summary>
		public IDictionary<string, object> LastResponse { get; private set; }

		public AsyncOperation<CFUser> GetUser(long fenbelioId, bool copyUser)
		{
			return SendLogged("/cf/qa/get_user", new Dictionary<string, object>
			{
				{ "user_id", fenbelioId },
				{ "copy", copyUser }
			});
		}

		public AsyncOperation<CFUser> GetUser(string teamName)
		{
			return SendLogged("/cf/qa/get_user", new Dictionary<string, object>
			{
				{ "team_name", teamName }
			});
		}

		public AsyncOperation<CFUser> UpdateUser(long fenbelioId, Dictionary<string, object> data)
		{
			return SendLogged("/cf/qa/update_user", new Dictionary<string, object>
			{
				{ "user_id", fenbelioId },
				{ "data", data }
			});
		}

		public AsyncOperation<CFUser> CopyUser(long destUserId, long sourceUserId)
		{
			return SendLogged("/cf/qa/copy_user", new Dictionary<string, object>
			{
				{ "user_id", destUserId },
				{ "source_user_id", sourceUserId }
			});
		}

		public AsyncOperation<CFUser> GetRewardRecords(IDictionary<string, object> requestData)
		{
			return SendLogged("/cf/qa/reward_records", requestData);
		}

		public AsyncOperation<CFUser> SyncAlliance(int allianceId)
		{
			return SendLogged("/cf/qa/sync_alliance", new Dictionary<string, object>
			{
				{ "alliance_id", allianceId }
			});
		}

		public AsyncOperation<CFUser> DebugAllianceTreasury(Dictionary<string, object> data)
		{
			return SendLogged("/cf/qa/alliance_treasury", data);
		}

		public AsyncOperation<CFUser> GetAllianceTreasurySettings()
		{
			return SendLogged("/cf/qa/alliance_treasury_settings", null);
		}

		public void OnResponseReceived(IDictionary<string, object> data)
		{
			LastResponse = data;
		}

		// Sends one POST call with these arguments, logged for the QA menus
		private AsyncOperation<CFUser> SendLogged(string url, IDictionary<string, object> arguments)
		{
			return Send(url, Request.Type.POST, request =>
			{
				SetArguments(request, arguments);

				Debug.Log("QADebugService: " + url);
			});
		}
	}
}
