using System.Collections.Generic;

namespace MelriLor.FenbeLio.Todo
{
    /// <summary>
    /// The games a user may still play in a limited event: how many were played, how many the event
    /// allows (-1 for no limit) and when the count starts again (seconds since 1 January 1970). It reads the
    /// platform's answer { "played", "limit", "reset" }.
    /// </summary>
    public class GamesLimit
    {
        private const string PlayedKey = "played";
        private const string LimitKey = "limit";
        private const string ResetKey = "reset";

        public int EventID { get; private set; }
        public int GamesPlayed { get; private set; }
        public int Limit { get; private set; }
        public long ResetTimestamp { get; private set; }

        public bool IsLimited
        {
            get { return Limit >= 0; }
        }

        /// <summary>
        /// The games left to play; int.MaxValue when the event has no limit.
        /// </summary>
        public int GamesLeft
        {
            get { return IsLimited ? System.Math.Max(0, Limit - GamesPlayed) : int.MaxValue; }
        }

        public bool HasGamesLeft
        {
            get { return GamesLeft > 0; }
        }

        public static GamesLimit CreateFromDataTree(int eventId, IDictionary<string, object> data)
        {
            if (data == null)
            {
                return null;
            }

            GamesLimit limit = new GamesLimit();
            limit.EventID = eventId;

            int value;
            Helpers.TryGetNumericValue(data, PlayedKey, 0, out value);
            limit.GamesPlayed = value;
            Helpers.TryGetNumericValue(data, LimitKey, -1, out value);
            limit.Limit = value;

            long reset;
            Helpers.TryGetNumericValue(data, ResetKey, 0L, out reset);
            limit.ResetTimestamp = reset;

            return limit;
        }

        public override string ToString()
        {
            return string.Format("[GamesLimit: Event={0}, Played={1}, Limit={2}, Reset={3}]", EventID, GamesPlayed, Limit, ResetTimestamp);
        }
    }
}
