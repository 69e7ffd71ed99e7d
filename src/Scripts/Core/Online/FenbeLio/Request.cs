/*
 * Describes one server call: its URL, optional user, GET or POST type, argument dictionary and
 * flags. It also records the call's lifecycle. Begin stamps the start time, and Complete stores
 * the status and response once and fires the callback. IsSuccessful and RunTime are derived from
 * that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	public class Request
	{
		public enum Type
		{
			GET = 0,
			POST
		};

		public Type RequestType { get; set; }

		public bool VerifyMessage
		{
			get
			{
				return m_verifyMessage;
			}
			set
			{
				m_verifyMessage = value;
			}
		}
		
		public bool RequiresSession
		{
			get
			{
				return m_requiresSession;
			}
			set
			{
				m_requiresSession = value;
			}
		}

		public string URL { get; private set; }
		public RequestStatus Status { get; private set; }
		public bool IsComplete { get; private set; }
		/// <summary>
		/// True only after Complete, and a null status counts as success, so Complete(null, data)
		/// succeeds.
		/// </summary>
		public bool IsSuccessful { get { return this.IsComplete && (this.Status == null || this.Status.CFServerError == Error.None); } }
		public User User { get; private set; }

		public float StartTime { get; private set; }
		public float EndTime { get; private set; }
		public float RunTime
		{
			// Before Begin both times are Single.MinValue and 0 is returned. After Begin at 12.0
			// this is the live elapsed time, and after Complete at 15.5 it is fixed at 3.5.
			get
			{
				if (this.EndTime > this.StartTime)
				{
					return this.EndTime - this.StartTime;
				}
				else if (this.StartTime > 0.0f)
				{
					return UnityEngine.Time.realtimeSinceStartup - this.StartTime;
				}
				return 0.0f;
			}
		}

		public IDictionary<string, object> ResponseData { get { return this.m_responseData; } }
		public IDictionary<string, object> RequestData { get { return this.m_requestData; } }

		private Action<Request> m_onCompleteCallback;
		private IDictionary<string, object> m_responseData;

		private bool m_verifyMessage = true;
		private bool m_requiresSession = true;

		private Dictionary<string, object> m_requestData = new Dictionary<string, object>();

		public Request(string url)
		{
			this.URL = url;
			this.IsComplete = false;
			this.Status = null;
			this.StartTime = Single.MinValue;
			this.EndTime = Single.MinValue;
			this.RequestType = Type.POST;
		}

		public Request(string url, User user, Type type = Type.POST)
			: this(url)
		{
			this.User = user;
			this.RequestType = type;
		}

		public void SetCompleteCallback(Action<Request> onCompleteCallback)
		{
			this.m_onCompleteCallback = onCompleteCallback;
		}

		/// <summary>
		/// A repeated key overwrites the earlier value.
		/// </summary>
		public void SetArgument(string key, object value)
		{
			this.m_requestData[key] = value;
		}

		public void Begin()
		{
			this.StartTime = UnityEngine.Time.realtimeSinceStartup;
		}

		public void Complete(RequestStatus status, IDictionary<string, object> response)
		{
			// Later calls are ignored, so the first status and response win and the callback fires
			// at most once. It runs after the fields are set, so it sees IsComplete as true.
			if (this.IsComplete == false)
			{
				this.EndTime = UnityEngine.Time.realtimeSinceStartup;
				this.Status = status;
				this.IsComplete = true;
				this.m_responseData = response;

				if (this.m_onCompleteCallback != null)
				{
					this.m_onCompleteCallback(this);
				}
			}
		}

		public override string ToString()
		{
			// The user id prints as -1 when no user is set.
			return string.Format("[Request: VerifyMessage={0}, RequiresSession={1}, URL={2}, Status={3}, IsComplete={4}, IsSuccessful={5}, User={6}, StartTime={7}, EndTime={8}, RunTime={9}]", VerifyMessage, RequiresSession, URL, Status, IsComplete, IsSuccessful, User != null ? User.FenbeLioID : -1L, StartTime, EndTime, RunTime);
		}
	}
}
