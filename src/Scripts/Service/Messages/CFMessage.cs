/*
 * Wraps an inbox message that is either built from a service Message or created locally from a
 * type and a data dictionary. When a service message is present, most properties read through to
 * it. Locally built instances have no Message and fall back to fixed defaults: user recipient, not
 * alliance, not event-linked, empty GUID and expiry -1.
 */
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using System.Collections.Generic;

public class CFMessage
{
	public bool IsSeen;
	/// <summary>
	/// Marks the message read on this side; once true, IsRead returns true whatever the service
	/// message says.
	/// </summary>
	public bool IsLocallyRead;
	/// <summary>
	/// Null for locally built instances, so every property that reads it checks for null first.
	/// </summary>
	public Message Message;

	private CFInboxMessageType m_type;
	private IDictionary<string, object> m_data;

	/// <summary>
	/// Initializes a new instance of the <see cref="CFMessage"/> class from a service message
	/// </summary>
	/// <param name="message">Service message.</param>
	public CFMessage(Message message)
	{
		Message = message;
		// The integer type is cast straight to the enum, so a number with no named member is kept
		// as is.
		m_type = (CFInboxMessageType)message.Type;
		m_data = message.Data;
		IsLocallyRead = false;
		IsSeen = false;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="CFMessage"/> class locally
	/// </summary>
	/// <param name="type">Message type.</param>
	/// <param name="data">Dictionary of message data.</param>
	public CFMessage(CFInboxMessageType type, IDictionary<string, object> data)
	{
		m_type = type;
		m_data = data;
		IsLocallyRead = false;
		IsSeen = false;
	}

	public CFInboxMessageType MessageType
	{
		get { return m_type; }
	}

	public Message.MessageRecipientType RecipientType
	{
		get
		{
			if(Message != null)
			{
				return Message.RecipientType;
			}

			return Message.MessageRecipientType.User;
		}
	}

	public IDictionary<string, object> Data
	{
		get { return m_data; }
	}

	public bool IsUserMessage
	{
		get
		{
			if(Message != null)
			{
				return Message.RecipientType == Message.MessageRecipientType.User;
			}

			//Always default to user messages
			return true;
		}
	}

	public bool IsAllianceMessage
	{
		get
		{
			if(Message == null){ return false; }
			// Compares the service message's raw integer Type rather than m_type, and requires
			// user recipients.
			return Message.RecipientType == Message.MessageRecipientType.User
						&& (Message.Type == (int)CFInboxMessageType.AllianceRankChange 
							|| Message.Type == (int)CFInboxMessageType.AllianceRoleChange
							|| Message.Type == (int)CFInboxMessageType.AllianceReward);
		}
	}

	public bool IsRead
	{
		get
		{
			if(IsLocallyRead)
			{
				return true;
			}

			if(Message != null
				&& Message.IsRead)
			{
				return true;
			}

			return false;
		}
	}

	public bool LinkedToEvent
	{
		get
		{
			if(Message == null){ return false; }
			return Message.LinkedToEvent;
		}
	}

	public bool HasLiveEventData
	{
		get
		{
			if(Message == null){ return false; }

			string value = null;
			// True only when the key exists and its string value is neither null nor empty.
			if(Message.Data.TryGetTypedValue("LiveEventGUID", out value))
			{
				return !string.IsNullOrEmpty(value);
			}
			else
			{
				return false;
			}
		}
	}

	public string GUID
	{
		get
		{
			if(Message == null){ return string.Empty; }
			return Message.GUID;
		}
	}

	public long ExpiryTime
	{
		get
		{
			// Locally built messages report -1.
			if(Message == null){ return -1; }
			return Message.ExpiryTime;
		}
	}
}
