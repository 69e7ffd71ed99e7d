using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	/// <summary>
	/// The CF server's alliance calls: searching, creating, joining (quick or chosen), leaving and disbanding
	/// alliances; a leader's updates, promotions, kicks and answers to applicants; the members and
	/// applicants of an alliance; the message telling the user it was accepted or kicked; the treasury; and
	/// promoting the alliance. The alliance a call is about comes from AppManager.AllianceManager (its
	/// pending options, selected alliance and selected member), as the screens set it.
	///
	/// Any CF answer (the login's and refresh's too) may carry the user's alliance state:
	///   "alliance": {alliance} (the user's alliance, with its "applications" for a leader; null or id -1 once the user is in none),
	///   "alliance_message": { "id": 3, "type": "accepted"|"kicked", "data": { "AllianceName": "...", "Reason": 1 } } (or null),
	///   "alliance_boost": { "current": {treasury event}, "previous": {treasury event} }.
	/// The answers to this service's calls may also carry:
	///   "selected_alliance": {alliance} (another alliance whose members the user asked for),
	///   "alliances": [{alliance}...] (search), "applied_ids": [id...] (alliances the user has applied to),
	///   "promoting": { "active": true, "expiry": 1700000000 }.
	/// An {alliance} is what AllianceData.LoadFromData reads; its "name" and "description" are always there.
	/// </summary>
	public class AllianceService : CFOnlineService
	{
		private List<AllianceData> m_foundAlliances = new List<AllianceData>();
		private List<int> m_appliedAllianceIds = new List<int>();

		// Alliances the last search found
		public List<AllianceData> FoundAlliances
		{
			get { return m_foundAlliances; }
		}

		// Whether the user's alliance is being promoted to other teams, and until when (server time)
		public bool IsPromoting { get; private set; }
		public long PromotingEndTimestamp { get; private set; }

		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		#region Search and membership

		public AsyncOperation<CFUser> SearchAlliances(string name, int allianceType, int requiredPrestige, string region, string language)
		{
			return Send("/cf/alliance/search", Request.Type.GET, request =>
			{
				request.SetArgument("name", Uri.EscapeDataString(name ?? string.Empty));
				request.SetArgument("type", allianceType);
				request.SetArgument("level_req", requiredPrestige);
				request.SetArgument("region", region ?? string.Empty);
				request.SetArgument("language", language ?? string.Empty);
			});
		}

		public AsyncOperation<CFUser> CreateAlliance()
		{
			AllianceManager allianceManager = AppManager.AllianceManager;
			return Send("/cf/alliance/create", Request.Type.POST, request =>
			{
				request.SetArgument("name", Uri.EscapeDataString(allianceManager.PendingAllianceName));
				request.SetArgument("description", Uri.EscapeDataString(allianceManager.PendingAllianceDescription));
				SetAllianceOptions(request, allianceManager);
			});
		}

		public AsyncOperation<CFUser> UpdateAlliance()
		{
			AllianceManager allianceManager = AppManager.AllianceManager;
			return Send("/cf/alliance/update", Request.Type.POST, request =>
			{
				request.SetArgument("alliance_id", allianceManager.Alliance.AllianceId);
				request.SetArgument("description", Uri.EscapeDataString(allianceManager.PendingAllianceDescription));
				SetAllianceOptions(request, allianceManager);
			});
		}

		public AsyncOperation<CFUser> JoinAlliance()
		{
			AllianceData alliance = AppManager.AllianceManager.SelectedAlliance;
			return Send("/cf/alliance/join", Request.Type.POST, request =>
			{
				request.SetArgument("alliance_id", alliance != null ? alliance.AllianceId : -1);
			});
		}

		public AsyncOperation<CFUser> QuickJoinAlliance()
		{
			return Send("/cf/alliance/quick_join", Request.Type.POST, request =>
			{
				request.SetArgument("region", AppManager.AllianceManager.SelectedRegion.ShortCode);
			});
		}

		public AsyncOperation<CFUser> LeaveAlliance()
		{
			return Send("/cf/alliance/leave", Request.Type.POST, request =>
			{
				request.SetArgument("alliance_id", AppManager.AllianceManager.Alliance.AllianceId);
			});
		}

		public AsyncOperation<CFUser> DisbandAlliance()
		{
			return Send("/cf/alliance/disband", Request.Type.POST, request =>
			{
				request.SetArgument("alliance_id", AppManager.AllianceManager.Alliance.AllianceId);
			});
		}

		public AsyncOperation<CFUser> GetAllianceApplicationsSent()
		{
			return Send("/cf/alliance/applications_sent", Request.Type.GET, null);
		}

		#endregion

		#region Leading the alliance

		public AsyncOperation<CFUser> KickMember()
		{
			AllianceManager allianceManager = AppManager.AllianceManager;
			return Send("/cf/alliance/kick", Request.Type.POST, request =>
			{
				request.SetArgument("user_id", allianceManager.SelectedMember != null ? allianceManager.SelectedMember.ID : -1L);
				request.SetArgument("reason", allianceManager.SelectedKickReason);
			});
		}

		public AsyncOperation<CFUser> PromoteOrDemoteMember(bool promote)
		{
			AllianceMember member = AppManager.AllianceManager.SelectedMember;
			return Send("/cf/alliance/promote", Request.Type.POST, request =>
			{
				request.SetArgument("user_id", member != null ? member.ID : -1L);
				request.SetArgument("promote", promote);
			});
		}

		public AsyncOperation<CFUser> RespondToApplicant(bool accept)
		{
			AllianceMember member = AppManager.AllianceManager.SelectedMember;
			return Send("/cf/alliance/respond", Request.Type.POST, request =>
			{
				request.SetArgument("user_id", member != null ? member.ID : -1L);
				request.SetArgument("accept", accept);
			});
		}

		public AsyncOperation<CFUser> DoAlliancePromoting()
		{
			return Send("/cf/alliance/promote_alliance", Request.Type.POST, request =>
			{
				request.SetArgument("alliance_id", AppManager.AllianceManager.Alliance.AllianceId);
			});
		}

		public AsyncOperation<CFUser> GetAlliancePromotingStatus()
		{
			return Send("/cf/alliance/promoting_status", Request.Type.GET, null);
		}

		#endregion

		#region Alliance details

		public AsyncOperation<CFUser> GetAllianceMembersForSelectedAlliance()
		{
			int allianceId = AppManager.AllianceManager.SelectedAllianceId;
			return Send("/cf/alliance/members", Request.Type.GET, request =>
			{
				request.SetArgument("alliance_id", allianceId);
			});
		}

		public AsyncOperation<CFUser> GetAllianceApplicants(AllianceApplicationInfoLevel infoLevel)
		{
			return Send("/cf/alliance/applicants", Request.Type.GET, request =>
			{
				request.SetArgument("info", (int)infoLevel);
			});
		}

		public AsyncOperation<CFUser> GetUserMessage()
		{
			return Send("/cf/alliance/message", Request.Type.GET, null);
		}

		public AsyncOperation<CFUser> ClaimUserMessage()
		{
			CFMessage message = AppManager.AllianceManager.CurrentAllianceMessage;
			return Send("/cf/alliance/claim_message", Request.Type.POST, request =>
			{
				int messageId = -1;
				if (message != null)
				{
					Helpers.TryGetNumericValue<int>(message.Data, "id", -1, out messageId);
				}
				request.SetArgument("message_id", messageId);
			});
		}

		public AsyncOperation<CFUser> RefreshAllianceTreasury()
		{
			return Send("/cf/alliance/treasury", Request.Type.GET, null);
		}

		#endregion

		#region Requests

		private static void SetAllianceOptions(Request request, AllianceManager allianceManager)
		{
			request.SetArgument("application_type", (int)allianceManager.PendingAllianceType);
			request.SetArgument("level_req", allianceManager.PendingAllianceRequiredPrestige);
			request.SetArgument("region", allianceManager.SelectedRegion != null ? allianceManager.SelectedRegion.ShortCode : string.Empty);
			request.SetArgument("logo", allianceManager.PendingAllianceIcon);
			request.SetArgument("colour", allianceManager.PendingAllianceColor);
		}

		#endregion

		#region Answers

		/// <summary>
		/// The answer to one of this service's calls: the parts only these calls carry.
		/// </summary>
		public void OnResponseReceived(IDictionary<string, object> data)
		{
			IList<object> alliances;
			if (Helpers.TryGetTypedValue(data, "alliances", out alliances))
			{
				m_foundAlliances = new List<AllianceData>(alliances.Count);
				for (int i = 0; i < alliances.Count; i++)
				{
					IDictionary<string, object> allianceData = alliances[i] as IDictionary<string, object>;
					if (allianceData != null)
					{
						AllianceData found = new AllianceData();
						found.LoadFromData(allianceData);
						m_foundAlliances.Add(found);
					}
				}
				AppManager.AllianceManager.SearchNeedsRefresh = false;
			}

			IList<object> appliedIds;
			if (Helpers.TryGetTypedValue(data, "applied_ids", out appliedIds))
			{
				m_appliedAllianceIds.Clear();
				for (int i = 0; i < appliedIds.Count; i++)
				{
					m_appliedAllianceIds.Add(Convert.ToInt32(appliedIds[i]));
				}

				for (int i = 0; i < m_foundAlliances.Count; i++)
				{
					if (m_appliedAllianceIds.Contains(m_foundAlliances[i].AllianceId) && !m_foundAlliances[i].AppliedFor)
					{
						m_foundAlliances[i].Apply();
					}
				}
			}

			IDictionary<string, object> selectedAlliance;
			if (Helpers.TryGetTypedValue(data, "selected_alliance", out selectedAlliance))
			{
				ParseSelectedAlliance(selectedAlliance);
			}

			IDictionary<string, object> promoting;
			if (Helpers.TryGetTypedValue(data, "promoting", out promoting))
			{
				bool active;
				long expiry;
				Helpers.TryGetTypedValue(promoting, "active", false, out active);
				Helpers.TryGetNumericValue<long>(promoting, "expiry", 0L, out expiry);
				IsPromoting = active;
				PromotingEndTimestamp = expiry;
			}
		}

		// Any CF answer: the user's alliance, its news for the user, and its treasury
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			if (AppManager.AllianceManager == null)
			{
				return;
			}

			if (data.ContainsKey("alliance"))
			{
				ParseUserAlliance(data["alliance"] as IDictionary<string, object>);
			}

			if (data.ContainsKey("alliance_message"))
			{
				ParseAllianceMessage(data["alliance_message"] as IDictionary<string, object>);
			}

			IDictionary<string, object> boost;
			if (Helpers.TryGetTypedValue(data, "alliance_boost", out boost) && boost != null)
			{
				AppManager.AllianceTreasuryManager.LoadFromData(boost);
			}
		}

		// The user's own alliance; none (null or id -1) once the user is out of one
		private void ParseUserAlliance(IDictionary<string, object> allianceData)
		{
			AllianceManager allianceManager = AppManager.AllianceManager;

			int allianceId = -1;
			if (allianceData != null)
			{
				Helpers.TryGetNumericValue<int>(allianceData, "id", -1, out allianceId);
			}

			if (allianceId < 0)
			{
				if (allianceManager.UserInAlliance)
				{
					allianceManager.OnAllianceLeft();
				}
				return;
			}

			allianceManager.LoadFromData(allianceData);

			IDictionary<string, object> applications;
			if (Helpers.TryGetTypedValue(allianceData, "applications", out applications))
			{
				allianceManager.LoadApplicantsFromData(applications);
			}
		}

		// Another alliance the user asked about: its details go to the selected alliance
		private void ParseSelectedAlliance(IDictionary<string, object> allianceData)
		{
			AllianceManager allianceManager = AppManager.AllianceManager;
			AllianceData selected = allianceManager.SelectedAlliance;

			int allianceId;
			if (allianceData == null || selected == null || selected == allianceManager.Alliance ||
				!Helpers.TryGetNumericValue<int>(allianceData, "id", -1, out allianceId) || allianceId != selected.AllianceId)
			{
				return;
			}

			selected.LoadFromData(allianceData);
		}

		// The pending news for the user: accepted into an alliance, or kicked out of one
		private void ParseAllianceMessage(IDictionary<string, object> messageData)
		{
			AllianceManager allianceManager = AppManager.AllianceManager;

			if (messageData == null)
			{
				allianceManager.CurrentAllianceMessage = null;
				allianceManager.SyncState = AllianceManager.ServerState.Nsync;
				return;
			}

			string type;
			Helpers.TryGetTypedValue(messageData, "type", string.Empty, out type);

			IDictionary<string, object> messageContent;
			if (!Helpers.TryGetTypedValue(messageData, "data", out messageContent))
			{
				messageContent = new Dictionary<string, object>();
			}
			else
			{
				messageContent = new Dictionary<string, object>(messageContent);
			}

			int id;
			if (Helpers.TryGetNumericValue<int>(messageData, "id", -1, out id))
			{
				messageContent["id"] = id;
			}

			allianceManager.CurrentAllianceMessage = new CFMessage(CFInboxMessageType.AllianceRoleChange, messageContent);
			allianceManager.SyncState = type == "kicked" ? AllianceManager.ServerState.NotInAlliance : AllianceManager.ServerState.AlreadyInAlliance;
		}

		#endregion
	}
}
