/*
 * Marks an achievement complete on the server. Only if that succeeds does it ask the local
 * achievement manager to refresh that achievement's progress, which keeps client progress in step
 * with the server.
 */
using MelriLor.Core;
using System.Collections;

namespace CF.Online
{
    public class CompleteAchievementRequest : ServiceRequest
    {
        public CompleteAchievementRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            // first param should be the achievement id
            if (parameters.Length < 1)
            {
                Log.Debug("CompleteAchievementRequest.Run requires Achievement ID param");
                IsSuccessful = false;
                yield break;
            }
            // The ID must be a boxed int. A boxed long, for example, throws on unboxing.
            int achievementId = (int)parameters[0];
            AchievementService achievementService = AppManager.OnlineServiceManager.GetCFService<AchievementService>();
            
            m_request = achievementService.CompleteAchievement(achievementId);
            yield return m_request.Wait();

            IsSuccessful = m_request.IsSuccessful;

            if (IsSuccessful)
            {
                AchievementManager manager = AppManager.AchievementManager;
                // This is skipped on failure, so a rejected completion leaves local progress
                // untouched.
                manager.RefreshAchievementProgress(manager.GetAchievement(achievementId));
            }
        }
    }
}
