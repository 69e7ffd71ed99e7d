/*
 * Keeps a process-wide store of named entries, each a single value, a list or a dictionary, in
 * memory and records every change as a command in an on-disk journal. On first use the singleton
 * picks the journal file, replays its commands to rebuild the in-memory collection, then compacts
 * the journal and keeps a writer open. The value classes hold the storage and journal they were
 * made with, so each mutation writes its own command before changing memory. When the application
 * pauses, and on flush, pending data is pushed out and the journal is rewritten from the current
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using MelriLor.Core.Collections;

namespace MelriLor.Core.Storage
{
	public class KeyValueStorage : IDisposable
	{
		public delegate void BeforeFlushDelegate();
		/// <summary>
		/// Raised at the start of Flush, before the collection and journal are flushed, so
		/// listeners can store last values in time to be written.
		/// </summary>
		public static event BeforeFlushDelegate OnBeforeFlushed = null;

		private static KeyValueStorage s_instance = null;
		/// <summary>
		/// Passed to every Journal this class creates, including the one built after the path is
		/// chosen.
		/// </summary>
		private byte[] m_key = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		private string m_journalPath = null;
		private Journal m_journal = null;
		/// <summary>
		/// Long-lived writer opened after each compaction; it is disposed before compaction and on
		/// Dispose.
		/// </summary>
		private Journal.Writer m_journalWriter = null;
		private KeyValueStorageCollection m_collection = null;

		public static KeyValueStorage Instance
		{
			// Construction order matters: the path choice replaces the journal made by the
			// constructor, and only then does Initialise read from it.
			get
			{
				if (s_instance == null)
				{
					s_instance = new KeyValueStorage();
					s_instance.MediateFilePathForAndroidPermissions();
					s_instance.Initialise();
				}

				return s_instance;
			}
		}

		public KeyValueStorage()
		{
			// Default location, used unless the path choice later picks another file or fails.
			m_journalPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Shared.storage");
			m_journal = new Journal(m_journalPath, m_key);
			m_collection = new KeyValueStorageCollection();

			// The handler is removed again in Dispose; without that, a disposed instance would
			// keep reacting to pauses.
			Application.ApplicationPaused += OnApplicationPaused;
		}

		/// <summary>
		/// On pause the store is flushed, the open writer is closed, the journal is rewritten from
		/// memory, and a fresh writer is opened. Closing the writer first keeps it from holding the
		/// file while compaction writes it.
		/// </summary>
		private void OnApplicationPaused(bool paused)
		{
			if (paused == true)
			{
				KeyValueStorage.Flush();
				if (m_journalWriter != null)
				{
					m_journalWriter.Dispose();
				}
				Compact();
				if (m_journal != null)
				{
					m_journalWriter = m_journal.OpenWrite(false);
				}
			}
		}

		public void Remove(KeyValue item)
		{
			RemoveKey(item.Key);
		}

		/// <summary>
		/// Replays every recorded command to rebuild the collection, then compacts so the journal
		/// holds one command per entry instead of the full history.
		/// </summary>
		private void Initialise()
		{
			if (m_journal != null)
			{
				using (Journal.Reader jh = m_journal.OpenRead())
				{
					jh.ExecuteCommands();
				}
				Compact();
				m_journalWriter = m_journal.OpenWrite(false);
			}
		}

		/// <summary>
		/// Rewrites the journal as one command per entry, so replaying it gives back the current
		/// state. A dictionary is flattened to alternating keys and values: {"a":1, "b":2} becomes
		/// the list "a", 1, "b", 2 under one Dictionary.BulkSet. Entries of any other KeyValue type
		/// get no command.
		/// </summary>
		private void Compact()
		{
			if (m_journal == null)
			{
				return;
			}
			using (m_journal.OpenWrite(true))
			{
				foreach (KeyValue item in m_collection.Values)
				{
					if (item is DictionaryValue)
					{
						List<Value> itemValues = new List<Value>();
						DictionaryValue d = item as DictionaryValue;
						foreach (KeyValuePair<string, Value> kvp in d)
						{
							itemValues.Add((Value)kvp.Key);
							itemValues.Add(kvp.Value);
						}
						m_journal.AddCommand(Command.Dictionary.BulkSet, item.Key, itemValues);
					}
					else if (item is ListValue)
					{
						m_journal.AddCommand(Command.List.BulkSet, item.Key, (ListValue)(item as ListValue));
					}
					else if (item is SingleValue)
					{
						m_journal.AddCommand(Command.Single.Set, item.Key, new Value[]{(item as SingleValue).Get()});
					}
				}
			}
		}

		public class KeyComparer : StringComparer
		{
			public KeyComparer()
			{

			}

			/// <summary>
			/// Ordinal comparison by character code. "ab" vs "ac" returns 'b' - 'c' = -1. When one
			/// string is a prefix of the other, "abc" vs "ab" returns the code of 'c' (99) and "ab"
			/// vs "abc" returns -1.
			/// </summary>
			public override int Compare(string x, string y)
			{
				int xl = x.Length;
				int yl = y.Length;
				int low = System.Math.Min(xl, yl);
				int index = 0;
				for (index = 0; index < low; ++index)
				{
					int xi = (int)x[index];
					int yi = (int)y[index];
					if (xi != yi)
					{
						return (xi - yi);
					}
				}

				if (xl > yl)
				{
					return (int)x[index];
				}
				else if (yl > xl)
				{
					return -1;
				}
				return 0;
			}

			/// <summary>
			/// Equal only when lengths match and every character code matches, so the comparison is
			/// case-sensitive.
			/// </summary>
			public override bool Equals(string x, string y)
			{
				int xl = x.Length;
				int yl = y.Length;
				if (xl != yl)
				{
					return false;
				}
				int len = System.Math.Min(xl, yl);
				for (int i = 0; i < len; ++i)
				{
					int xi = (int)x[i];
					int yi = (int)y[i];
					if (xi != yi)
					{
						return false;
					}
				}
				return true;
			}

			public override int GetHashCode(string obj)
			{
				return StringComparer.Ordinal.GetHashCode();
			}
		}

		/// <summary>
		/// A Remove command is journaled only when the key was present, so removing a missing key
		/// leaves the journal unchanged and returns false.
		/// </summary>
		private bool RemoveKey(string key)
		{
			if (m_collection.Remove(key) == true)
			{
				if (m_journal != null)
				{
					m_journal.AddCommand(Command.Generic.Remove, key);
				}
				return true;
			}
			return false;
		}

		public static bool Contains(string key)
		{
			return KeyValueStorage.Instance.m_collection.ContainsKey(key);
		}

		/// <summary>
		/// Returns false both when the key is missing and when the stored entry is not a T; in both
		/// cases value is null.
		/// </summary>
		public static bool TryGetKeyValue<T>(string key, out T value) where T : KeyValue
		{
			KeyValue o = null;
			KeyValueStorage.Instance.m_collection.TryGetValue(key, out o);
			value = o as T;
			return (value != null);
		}

		/// <summary>
		/// Values that are already Value are stored as they are; any other IConvertible is wrapped
		/// by Value.Create. The DictionaryValue constructor is given the journal, and the new entry
		/// replaces whatever was under the key, of any type.
		/// </summary>
		public static DictionaryValue SetDictionary<V>(string key, Dictionary<string, V> items) where V : IConvertible
		{
			List<KeyValuePair<string, Value>> vals = new List<KeyValuePair<string, Value>>();
			foreach (KeyValuePair<string, V> item in items)
			{
				if (item.Value is Value)
				{
					vals.Add(new KeyValuePair<string, Value>(item.Key, item.Value as Value));
				}
				else
				{
					vals.Add(new KeyValuePair<string, Value>(item.Key, Value.Create(item.Value)));
				}
			}

			DictionaryValue ret = new DictionaryValue(key, KeyValueStorage.Instance, KeyValueStorage.Instance.m_journal, vals);
			KeyValueStorage.Instance.m_collection[key] = ret;
			return ret;
		}

		public static DictionaryValue SetDictionary(string key, params Value[] items)
		{
			DictionaryValue ret = new DictionaryValue(key, KeyValueStorage.Instance, KeyValueStorage.Instance.m_journal, items);
			KeyValueStorage.Instance.m_collection[key] = ret;
			return ret;
		}

		public static DictionaryValue SetDictionary(string key, IEnumerable<KeyValuePair<string, Value>> items)
		{
			DictionaryValue ret = new DictionaryValue(key, KeyValueStorage.Instance, KeyValueStorage.Instance.m_journal, items);
			KeyValueStorage.Instance.m_collection[key] = ret;
			return ret;
		}

		/// <summary>
		/// The ListValue constructor writes the List.BulkSet command itself; this method only puts
		/// the entry into the collection, replacing any old entry.
		/// </summary>
		public static ListValue SetList(string key, IEnumerable<Value> values)
		{
			ListValue ret = new ListValue(key, KeyValueStorage.Instance, KeyValueStorage.Instance.m_journal, values);
			KeyValueStorage.Instance.m_collection[key] = ret;
			return ret;
		}

		public static ListValue SetList(string key, params Value[] values)
		{
			ListValue ret = new ListValue(key, KeyValueStorage.Instance, KeyValueStorage.Instance.m_journal, values);
			KeyValueStorage.Instance.m_collection[key] = ret;
			return ret;
		}

		/// <summary>
		/// The SingleValue constructor journals the value through Set, so no command is added here.
		/// </summary>
		public static SingleValue SetValue(string key, Value value)
		{
			SingleValue ret = new SingleValue(key, KeyValueStorage.Instance, KeyValueStorage.Instance.m_journal, value);
			KeyValueStorage.Instance.m_collection[key] = ret;
			return ret;
		}

		/// <summary>
		/// Returns defaultValue when the key is missing or holds a list or dictionary rather than a
		/// single value.
		/// </summary>
		public static Value GetValue(string key, Value defaultValue)
		{
			SingleValue ret = null;
			if (TryGetKeyValue<SingleValue>(key, out ret) == true)
			{
				return ret.Get();
			}

			return defaultValue;
		}

		/// <summary>
		/// The stored Value is converted to T by ToType; on a miss value is default(T), for example
		/// 0 for int.
		/// </summary>
		public static bool TryGetValue<T>(string key, out T value) where T : IConvertible
		{
			SingleValue ret = null;
			if (TryGetKeyValue<SingleValue>(key, out ret) == true)
			{
				value = ret.Get().ToType<T>();
				return true;
			}
			value = default(T);
			return false;
		}

		public static void Remove(string key)
		{
			KeyValueStorage.Instance.RemoveKey(key);
		}

		/// <summary>
		/// Listeners run first, then the collection, then the journal, so anything written by a
		/// listener is included in this flush.
		/// </summary>
		public static void Flush()
		{
			if (OnBeforeFlushed != null)
			{
				OnBeforeFlushed();
			}

			KeyValueStorage.Instance.m_collection.Flush();
			if (KeyValueStorage.Instance.m_journal != null)
			{
				KeyValueStorage.Instance.m_journal.Flush();
			}
		}

		/// <summary>
		/// The Clear command is journaled before memory is emptied, so a replay of the journal
		/// empties the store at the same point.
		/// </summary>
		public static void Clear()
		{
			if (KeyValueStorage.Instance.m_journal != null)
			{
				KeyValueStorage.Instance.m_journal.AddCommand(Command.Generic.Clear, string.Empty);
			}
			KeyValueStorage.Instance.m_collection.Clear();
		}

		/// <summary>
		/// Wraps the live collection for read-only access; entries are not copied here.
		/// </summary>
		public static ReadOnlyDictionary<string, KeyValue> GetKeySpace()
		{
			return new ReadOnlyDictionary<string, KeyValue>(KeyValueStorage.Instance.m_collection);
		}

		/// <summary>
		/// Resetting s_instance makes the next Instance access build and load a new store.
		/// </summary>
		public void Dispose()
		{
			Application.ApplicationPaused -= OnApplicationPaused;
			if (m_journalWriter != null)
			{
				m_journalWriter.Dispose();
			}
			s_instance = null;
		}

		// Android devices have multiple file locations - prefer internal, keep using external only if it is the only save found
		private void MediateFilePathForAndroidPermissions()
		{
			// Any failure in the Android calls falls back to the default path in the catch block.
			try
			{
				string externalPath = string.Empty;
				string internalPath = string.Empty;

				bool externalFound = false;
				bool internalFound = false;

				//ask Android where available files are
				using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				using (AndroidJavaClass utilityHelper = new AndroidJavaClass("com.melrilor.Utilities"))
				{
					//get external first
					externalPath = utilityHelper.CallStatic<string>("GetExternalStoragePath", activity);
					if (string.IsNullOrEmpty(externalPath) == false)
					{
						externalPath = Path.Combine(externalPath, "Shared.storage");
						externalFound = File.Exists(externalPath);
						Debug.Log(string.Format("KVS External [{0}] found: {1}", externalPath, externalFound));
					}

					//and internal
					internalPath = utilityHelper.CallStatic<string>("GetInternalStoragePath", activity);
					if (string.IsNullOrEmpty(internalPath) == false)
					{
						internalPath = Path.Combine(internalPath, "Shared.storage");
						internalFound = File.Exists(internalPath);
						Debug.Log(string.Format("KVS Internal [{0}] found: {1}", internalPath, internalFound));
					}
				}

				//decide which to use
				if (internalFound == true && externalFound == true)
				{
					Debug.Log(string.Format("KVS External and Internal found. Always prefer Internal."));
					if (string.IsNullOrEmpty(internalPath) == false)
					{
						m_journalPath = internalPath;
					}
				}
				else if (externalFound == true)
				{
					Debug.Log(string.Format("KVS external found. Continue using it."));
					if (string.IsNullOrEmpty(externalPath) == false)
					{
						m_journalPath = externalPath;
					}
				}
				else
				{
					if (internalFound == false)
					{
						Debug.Log(string.Format("KVS no save file found. Create one in internal."));
					}
					//create one in internal
					if (string.IsNullOrEmpty(internalPath) == false)
					{
						m_journalPath = internalPath;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				m_journalPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Shared.storage");
			}
			// The journal is rebuilt at the chosen path, replacing the one the constructor opened
			// at the default path.
			m_journal = new Journal(m_journalPath, m_key);
		}
	}

	/// <summary>
	/// Dictionary wrapper over a SortedDictionary with the default string comparer, so enumeration,
	/// and therefore compaction, goes in key order. Members are virtual so a subclass can change
	/// storage; Flush does nothing here.
	/// </summary>
	public class KeyValueStorageCollection : IDictionary<string, KeyValue>
	{
		protected SortedDictionary<string, KeyValue> m_collection = null;
		public KeyValueStorageCollection()
		{
			Initialise();
		}

		protected virtual void Initialise()
		{
			m_collection = new SortedDictionary<string, KeyValue>();
		}

		#region IDictionary<string, KeyValue> implementation
		public virtual void Add(string key, KeyValue value)
		{
			m_collection.Add(key, value);
		}

		public virtual bool ContainsKey(string key)
		{
			return m_collection.ContainsKey(key);
		}

		public virtual bool Remove(string key)
		{
			return m_collection.Remove(key);
		}

		public virtual bool TryGetValue(string key, out KeyValue value)
		{
			return m_collection.TryGetValue(key, out value);
		}

		public virtual KeyValue this[string key]
		{
			get
			{
				return m_collection[key];
			}
			set
			{
				m_collection[key] = value;
			}
		}

		public virtual ICollection<string> Keys
		{
			get
			{
				return m_collection.Keys;
			}
		}

		public virtual ICollection<KeyValue> Values
		{
			get
			{
				return m_collection.Values;
			}
		}

		public virtual void Flush()
		{
		}
		#endregion

		#region IEnumerable implementation
		public virtual IEnumerator GetEnumerator()
		{
			return m_collection.GetEnumerator();
		}
		#endregion

		#region IEnumerable implementation
		IEnumerator<KeyValuePair<string, KeyValue>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, KeyValue>>.GetEnumerator()
		{
			return m_collection.GetEnumerator();
		}
		#endregion

		#region ICollection implementation
		public virtual void Add(KeyValuePair<string, KeyValue> kvpair)
		{
			Add(kvpair.Key, kvpair.Value);
		}

		public virtual void Clear()
		{
			m_collection.Clear();
		}

		/// <summary>
		/// Matches on key only; the value in the pair is ignored.
		/// </summary>
		public virtual bool Contains(KeyValuePair<string, KeyValue> kvpair)
		{
			return m_collection.ContainsKey(kvpair.Key);
		}

		public virtual void CopyTo(KeyValuePair<string, KeyValue>[] array, int arrayIndex)
		{
			m_collection.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes by key even when the stored value differs from the one in the pair.
		/// </summary>
		public virtual bool Remove(KeyValuePair<string, KeyValue> kvpair)
		{
			return m_collection.Remove(kvpair.Key);
		}

		public virtual int Count
		{
			get
			{
				return m_collection.Count;
			}
		}

		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// List entry whose mutations are journaled before being applied, and only when both a storage
	/// and a journal were given; with either one null the list changes in memory only.
	/// </summary>
	public class ListValue : KeyValue, IList<Value>
	{
		private List<Value> m_collection = new List<Value>();

		public ListValue (string key, KeyValueStorage storage, Journal journal) : base(key, storage, journal)
		{
		}

		public ListValue(string key, KeyValueStorage storage, Journal journal, IEnumerable<Value> values) : this(key, storage, journal)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.BulkSet, Key, values);
			}
			m_collection.AddRange(values);
		}

		public ListValue(string key, KeyValueStorage storage, Journal journal, params Value[] values) : this(key, storage, journal)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.BulkSet, Key, values);
			}
			m_collection.AddRange(values);
		}

		#region IList implementation
		public int IndexOf (Value item)
		{
			return m_collection.IndexOf(item);
		}

		public void Insert (int index, Value item)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.Insert, Key, (Value)index, item);
			}
			m_collection.Insert(index, item);
		}

		public void RemoveAt (int index)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.RemoveAt, Key, (Value)index);
			}
			m_collection.RemoveAt(index);
		}

		/// <summary>
		/// Assignment is journaled as a RemoveAt followed by an Insert at the same index, so replay
		/// needs no separate set command.
		/// </summary>
		public Value this [int index] {
			get {
				return m_collection[index];
			}
			set {
				RemoveAt(index);
				Insert(index, value);
			}
		}

		#endregion

		#region IEnumerable implementation
		IEnumerator<Value> System.Collections.Generic.IEnumerable<Value>.GetEnumerator()
		{
			return m_collection.GetEnumerator();
		}
		#endregion

		#region ICollection implementation
		public void Add (Value item)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.Add, Key, item);
			}
			m_collection.Add(item);
		}

		public void Clear ()
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.Clear, Key);
			}
			m_collection.Clear();
		}

		public bool Contains (Value item)
		{
			return m_collection.Contains(item);
		}

		public void CopyTo (Value[] array, int arrayIndex)
		{
			m_collection.CopyTo(array, arrayIndex);
		}

		public int Count {
			get {
				return m_collection.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// The Remove command is journaled even when the item is not in the list; replay then
		/// removes nothing, the same as here.
		/// </summary>
		public bool Remove (Value item)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.List.Remove, Key, item);
			}
			return m_collection.Remove(item);
		}

		#endregion

		#region IEnumerable implementation
		public IEnumerator GetEnumerator ()
		{
			return m_collection.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Holds one Value. The constructor goes through Set, so the initial value is journaled as a
	/// Single.Set command just like later changes.
	/// </summary>
	public class SingleValue : KeyValue
	{
		private Value m_value = null;
		public SingleValue(string key, KeyValueStorage storage, Journal journal, Value value) : base(key, storage, journal)
		{
			Set(value);
		}

		public Value Get()
		{
			return m_value;
		}

		public void Set(Value value)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(Command.Single.Set, Key, value);
			}
			m_value = value;
		}
	}
}
