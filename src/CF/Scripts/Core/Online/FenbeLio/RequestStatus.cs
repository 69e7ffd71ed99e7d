/*
 * Holds the outcome of a server request as an HTTP status code, a CF server error and a
 * description. It is built by copying, from an error, or from a response dictionary, and can then
 * be refined from an HTTP status line.
 */
using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;

namespace CF.Online
{
	public class RequestStatus
	{
		public Int32 HttpStatusCode;
		public Error CFServerError;
		public String Description;

		public RequestStatus(RequestStatus status)
		{
			this.CFServerError = status.CFServerError;
			this.HttpStatusCode = status.HttpStatusCode;
			this.Description = status.Description;
		}

		public RequestStatus(Error error, string description)
		{
			this.CFServerError = error;
			this.Description = description;
		}

		public RequestStatus(string description)
			: this(Error.UnknownError, description)
		{
		}

		public RequestStatus(IDictionary<string, object> dict)
		{
			int errorCode = 0;
			// An integer "code" that is a defined Error member is used as is and any other integer
			// becomes UnknownError. If the lookup reports failure, the field keeps its default.
			if (dict.TryGetTypedValue<int>("code", 1000, out errorCode) == true)
			{
				if (Enum.IsDefined(typeof(Error), errorCode))
				{
					this.CFServerError = (Error)errorCode;
				}
				else
				{
					this.CFServerError = Error.UnknownError;
				}
			}

			dict.TryGetTypedValue<string>("message", out this.Description);
		}

		private static readonly char[] s_headerSplit = new char[] { ' ' };

		public void SetStatusFromHeader(string header)
		{
			// Example: "HTTP/1.1 404 Not Found" gives 404, which turns an Error.None status into
			// UnknownError. A header with no space changes nothing, and a second token that can't
			// be parsed leaves the code at 0.
			string[] headerSplitUp = header.Split(s_headerSplit);

			if (headerSplitUp.Length > 1)
			{
				Int32.TryParse(headerSplitUp[1], out this.HttpStatusCode);
				if (this.HttpStatusCode >= 400 && this.CFServerError == Error.None)
				{
					this.CFServerError = Error.UnknownError;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("[RequestStatus: HttpStatusCode={0}, CFError={1} {2}, Description={3}]", HttpStatusCode, (int)CFServerError, CFServerError, Description);
		}
	}
}
