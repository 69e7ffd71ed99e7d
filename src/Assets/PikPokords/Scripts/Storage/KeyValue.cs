namespace MelriLor.Core.Storage
{
    /// <summary>
    /// An entry of the key-value storage, under its key: a single value, a list or a dictionary.
    /// Each change is written to the storage's journal, so that it survives a restart.
    /// </summary>
    public abstract class KeyValue
    {
        private readonly string m_key;
        protected KeyValueStorage m_storage;
        protected Journal m_journal;

        protected KeyValue(string key, KeyValueStorage storage, Journal journal)
        {
            m_key = key;
            m_storage = storage;
            m_journal = journal;
        }

        /// <summary>The key that the entry is stored under.</summary>
        public string Key
        {
            get { return m_key; }
        }
    }
}
