using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace MelriLor.UI
{
    /// <summary>
    /// A Text that understands the game's short markup as well as Unity's rich text: "&lt;c=#RRGGBB&gt;...&lt;/c&gt;"
    /// colours a run of text, and "&lt;img=name/&gt;" puts an icon (gold, prestige...) inline, as a quad.
    /// </summary>
    public class SmartText : Text
    {
        private static readonly Regex s_colourOpen = new Regex("<c=(#?[0-9A-Fa-f]{3,8})>");
        private static readonly Regex s_colourClose = new Regex("</c>");
        private static readonly Regex s_image = new Regex("<img=([^/>]+)/?>");

        /// <summary>The text as set, with its markup turned into rich text.</summary>
        public override string text
        {
            get { return base.text; }
            set { base.text = ToRichText(value); }
        }

        private static string ToRichText(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOf('<') < 0)
            {
                return value;
            }

            string result = s_colourOpen.Replace(value, "<color=$1>");
            result = s_colourClose.Replace(result, "</color>");
            result = s_image.Replace(result, "<quad name=$1/>");
            return result;
        }
    }
}
