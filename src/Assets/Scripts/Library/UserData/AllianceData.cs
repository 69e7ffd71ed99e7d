using System.Collections.Generic;
using UnityEngine;
using System;
using MelriLor.FenbeLio;

public class AllianceData
{
	public const int AllianceMemberCap = 20;

	//General data
	string m_name;
	string m_desc;
	AllianceType m_type;
	int m_reqPrestige;
	int m_numMembers;
	string m_region;
	string m_language;

	//Alliance identifying details
	int m_icon;
	int m_color;
	float m_totalRating;

	//User's Alliance state
	bool m_appliedFor;
	AllianceState m_state = AllianceState.NotInAlliance;

	int m_id = -1; //When loaded from current user data this should be the Alliance ID.
	int m_memberCap = AllianceMemberCap;

	//Data about all the members of the Alliance
	List<AllianceMember> m_members = new List<AllianceMember>(AllianceMemberCap);
	//Data about all the people waiting to join the Alliance
	List<AllianceMember> m_applicants = new List<AllianceMember>();

	public string Name { get { return m_name; } }
	public string Description { get { return m_desc; } }
	public AllianceType AllianceType { get { return m_type; } }
	public AllianceState AllianceState { get { return m_state; } set { m_state = value; } }
	public int AllianceId { get { return m_id; } }
	public int RequiredPrestigeLevel { get { return m_reqPrestige; }  }

	public int MemberCap { get { return m_memberCap; } }

	public int NumMembers { get { return m_numMembers; } }
	public string Region { get { return m_region; } }
	public string Language { get { return m_language; } }

	public int Icon { get { return m_icon; } }
	public int Color { get { return m_color; } }
	public float TotalRating { get { return m_totalRating; } }

	public List<AllianceMember> AllianceMembers { get { return m_members; } }
	public List<AllianceMember> Applicants { get { return m_applicants; } }

	public bool AppliedFor { get { return m_appliedFor; } }

	public void AddMember(AllianceMember member)
	{
		m_members.Add(member);
		m_numMembers = m_members.Count;
	}

	public void SortMembers()
	{
		m_members.Sort();
	}
		
	public void RemoveMember(AllianceMember member)
	{
		m_members.Remove(member);
		m_numMembers = m_members.Count;
	}
		
	public bool HasMember(AllianceMember member)
	{
		for(int i = 0; i < m_members.Count; i++)
		{
			if((object)m_members[i] == (object)member)
				return true;
		}
		return false;
	}

	public void Apply()
	{
		m_appliedFor = true;
	}

	public void SetId(int id)
	{
		m_id = id;
	}

	public void LoadFromData(IDictionary<string, object> data)
	{
		//We need to parse from JSON Data
		Helpers.TryGetTypedValue(data, "name", out m_name);
		m_name = Uri.UnescapeDataString(m_name);

		Helpers.TryGetTypedValue(data, "description", out m_desc);
		m_desc = Uri.UnescapeDataString(m_desc);

		CFUtilities.TryGetNumericValue(data, "member_cap", ref m_memberCap);
		CFUtilities.TryGetNumericValue(data, "member_count", ref m_numMembers);
		CFUtilities.TryGetNumericValue(data, "level_req", ref m_reqPrestige);
		CFUtilities.TryGetNumericValue(data, "id", ref m_id);
		CFUtilities.TryGetNumericValue(data, "logo", ref m_icon);
		CFUtilities.TryGetNumericValue(data, "colour", ref m_color);
		CFUtilities.TryGetNumericValue(data, "rating", ref m_totalRating);

		m_totalRating = Mathf.RoundToInt(m_totalRating);

		if(m_id >= 0)
			m_state = AllianceState.InAlliance; //Only valid for current user data.

		int type = -1;
		if (CFUtilities.TryGetNumericValue(data, "application_type", ref type)) {
			m_type = (AllianceType)type;
		}
			
		//Load language and region...
		Helpers.TryGetTypedValue(data, "language", out m_language);
		Helpers.TryGetTypedValue(data, "region", out m_region);

		//Load members
		IList<object> members;
		if (Helpers.TryGetTypedValue(data, "members", out members))
		{
			ParseMembers(members);
		}

		//Load applicants
		IDictionary<string, object> applicants;
		if(Helpers.TryGetTypedValue(data, "applications", out applicants))
		{
			m_applicants.Clear();

			IList<object> applicantsList;

			if(Helpers.TryGetTypedValue(applicants, "users", out applicantsList))
			{
				ParseApplicants(applicantsList);
			}
		}

		//This gets loaded from the browse alliances data
		Helpers.TryGetTypedValue(data, "applied", false, out m_appliedFor);//If it doesn't exist, then we're in an alliance and need to set false.

		IDictionary<string, object> allianceBoost;
		if(Helpers.TryGetTypedValue(data, "alliance_boost", out allianceBoost))
		{
			AppManager.AllianceTreasuryManager.LoadFromData(allianceBoost);
		}
	}

	//Sets the contribution score/rank for members of the data currently stored.
	public void ParseMemberContributions(IList<object> contributions)
	{
		for(int i = 0; i < m_members.Count; i ++)
		{
			m_members[i].ClearContribution(); //Reset then if they're not included do not show a contribution.
		}

		//Early out if member data is not set first
		if (m_members.Count == 0 || contributions.Count == 0)
			return;

		for(int i = 0; i < contributions.Count; i ++)
		{
			IDictionary<string, object> memberData = contributions[i] as IDictionary<string, object>;
			bool foundMatch = false;

			long uid, score;
			int rank;
			if(Helpers.TryGetNumericValue<long>(memberData, "user_id", -1, out uid) &&
			   Helpers.TryGetNumericValue<long>(memberData, "score", 0, out score) &&
			   Helpers.TryGetNumericValue<int>(memberData, "rank", -1, out rank))
			{
				for (int j = 0; !foundMatch && j < m_members.Count; j++)
				{
					if(m_members[j].ID == uid)
					{
						m_members[j].UpdateContribution(rank, score);

						foundMatch = true;
					}
				}
			}
		}

		//We have updated ranking information, but the user order needs to be in rank order.
		m_members.Sort();
	}

	//From a score event, update the current users scores and rank
	//There's some weirdness , we should sort members then adjust the rank for competition way only.
	public void UpdateUsersContribution(int rank, long score)
	{
		long userId = AppManager.User.ID;

		for(int i = 0; i < m_members.Count; i ++)
		{
			if(m_members[i].ID == userId)
			{
				m_members[i].UpdateContribution(rank, score);
				m_members.Sort();
								
				for(int j = 0; j < m_members.Count; j ++)
				{
					if(m_members[j].CurrentContributionRank > 0)
						m_members[j].UpdateContribution(j + 1, m_members[j].CurrentContributionScore);
				}
				
				return;				
			}
		}

		m_members.Sort();
	}

	public void UpdateMemberTreasuryContributions(AllianceTreasuryEvent currentEvent)
	{
		//Sort out ranks and put them as members
		for(int i = 0; i < m_members.Count; i ++)
		{
			m_members[i].ClearTreasuryContribution(); //Reset then if they're not included do not show a contribution.
		}

		if (m_members.Count == 0 || currentEvent.Contributions.Count == 0)
			return;

		for(int i = 0; i < currentEvent.Contributions.Count; i ++)
		{
			AllianceTreasuryEvent.TreasuryContribution contrib = currentEvent.Contributions[i];

			bool foundMatch = false;			
			for (int j = 0; !foundMatch && j < m_members.Count; j++)
			{
				if(m_members[j].ID == contrib.UserID)
				{
					m_members[j].UpdateTreasuryContribution(contrib.Wins);

					foundMatch = true;
				}
			}
		}
		
		//We have updated ranking information, but the user order needs to be in rank order.
		m_members.Sort();
	}

	void ParseMembers(IList<object> members)
	{
		m_members.Clear();

		for(int i = 0; i < members.Count; i++)
		{
			IDictionary<string, object> memberData = members[i] as IDictionary<string, object>;

			AllianceMember am = new AllianceMember();
			am.LoadFromData(memberData, m_name);
			m_members.Add(am);
		}
		m_members.Sort();

		if (m_members.Count > 0)
			m_numMembers = m_members.Count;

		if(AppManager.AllianceTreasuryManager.HasCurrentEvent)
		{
			UpdateMemberTreasuryContributions(AppManager.AllianceTreasuryManager.CurrentEvent);
		}
	}

	void ParseApplicants(IList<object> applicants)
	{
		for(int i = 0; i < applicants.Count; i++)
		{
			IDictionary<string, object> applicant = applicants[i] as IDictionary<string, object>;

			AllianceMember am = new AllianceMember();
			am.LoadFromData(applicant, m_name);
			m_applicants.Add(am);
		}
	}
}
