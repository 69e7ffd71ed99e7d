using UnityEngine;

namespace MelriLor.AppData
{
    /// <summary>
    /// The web pages that the game links to: its store page (to rate it), the studio's other games
    /// and the support site.
    /// </summary>
    public static class Links
    {
        private const string StorePageFormat = "https://play.google.com/store/apps/details?id={0}";
        private const string MoreGamesPage = "https://play.google.com/store/apps/developer?id=Example+Studio";
        private const string SupportPage = "https://support.studio.example/cf/";

        /// <summary>This game's page in the store, where it can be rated.</summary>
        public static string RateGame()
        {
            return string.Format(StorePageFormat, Application.identifier);
        }

        /// <summary>The studio's games in the store.</summary>
        public static string MoreGames()
        {
            return MoreGamesPage;
        }

        /// <summary>The support site, with the player's app version so that support knows it.</summary>
        public static string Support()
        {
            return SupportPage + "?version=" + WWWEscape(Application.version);
        }

        private static string WWWEscape(string text)
        {
            return System.Uri.EscapeDataString(text ?? string.Empty);
        }
    }
}
