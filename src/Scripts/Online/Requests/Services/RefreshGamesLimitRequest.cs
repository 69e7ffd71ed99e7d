using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.Core;
using MelriLor.FenbeLio.Todo;

namespace CF.Online {

	public class RefreshGamesLimitRequest : ServiceRequest {
		protected override IEnumerator ProcessRequest(params object[] parameters) {
			if(parameters.Length < 1) {
				Log.Error("Must pass LTE id param to RefreshLeaderboardsRequest.Run");
				yield break;
			}

			var dts = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();

			int eventId = (int)parameters[0];

			if(eventId == -1) {
				//let's not do anything
				yield break;
			}

			var lbRequest = dts.GetLimitGamesDetails(eventId);
			yield return lbRequest.Wait();
			IsSuccessful = lbRequest.IsSuccessful;
		}
	}
}
