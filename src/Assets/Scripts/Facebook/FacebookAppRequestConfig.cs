/*
 * Holds the settings for one Facebook app request, fixed at construction because every property
 * has a private setter. Each of the three constructors fills a different subset of properties and
 * records which one was used in AppRequestBehaviour, so a consumer can switch on that value to
 * know which properties are meaningful. The properties a constructor does not set keep their
 * defaults: null references, a null MaxRecipients and the enum's zero value for ActionType.
 */
using System.Collections.Generic;

namespace MelriLor.Social
{
	public class FacebookAppRequestConfig
	{
		/// <summary>
		/// Tags which constructor built the config: TypedWithTo by the to-array overload,
		/// TypedWithFilters by the filters overload, and UnTyped by the overload without an action
		/// type.
		/// </summary>
		public enum AppRequestType
		{
			TypedWithTo,
			TypedWithFilters,
			UnTyped
		}

		public FacebookAppRequestConfig(string message, Facebook.Unity.OGActionType actionType, string objectId, string[] to, string data = "", string friendSelectorTitle = "")
		{
			AppRequestBehaviour = AppRequestType.TypedWithTo;
			Message = message;
			ActionType = actionType;
			ObjectId = objectId;
			To = to;
			Data = data;
			FriendSelectorTitle = friendSelectorTitle;
		}

		public FacebookAppRequestConfig(string message, Facebook.Unity.OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string friendSelectorTitle = "")
		{
			AppRequestBehaviour = AppRequestType.TypedWithFilters;
			Message = message;
			ActionType = actionType;
			ObjectId = objectId;
			Filters = filters;
			ExcludeIDs = excludeIds;
			MaxRecipients = maxRecipients;
			Data = data;
			FriendSelectorTitle = friendSelectorTitle;
		}

		public FacebookAppRequestConfig(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string friendSelectorTitle = "")
		{
			AppRequestBehaviour = AppRequestType.UnTyped;
			Message = message;
			To = to;
			Filters = filters;
			ExcludeIDs = excludeIds;
			MaxRecipients = maxRecipients;
			Data = data;
			FriendSelectorTitle = friendSelectorTitle;
		}

		public string Message { get; private set; }
		public Facebook.Unity.OGActionType ActionType { get; private set; }
		public string ObjectId { get; private set; }
		public string[] To { get; private set; }
		public List<object> Filters { get; private set; }
		public string[] ExcludeIDs { get; private set; }
		public int? MaxRecipients { get; private set; }
		public string Data { get; private set; }
		public string FriendSelectorTitle { get; private set; }
		public AppRequestType AppRequestBehaviour { get; private set; }
	}
}
