using System.Collections;
using System.Collections.Generic;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// A dictionary of values stored under one key of the key-value storage. Each change is written
    /// to the journal.
    /// </summary>
    public class DictionaryValue : KeyValue, IDictionary<string, Value>
    {
        private readonly Dictionary<string, Value> m_collection = new Dictionary<string, Value>();

        public DictionaryValue(string key, KeyValueStorage storage, Journal journal) : base(key, storage, journal)
        {
        }

        public DictionaryValue(string key, KeyValueStorage storage, Journal journal, IEnumerable<KeyValuePair<string, Value>> items) : this(key, storage, journal)
        {
            List<Value> pairs = new List<Value>();
            foreach (KeyValuePair<string, Value> item in items)
            {
                m_collection[item.Key] = item.Value;
                pairs.Add(item.Key);
                pairs.Add(item.Value);
            }
            if (m_storage != null && m_journal != null)
            {
                m_journal.AddCommand(Command.Dictionary.BulkSet, Key, pairs);
            }
        }

        /// <summary>Items are given in pairs: a key, then its value.</summary>
        public DictionaryValue(string key, KeyValueStorage storage, Journal journal, params Value[] items) : this(key, storage, journal)
        {
            for (int i = 0; i + 1 < items.Length; i += 2)
            {
                m_collection[items[i].ToString()] = items[i + 1];
            }
            if (m_storage != null && m_journal != null)
            {
                m_journal.AddCommand(Command.Dictionary.BulkSet, Key, items);
            }
        }

        #region IDictionary implementation

        public void Add(string key, Value value)
        {
            m_collection.Add(key, value);
            if (m_storage != null && m_journal != null)
            {
                m_journal.AddCommand(Command.Dictionary.Set, Key, key, value);
            }
        }

        public bool ContainsKey(string key)
        {
            return m_collection.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            if (!m_collection.Remove(key))
            {
                return false;
            }
            if (m_storage != null && m_journal != null)
            {
                m_journal.AddCommand(Command.Dictionary.Remove, Key, key);
            }
            return true;
        }

        public bool TryGetValue(string key, out Value value)
        {
            return m_collection.TryGetValue(key, out value);
        }

        public Value this[string key]
        {
            get
            {
                return m_collection[key];
            }
            set
            {
                m_collection[key] = value;
                if (m_storage != null && m_journal != null)
                {
                    m_journal.AddCommand(Command.Dictionary.Set, Key, key, value);
                }
            }
        }

        public ICollection<string> Keys
        {
            get { return m_collection.Keys; }
        }

        public ICollection<Value> Values
        {
            get { return m_collection.Values; }
        }

        #endregion

        #region ICollection implementation

        public void Add(KeyValuePair<string, Value> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            m_collection.Clear();
            if (m_storage != null && m_journal != null)
            {
                m_journal.AddCommand(Command.Dictionary.Clear, Key);
            }
        }

        public bool Contains(KeyValuePair<string, Value> item)
        {
            Value value;
            return m_collection.TryGetValue(item.Key, out value) && Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<string, Value>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, Value>>)m_collection).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, Value> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public int Count
        {
            get { return m_collection.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable implementation

        public IEnumerator<KeyValuePair<string, Value>> GetEnumerator()
        {
            return m_collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_collection.GetEnumerator();
        }

        #endregion
    }
}
