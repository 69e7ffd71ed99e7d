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
			return Send("/cf/qa/get_user", new Dictionary<string, object>
			{
				{ "user_id", fenbelioId },
				{ "copy", copyUser }
			});
		}

		public AsyncOperation<CFUser> GetUser(string teamName)
		{
			return Send("/cf/qa/get_user", new Dictionary<string, object>
			{
				{ "team_name", teamName }
			});
		}

		public AsyncOperation<CFUser> UpdateUser(long fenbelioId, Dictionary<string, object> data)
		{
			return Send("/cf/qa/update_user", new Dictionary<string, object>
			{
				{ "user_id", fenbelioId },
				{ "data", data }
			});
		}

		public AsyncOperation<CFUser> CopyUser(long destUserId, long sourceUserId)
		{
			return Send("/cf/qa/copy_user", new Dictionary<string, object>
			{
				{ "user_id", destUserId },
				{ "source_user_id", sourceUserId }
			});
		}

		public AsyncOperation<CFUser> GetRewardRecords(IDictionary<string, object> requestData)
		{
			return Send("/cf/qa/reward_records", requestData);
		}

		public AsyncOperation<CFUser> SyncAlliance(int allianceId)
		{
			return Send("/cf/qa/sync_alliance", new Dictionary<string, object>
			{
				{ "alliance_id", allianceId }
			});
		}

		public AsyncOperation<CFUser> DebugAllianceTreasury(Dictionary<string, object> data)
		{
			return Send("/cf/qa/alliance_treasury", data);
		}

		public AsyncOperation<CFUser> GetAllianceTreasurySettings()
		{
			return Send("/cf/qa/alliance_treasury_settings", null);
		}

		public void OnResponseReceived(IDictionary<string, object> data)
		{
			LastResponse = data;
		}

		private AsyncOperation<CFUser> Send(string url, IDictionary<string, object> arguments)
		{
			if (m_operation == null)
			{
				var request = new Request(url, m_userService.CurrentUser, Request.Type.POST);
				request.RequestType = Request.Type.POST;

				var op = new AsyncOperation<CFUser>(request);

				if (arguments != null)
				{
					foreach (var argument in arguments)
					{
						request.SetArgument(argument.Key, argument.Value);
					}
				}

				Debug.Log("QADebugService: " + url);

				request.SetCompleteCallback(r =>
				{
					if (r.IsSuccessful)
					{
						LastResponse = r.ResponseData;
					}

					AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this);
				});

				m_requestManager.SendRequest(request);

				m_operation = op;
			}

			return m_operation;
		}
	}
}
