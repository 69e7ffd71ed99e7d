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
			return Send("/cf/campus/upgrade", Request.Type.POST, request =>
			{
				request.SetArgument("type", (int)type);

				LastUpgradeType = type;
			});
		}
	}
}
