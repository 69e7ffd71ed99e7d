using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// A limited time event of the platform: its ID, name, when it starts and ends (seconds since
    /// 1 January 1970) and the game's data for it.
    /// </summary>
    public class LimitedTimeEvent
    {
        private const string IDKey = "id";
        private const string NameKey = "name";
        private const string StartKey = "start_time";
        private const string EndKey = "end_time";
        private const string DataKey = "data";

        public int ID { get; private set; }
        public string Name { get; private set; }
        public long StartTimeRaw { get; private set; }
        public long EndTimeRaw { get; private set; }
        public IDictionary<string, object> Data { get; private set; }

        /// <summary>
        /// Reads an event from the platform's JSON: {"id", "name", "start_time", "end_time", "data": {...}};
        /// null when it has no ID.
        /// </summary>
        public static LimitedTimeEvent CreateFromDataTree(IDictionary<string, object> data)
        {
            int id;
            if (data == null || !Helpers.TryGetNumericValue(data, IDKey, 0, out id))
            {
                return null;
            }

            LimitedTimeEvent lte = new LimitedTimeEvent();
            lte.ID = id;

            string name;
            Helpers.TryGetTypedValue(data, NameKey, string.Empty, out name);
            lte.Name = name;

            long time;
            Helpers.TryGetNumericValue(data, StartKey, 0L, out time);
            lte.StartTimeRaw = time;
            Helpers.TryGetNumericValue(data, EndKey, 0L, out time);
            lte.EndTimeRaw = time;

            IDictionary<string, object> eventData;
            lte.Data = Helpers.TryGetTypedValue(data, DataKey, out eventData) ? eventData : new Dictionary<string, object>();

            return lte;
        }

        public override string ToString()
        {
            return string.Format("[LimitedTimeEvent: ID={0}, Name={1}, Start={2}, End={3}]", ID, Name, StartTimeRaw, EndTimeRaw);
        }
    }
}
