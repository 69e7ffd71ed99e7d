/*
 * Sends an athlete's dream progress to AthleteTrainingService and copies that request's success.
 * parameters[0] must be a boxed int and parameters[1] a boxed float, because a boxed double fails
 * the unboxing cast.
 */
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
	public class AthleteUpdateDreamRequest : ServiceRequest
	{
		public AthleteUpdateDreamRequest() : base()
		{
		}

		protected override IEnumerator ProcessRequest(params object[] parameters)
		{
			AthleteTrainingService athleteTrainingService = AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>();

			int athleteId = (int)parameters[0];
			float dreamProgress = (float)parameters[1];

			m_request = athleteTrainingService.UpdateDream(athleteId, dreamProgress);

			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
