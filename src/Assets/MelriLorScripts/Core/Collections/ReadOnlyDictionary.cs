using System.Collections;
using System.Collections.Generic;

namespace MelriLor.Core.Collections
{
    /// <summary>
    /// A view of a dictionary that can be read but not changed. It follows the dictionary it wraps.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly IDictionary<TKey, TValue> m_dictionary;

        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
        {
            m_dictionary = dictionary ?? new Dictionary<TKey, TValue>();
        }

        public TValue this[TKey key]
        {
            get { return m_dictionary[key]; }
        }

        public ICollection<TKey> Keys
        {
            get { return m_dictionary.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return m_dictionary.Values; }
        }

        public int Count
        {
            get { return m_dictionary.Count; }
        }

        public bool ContainsKey(TKey key)
        {
            return m_dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_dictionary.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return m_dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
