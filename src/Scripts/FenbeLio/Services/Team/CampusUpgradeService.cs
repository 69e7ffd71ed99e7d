using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's campus call: upgrading a campus building (the stadium or the training ground) to its
	/// next level, paid with soft currency. The answer carries the user (with the buildings' new levels) and
	/// the wallet, which the CF server takes in.
	/// </summary>
	public class CampusUpgradeService : CFOnlineService
	{
		/// <summary>The building that the last upgrade was for.</summary>
		public CampusUpgradeType LastUpgradeType { get; private set; }

		public AsyncOperation<CFUser> UpgradeCampus(CampusUpgradeType type)
		{
			if (m_operation == null)
			{
				var request = new Request("/cf/campus/upgrade", m_userService.CurrentUser, Request.Type.POST);
				request.RequestType = Request.Type.POST;

				var op = new AsyncOperation<CFUser>(request);

				request.SetArgument("type", (int)type);

				request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));

				LastUpgradeType = type;

				m_requestManager.SendRequest(request);

				m_operation = op;
			}

			return m_operation;
		}
	}
}
