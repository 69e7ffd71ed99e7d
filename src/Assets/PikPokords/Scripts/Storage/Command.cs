namespace MelriLor.Core.Storage
{
    /// <summary>
    /// The changes that the journal of the key-value storage records, grouped by the kind of entry
    /// they change. Each has a one-byte code, which is what the journal file holds.
    /// </summary>
    public sealed class Command
    {
        private readonly byte m_code;
        private readonly string m_name;

        private Command(byte code, string name)
        {
            m_code = code;
            m_name = name;
        }

        public byte Code { get { return m_code; } }

        public override string ToString()
        {
            return m_name;
        }

        /// <summary>The command of a code read from the journal; null when unknown.</summary>
        public static Command FromCode(byte code)
        {
            Command[] all =
            {
                Generic.Remove, Generic.Clear,
                Single.Set,
                List.BulkSet, List.Add, List.Insert, List.Remove, List.RemoveAt, List.Clear,
                Dictionary.BulkSet, Dictionary.Set, Dictionary.Remove, Dictionary.Clear
            };
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].m_code == code)
                {
                    return all[i];
                }
            }
            return null;
        }

        /// <summary>Changes to any entry.</summary>
        public static class Generic
        {
            public static readonly Command Remove = new Command(0x01, "Generic.Remove");
            public static readonly Command Clear = new Command(0x02, "Generic.Clear");
        }

        /// <summary>Changes to a single value.</summary>
        public static class Single
        {
            public static readonly Command Set = new Command(0x10, "Single.Set");
        }

        /// <summary>Changes to a list.</summary>
        public static class List
        {
            public static readonly Command BulkSet = new Command(0x20, "List.BulkSet");
            public static readonly Command Add = new Command(0x21, "List.Add");
            public static readonly Command Insert = new Command(0x22, "List.Insert");
            public static readonly Command Remove = new Command(0x23, "List.Remove");
            public static readonly Command RemoveAt = new Command(0x24, "List.RemoveAt");
            public static readonly Command Clear = new Command(0x25, "List.Clear");
        }

        /// <summary>Changes to a dictionary.</summary>
        public static class Dictionary
        {
            public static readonly Command BulkSet = new Command(0x30, "Dictionary.BulkSet");
            public static readonly Command Set = new Command(0x31, "Dictionary.Set");
            public static readonly Command Remove = new Command(0x32, "Dictionary.Remove");
            public static readonly Command Clear = new Command(0x33, "Dictionary.Clear");
        }
    }
}
