using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelriLor.IO;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// The file behind the key-value storage: a log of the changes made to it, replayed at start-up.
    /// Each record holds a command, the entry's key and the command's values, obscured with the
    /// storage's key. Compacting rewrites the log as one record an entry.
    /// </summary>
    public class Journal
    {
        #region Fields

        private readonly string m_path;
        private readonly byte[] m_key;
        private FileStream m_stream = null;
        private bool m_replaying = false;

        #endregion

        #region Construction

        public Journal(string path, byte[] key)
        {
            m_path = path;
            m_key = (key != null && key.Length > 0) ? key : new byte[] { 0 };
        }

        #endregion

        #region Public Methods

        /// <summary>Opens the journal for replaying its commands into the storage.</summary>
        public Reader OpenRead()
        {
            return new Reader(this);
        }

        /// <summary>
        /// Opens the journal for writing: truncate starts it again (to compact it), else commands are
        /// appended. Until the writer is disposed, commands are buffered and written on Flush.
        /// </summary>
        public Writer OpenWrite(bool truncate)
        {
            CloseStream();
            try
            {
                FileUtilities.EnsureFolderFor(m_path);
                m_stream = new FileStream(m_path, truncate ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.Read);
            }
            catch (IOException e)
            {
                UnityEngine.Debug.LogException(e);
                m_stream = null;
            }
            catch (UnauthorizedAccessException e)
            {
                UnityEngine.Debug.LogException(e);
                m_stream = null;
            }
            return new Writer(this, m_stream);
        }

        public void AddCommand(Command command, string key, IEnumerable<Value> values)
        {
            List<Value> list = new List<Value>();
            if (values != null)
            {
                list.AddRange(values);
            }
            Append(command, key, list);
        }

        public void AddCommand(Command command, string key, params Value[] values)
        {
            Append(command, key, new List<Value>(values ?? new Value[0]));
        }

        /// <summary>Writes the buffered commands to the file.</summary>
        public void Flush()
        {
            if (m_stream != null)
            {
                m_stream.Flush(true);
            }
        }

        #endregion

        #region Utilities

        private void Append(Command command, string key, List<Value> values)
        {
            if (m_replaying || command == null)
            {
                return;
            }

            byte[] record = Encode(command, key, values);
            if (m_stream != null)
            {
                m_stream.Write(record, 0, record.Length);
                return;
            }

            // No writer open: append this command on its own
            try
            {
                FileUtilities.EnsureFolderFor(m_path);
                using (FileStream stream = new FileStream(m_path, FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    stream.Write(record, 0, record.Length);
                }
            }
            catch (IOException e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        private byte[] Encode(Command command, string key, List<Value> values)
        {
            MemoryStream payload = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(payload, Encoding.UTF8, true))
            {
                writer.Write(command.Code);
                writer.Write(key ?? string.Empty);
                writer.Write(values.Count);
                for (int i = 0; i < values.Count; i++)
                {
                    Value value = values[i] ?? new Value(null);
                    value.Write(writer);
                }
            }

            byte[] body = payload.ToArray();
            Obscure(body);
            byte[] record = new byte[body.Length + 4];
            BitConverter.GetBytes(body.Length).CopyTo(record, 0);
            body.CopyTo(record, 4);
            return record;
        }

        // The same operation hides and reveals a record
        private void Obscure(byte[] body)
        {
            for (int i = 0; i < body.Length; i++)
            {
                body[i] ^= m_key[i % m_key.Length];
            }
        }

        private void CloseStream()
        {
            if (m_stream != null)
            {
                m_stream.Flush(true);
                m_stream.Dispose();
                m_stream = null;
            }
        }

        private void CloseStream(FileStream stream)
        {
            if (stream != null && stream == m_stream)
            {
                CloseStream();
            }
        }

        #endregion

        #region Reader

        /// <summary>Replays the journal's commands into the key-value storage.</summary>
        public class Reader : IDisposable
        {
            private readonly Journal m_journal;

            internal Reader(Journal journal)
            {
                m_journal = journal;
            }

            public void ExecuteCommands()
            {
                if (!File.Exists(m_journal.m_path))
                {
                    return;
                }

                byte[] data;
                try
                {
                    data = File.ReadAllBytes(m_journal.m_path);
                }
                catch (IOException e)
                {
                    UnityEngine.Debug.LogException(e);
                    return;
                }

                m_journal.m_replaying = true;
                try
                {
                    int offset = 0;
                    while (offset + 4 <= data.Length)
                    {
                        int length = BitConverter.ToInt32(data, offset);
                        if (length < 0 || offset + 4 + length > data.Length)
                        {
                            // A record cut short by a crash: what came before it stands
                            break;
                        }

                        byte[] body = new byte[length];
                        Array.Copy(data, offset + 4, body, 0, length);
                        offset += 4 + length;
                        m_journal.Obscure(body);
                        Execute(body);
                    }
                }
                finally
                {
                    m_journal.m_replaying = false;
                }
            }

            private static void Execute(byte[] body)
            {
                Command command;
                string key;
                List<Value> values = new List<Value>();
                try
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8))
                    {
                        command = Command.FromCode(reader.ReadByte());
                        key = reader.ReadString();
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            values.Add(Value.Read(reader));
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    return;
                }

                if (command == null)
                {
                    return;
                }

                ListValue list;
                DictionaryValue dictionary;
                if (command == Command.Generic.Remove)
                {
                    KeyValueStorage.Remove(key);
                }
                else if (command == Command.Generic.Clear)
                {
                    KeyValueStorage.Clear();
                }
                else if (command == Command.Single.Set)
                {
                    KeyValueStorage.SetValue(key, values.Count > 0 ? values[0] : new Value(null));
                }
                else if (command == Command.List.BulkSet)
                {
                    KeyValueStorage.SetList(key, values);
                }
                else if (command == Command.Dictionary.BulkSet)
                {
                    KeyValueStorage.SetDictionary(key, values.ToArray());
                }
                else if (KeyValueStorage.TryGetKeyValue(key, out list))
                {
                    if (command == Command.List.Add && values.Count > 0)
                    {
                        list.Add(values[0]);
                    }
                    else if (command == Command.List.Insert && values.Count > 1)
                    {
                        list.Insert((int)values[0], values[1]);
                    }
                    else if (command == Command.List.Remove && values.Count > 0)
                    {
                        list.Remove(values[0]);
                    }
                    else if (command == Command.List.RemoveAt && values.Count > 0)
                    {
                        list.RemoveAt((int)values[0]);
                    }
                    else if (command == Command.List.Clear)
                    {
                        list.Clear();
                    }
                }
                else if (KeyValueStorage.TryGetKeyValue(key, out dictionary))
                {
                    if (command == Command.Dictionary.Set && values.Count > 1)
                    {
                        dictionary[values[0].ToString()] = values[1];
                    }
                    else if (command == Command.Dictionary.Remove && values.Count > 0)
                    {
                        dictionary.Remove(values[0].ToString());
                    }
                    else if (command == Command.Dictionary.Clear)
                    {
                        dictionary.Clear();
                    }
                }
            }

            public void Dispose()
            {
            }
        }

        #endregion

        #region Writer

        /// <summary>Keeps the journal open for writing until disposed.</summary>
        public class Writer : IDisposable
        {
            private readonly Journal m_journal;
            private FileStream m_stream;

            internal Writer(Journal journal, FileStream stream)
            {
                m_journal = journal;
                m_stream = stream;
            }

            public void Dispose()
            {
                m_journal.CloseStream(m_stream);
                m_stream = null;
            }
        }

        #endregion
    }
}
