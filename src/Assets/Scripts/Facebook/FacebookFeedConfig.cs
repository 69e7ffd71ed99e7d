/*
 * Mutable bag of Facebook feed-post fields for callers to fill in; every string starts empty
 * rather than null, while Properties stays null until a caller assigns a dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Social
{
	public class FacebookFeedConfig
	{
		public Dictionary<string, string[]> Properties;
		public string ToID = string.Empty;
		public string Link = string.Empty;
		public string LinkName = string.Empty;
		public string LinkCaption = string.Empty;
		public string LinkDescription = string.Empty;
		public string PictureURL = string.Empty;
		public string MediaSource = string.Empty;
		public string ActionName = string.Empty;
		public string ActionLink = string.Empty;
		public string Reference = string.Empty;
	}
}
