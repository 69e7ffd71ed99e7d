using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

/// <summary>
/// One line of the alliance chat: a team's own message or a system line about the alliance.
/// It travels through the chat channel as a JSON string (Serialize/Deserialise) and is kept in the
/// local chat history as a dictionary (SerializeData/DeserialiseData). Messages order by time sent.
/// </summary>
public class ChatMessage : IComparable<ChatMessage>
{
	#region Keys

	private const string c_idKey = "id";
	private const string c_typeKey = "type";
	private const string c_userIdKey = "user_id";
	private const string c_teamNameKey = "team_name";
	private const string c_teamDesignKey = "team_design";
	private const string c_teamColorKey = "team_colour";
	private const string c_teamLogoKey = "team_logo";
	private const string c_allianceIdKey = "alliance_id";
	private const string c_textKey = "text";
	private const string c_senderIdKey = "sender_id";
	private const string c_senderNameKey = "sender_name";
	private const string c_timestampKey = "timestamp";

	#endregion

	#region Properties

	public string MessageID { get; private set; }
	public AllianceMessageType Type { get; private set; }

	// The team the message is about: the author of a user message, or the subject of a system message
	public long UserID { get; private set; }
	public string TeamName { get; private set; }
	public int TeamDesign { get; private set; }
	public int TeamColor { get; private set; }
	public int TeamLogo { get; private set; }

	// The alliance the message was written in, -1 for a message meant for any alliance
	public int AllianceID { get; private set; }

	// The message's words, or the system message's argument (a role, a score)
	public string Text { get; private set; }

	// The team that sent a system message about another team (the leader who kicked, promoted...)
	public long SenderID { get; private set; }
	public string SenderName { get; private set; }

	// Server time (seconds) when the message was sent
	public long Timestamp { get; private set; }

	public bool IsSystemMessage
	{
		get { return Type != AllianceMessageType.User; }
	}

	public bool IsFromUser
	{
		get { return AppManager.User != null && (Type == AllianceMessageType.User ? UserID : SenderID) == AppManager.User.ID; }
	}

	// A user leaving posts a last line to the alliance it leaves; that line has no place in the kept history
	public bool IgnoreSave
	{
		get { return Type == AllianceMessageType.SystemUserLeft && IsFromUser; }
	}

	#endregion

	private ChatMessage()
	{
		MessageID = Guid.NewGuid().ToString("N");
		TeamName = string.Empty;
		Text = string.Empty;
		SenderName = string.Empty;
		AllianceID = -1;
		UserID = -1;
		SenderID = -1;
	}

	#region Creation

	/// <summary>
	/// A message the user typed.
	/// </summary>
	public static ChatMessage CreateMessageForUser(string text)
	{
		ChatMessage message = CreateFromUser(AllianceMessageType.User);
		message.Text = text ?? string.Empty;
		return message;
	}

	/// <summary>
	/// A system line about the user (the user joined, left...).
	/// </summary>
	public static ChatMessage CreateSystemMessage(AllianceMessageType type, string msg)
	{
		ChatMessage message = CreateFromUser(type);
		message.Text = msg ?? string.Empty;
		return message;
	}

	/// <summary>
	/// A system line about another team, sent by the user (accepted, promoted, demoted or kicked them).
	/// </summary>
	public static ChatMessage CreateSystemMessageForUser(AllianceMessageType type, string msg, long userId, string teamName)
	{
		ChatMessage message = CreateFromUser(type);
		message.UserID = userId;
		message.TeamName = teamName ?? string.Empty;
		message.TeamDesign = 0;
		message.TeamColor = 0;
		message.TeamLogo = 0;
		message.Text = msg ?? string.Empty;

		AllianceMember member = FindMember(userId);
		if (member != null)
		{
			message.TeamDesign = member.TeamDesign;
			message.TeamColor = member.TeamColor;
			message.TeamLogo = member.TeamLogo;
		}

		return message;
	}

	/// <summary>
	/// The result of a friendly match the user played against another member: the score and the opponent.
	/// </summary>
	public static ChatMessage CreateSystemMessageForFriendlyMatch(string scores, CFOpponent opponent)
	{
		ChatMessage message = CreateFromUser(AllianceMessageType.SystemFriendlyMatch);
		message.Text = scores ?? string.Empty;
		if (opponent != null)
		{
			message.SenderName = opponent.Name;
		}

		return message;
	}

	private static ChatMessage CreateFromUser(AllianceMessageType type)
	{
		ChatMessage message = new ChatMessage();
		message.Type = type;
		message.Timestamp = CurrentServerTime();

		if (AppManager.AllianceManager != null)
		{
			message.AllianceID = AppManager.AllianceManager.Alliance.AllianceId;
		}

		CFUser user = AppManager.User;
		if (user != null)
		{
			message.UserID = user.ID;
			message.TeamName = user.Name;
			message.TeamDesign = user.TeamDesign;
			message.TeamColor = user.TeamColor;
			message.TeamLogo = user.TeamLogo;

			if (type != AllianceMessageType.User)
			{
				message.SenderID = user.ID;
				message.SenderName = user.Name;
			}
		}

		return message;
	}

	private static AllianceMember FindMember(long userId)
	{
		if (AppManager.AllianceManager == null)
		{
			return null;
		}

		AllianceData alliance = AppManager.AllianceManager.Alliance;
		for (int i = 0; i < alliance.AllianceMembers.Count; i++)
		{
			if (alliance.AllianceMembers[i].ID == userId)
			{
				return alliance.AllianceMembers[i];
			}
		}

		for (int i = 0; i < alliance.Applicants.Count; i++)
		{
			if (alliance.Applicants[i].ID == userId)
			{
				return alliance.Applicants[i];
			}
		}

		return null;
	}

	private static long CurrentServerTime()
	{
		if (AppManager.OnlineServiceManager != null)
		{
			TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
			if (timeService != null)
			{
				return timeService.ComputedCurrentServerTimeRaw;
			}
		}

		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	#endregion

	#region Serialisation

	public Dictionary<string, object> SerializeData()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data[c_idKey] = MessageID;
		data[c_typeKey] = (int)Type;
		data[c_userIdKey] = UserID;
		data[c_teamNameKey] = TeamName;
		data[c_teamDesignKey] = TeamDesign;
		data[c_teamColorKey] = TeamColor;
		data[c_teamLogoKey] = TeamLogo;
		data[c_allianceIdKey] = AllianceID;
		data[c_textKey] = Text;
		data[c_senderIdKey] = SenderID;
		data[c_senderNameKey] = SenderName;
		data[c_timestampKey] = Timestamp;
		return data;
	}

	public string Serialize()
	{
		return JSON.Serialise(SerializeData(), false, false);
	}

	/// <summary>
	/// Reads a message from its dictionary form, or null when it is not a chat message.
	/// </summary>
	public static ChatMessage DeserialiseData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return null;
		}

		string id;
		if (!Helpers.TryGetTypedValue(data, c_idKey, out id) || string.IsNullOrEmpty(id))
		{
			return null;
		}

		int type;
		if (!Helpers.TryGetNumericValue<int>(data, c_typeKey, -1, out type) || !Enum.IsDefined(typeof(AllianceMessageType), type))
		{
			return null;
		}

		ChatMessage message = new ChatMessage();
		message.MessageID = id;
		message.Type = (AllianceMessageType)type;

		long longValue;
		int intValue;
		string stringValue;

		Helpers.TryGetNumericValue<long>(data, c_userIdKey, -1, out longValue);
		message.UserID = longValue;
		Helpers.TryGetNumericValue<long>(data, c_senderIdKey, -1, out longValue);
		message.SenderID = longValue;
		Helpers.TryGetNumericValue<long>(data, c_timestampKey, 0, out longValue);
		message.Timestamp = longValue;

		Helpers.TryGetNumericValue<int>(data, c_allianceIdKey, -1, out intValue);
		message.AllianceID = intValue;
		Helpers.TryGetNumericValue<int>(data, c_teamDesignKey, 0, out intValue);
		message.TeamDesign = intValue;
		Helpers.TryGetNumericValue<int>(data, c_teamColorKey, 0, out intValue);
		message.TeamColor = intValue;
		Helpers.TryGetNumericValue<int>(data, c_teamLogoKey, 0, out intValue);
		message.TeamLogo = intValue;

		if (Helpers.TryGetTypedValue(data, c_teamNameKey, out stringValue) && stringValue != null)
		{
			message.TeamName = stringValue;
		}
		if (Helpers.TryGetTypedValue(data, c_textKey, out stringValue) && stringValue != null)
		{
			message.Text = stringValue;
		}
		if (Helpers.TryGetTypedValue(data, c_senderNameKey, out stringValue) && stringValue != null)
		{
			message.SenderName = stringValue;
		}

		return message;
	}

	/// <summary>
	/// Reads a message from the JSON text it travelled as, or null when the text is not a chat message.
	/// </summary>
	public static ChatMessage Deserialise(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}

		IDictionary<string, object> data = null;
		try
		{
			data = JSON.Deserialise(text) as IDictionary<string, object>;
		}
		catch (Exception)
		{
			data = null;
		}

		return DeserialiseData(data);
	}

	#endregion

	public int CompareTo(ChatMessage other)
	{
		if (other == null)
		{
			return 1;
		}

		int compareTime = Timestamp.CompareTo(other.Timestamp);
		if (compareTime != 0)
		{
			return compareTime;
		}

		return string.CompareOrdinal(MessageID, other.MessageID);
	}
}
