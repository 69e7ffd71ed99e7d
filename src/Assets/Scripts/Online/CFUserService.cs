using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;

namespace CF.Online
{
    /// <summary>
    /// The CF server's user calls: logging in to the game (with the FenbeLio user's session) to get the
    /// user's record, refreshing it, and saving the team and its design. User is the logged in CF user.
    /// </summary>
    public class CFUserService : CFOnlineService
    {
        private const string UserKey = "user";

        // The answer whose user record was taken in last
        private Request m_lastLoadedRequest;

        /// <summary>
        /// The CF user: an empty one until a login's record fills it.
        /// </summary>
        public CFUser User { get; private set; } = new CFUser();

        public bool IsloggedIn { get; private set; }

        #region Calls

        /// <summary>
        /// Logs in to the game server as the current FenbeLio user. The answer's "user" is the whole CF
        /// user record; the operation completes with it (the rest of the answer is taken in by
        /// CFServer.OnResponseReceived, which the login request calls).
        /// </summary>
        public AsyncOperation<CFUser> Login()
        {
            if (m_operation == null)
            {
                var request = new Request("/cf/user/login", m_userService.CurrentUser, Request.Type.POST);
                var op = new AsyncOperation<CFUser>(request);

                request.SetArgument("client_version", Application.version);
                request.SetArgument("platform", "android");
                request.SetArgument("language", Application.systemLanguage.ToString());

                request.SetCompleteCallback(r =>
                {
                    IDictionary<string, object> userData;
                    if (r.IsSuccessful && r.ResponseData != null && Helpers.TryGetTypedValue(r.ResponseData, UserKey, out userData))
                    {
                        User = new CFUser();
                        LoadUser(userData, r);
                        IsloggedIn = true;
                    }
                    else
                    {
                        IsloggedIn = false;
                        Log.Warning("[CFServer] Login failed: {0}", r.Status);
                    }

                    op.Complete(User);
                });

                m_requestManager.SendRequest(request);
                m_operation = op;
            }

            return m_operation;
        }

        /// <summary>
        /// Asks for the whole user record again.
        /// </summary>
        public AsyncOperation<CFUser> Refresh()
        {
            return Send("/cf/user/refresh", null);
        }

        /// <summary>
        /// Saves the team: the definition IDs of the athletes in the team's positions, in order, and of the
        /// plays in the playbook.
        /// </summary>
        public AsyncOperation<CFUser> UpdateTeam(IList<int> athleteIds, IList<object> playIds)
        {
            List<object> team = new List<object>();
            if (athleteIds != null)
            {
                for (int i = 0; i < athleteIds.Count; ++i)
                {
                    team.Add(athleteIds[i]);
                }
            }

            return Send("/cf/user/update_team", new Dictionary<string, object> { { "team", team }, { "playbook", playIds } });
        }

        /// <summary>
        /// Saves the team's look: its name, uniform design, colour and logo.
        /// </summary>
        public AsyncOperation<CFUser> UpdateTeamDesign(string teamName, int design, int color, int logo)
        {
            return Send("/cf/user/update_team_design", new Dictionary<string, object>
            {
                { "team_name", teamName ?? string.Empty },
                { "team_design", design },
                { "team_color", color },
                { "team_logo", logo }
            });
        }

        #endregion

        #region Answers

        /// <summary>
        /// Takes in the user record of an answer, once per answer: the first record makes the CF user, later
        /// ones update it. A login's record fills a new CF user, as it may be another user's.
        /// </summary>
        public void LoadUser(IDictionary<string, object> userData, Request fromRequest)
        {
            if (userData == null || (fromRequest != null && ReferenceEquals(fromRequest, m_lastLoadedRequest)))
            {
                return;
            }

            m_lastLoadedRequest = fromRequest;

            User.LoadFromData(userData);
        }

        #endregion
    }
}
