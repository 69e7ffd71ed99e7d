/*
 * Maps Unity SystemLanguage values to HTTP Accept-Language header strings and pulls the leading
 * language code out of them. Each header puts the device language first, then English at q=0.7,
 * then any language at q=0.5. Languages without an entry fall back to the Unknown entry, which is
 * English-first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core
{
	public static class SystemLanguageHeaderMappings
	{
		/// <summary>
		/// Every value starts with the primary tag followed by a comma, and
		/// GetCodeFromSystemLanguage relies on that comma. English and Unknown leave out the
		/// en;q=0.7 part because English is already the primary tag.
		/// </summary>
		private static Dictionary<SystemLanguage, string> s_mappings = new Dictionary<SystemLanguage, string>()
		{
			{ SystemLanguage.Afrikaans, "af,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Arabic, "ar,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Basque, "eu,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Belarusian, "be,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Bulgarian, "bg,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Catalan, "ca,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Chinese, "zh-CN,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Czech, "cs,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Danish, "da,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Dutch, "nl,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.English, "en,*;q=0.5" },
			{ SystemLanguage.Estonian,	"et,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Faroese, "fo,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Finnish, "fi,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.French, "fr,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.German, "de,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Greek, "el,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Hebrew, "he,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Hungarian, "hu,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Icelandic, "is,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Indonesian, "id,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Italian, "it,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Japanese, "ja,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Korean, "ko,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Latvian, "lv,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Lithuanian, "lt,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Norwegian, "no,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Polish, "pl,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Portuguese, "pt,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Romanian, "ro,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Russian, "ru,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.SerboCroatian, "sh,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Slovak, "sk,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Slovenian, "sl,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Spanish, "es,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Swedish, "sv,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Thai, "th,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Turkish, "tr,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Ukrainian, "uk,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Vietnamese, "vi,en;q=0.7,*;q=0.5" },
			{ SystemLanguage.Unknown, "en,*;q=0.5" }			
		};

		/// <summary>
		/// TryGetValue avoids a KeyNotFoundException for languages missing from the table. For
		/// example, a SystemLanguage member with no entry here gets the Unknown value "en,*;q=0.5".
		/// </summary>
		public static string GetHeaderStringFromSystemLanguage(SystemLanguage lang)
		{
			string headerString;
			if (s_mappings.TryGetValue(lang, out headerString) == true)
			{
				return headerString;
			}
			else
			{
				return s_mappings[SystemLanguage.Unknown];
			}
		}

		/// <summary>
		/// Returns the text before the first comma of the header. "zh-CN,en;q=0.7,*;q=0.5" gives
		/// "zh-CN", and any unmapped language gives "en" through the Unknown fallback.
		/// </summary>
		public static string GetCodeFromSystemLanguage(SystemLanguage lang)
		{
			string headerString = GetHeaderStringFromSystemLanguage(lang);
			return (headerString == null) ? headerString : headerString.Substring(0, headerString.IndexOf(","));
		}

	}
}
