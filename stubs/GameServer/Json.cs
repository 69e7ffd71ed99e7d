// Stand-in for the CF game API and the FenbeLio platform API: the JSON that goes over the wire.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GameServerStub
{
    /// <summary>
    /// Reads and writes JSON in the form the client's parser uses: objects are Dictionary&lt;string, object&gt;,
    /// arrays List&lt;object&gt;, whole numbers long, other numbers double, plus string, bool and null.
    /// Whole numbers are written without a decimal point, as the client casts some of them straight to long.
    /// </summary>
    internal static class Json
    {
        #region Reading
        public static object Parse(string text)
        {
            if (text == null)
            {
                return null;
            }

            int index = 0;
            object value = ReadValue(text, ref index);
            SkipWhite(text, ref index);
            if (index != text.Length)
            {
                throw new FormatException("unexpected text after the JSON value at " + index);
            }
            return value;
        }

        private static object ReadValue(string text, ref int index)
        {
            SkipWhite(text, ref index);
            if (index >= text.Length)
            {
                throw new FormatException("unexpected end of JSON");
            }

            char c = text[index];
            switch (c)
            {
                case '{':
                    return ReadObject(text, ref index);
                case '[':
                    return ReadArray(text, ref index);
                case '"':
                    return ReadString(text, ref index);
                case 't':
                    Expect(text, ref index, "true");
                    return true;
                case 'f':
                    Expect(text, ref index, "false");
                    return false;
                case 'n':
                    Expect(text, ref index, "null");
                    return null;
                default:
                    return ReadNumber(text, ref index);
            }
        }

        private static Dictionary<string, object> ReadObject(string text, ref int index)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            index++;
            SkipWhite(text, ref index);
            if (index < text.Length && text[index] == '}')
            {
                index++;
                return result;
            }

            while (true)
            {
                SkipWhite(text, ref index);
                if (index >= text.Length || text[index] != '"')
                {
                    throw new FormatException("expected a key at " + index);
                }
                string key = ReadString(text, ref index);
                SkipWhite(text, ref index);
                if (index >= text.Length || text[index] != ':')
                {
                    throw new FormatException("expected ':' at " + index);
                }
                index++;
                result[key] = ReadValue(text, ref index);
                SkipWhite(text, ref index);
                if (index < text.Length && text[index] == ',')
                {
                    index++;
                    continue;
                }
                if (index < text.Length && text[index] == '}')
                {
                    index++;
                    return result;
                }
                throw new FormatException("expected ',' or '}' at " + index);
            }
        }

        private static List<object> ReadArray(string text, ref int index)
        {
            List<object> result = new List<object>();
            index++;
            SkipWhite(text, ref index);
            if (index < text.Length && text[index] == ']')
            {
                index++;
                return result;
            }

            while (true)
            {
                result.Add(ReadValue(text, ref index));
                SkipWhite(text, ref index);
                if (index < text.Length && text[index] == ',')
                {
                    index++;
                    continue;
                }
                if (index < text.Length && text[index] == ']')
                {
                    index++;
                    return result;
                }
                throw new FormatException("expected ',' or ']' at " + index);
            }
        }

        private static string ReadString(string text, ref int index)
        {
            StringBuilder builder = new StringBuilder();
            index++;
            while (index < text.Length)
            {
                char c = text[index++];
                if (c == '"')
                {
                    return builder.ToString();
                }
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                if (index >= text.Length)
                {
                    break;
                }

                char escape = text[index++];
                switch (escape)
                {
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        if (index + 4 > text.Length)
                        {
                            throw new FormatException("bad \\u escape");
                        }
                        builder.Append((char)int.Parse(text.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        index += 4;
                        break;
                    default: builder.Append(escape); break;
                }
            }
            throw new FormatException("unterminated string");
        }

        private static object ReadNumber(string text, ref int index)
        {
            int start = index;
            bool whole = true;
            while (index < text.Length)
            {
                char c = text[index];
                if (char.IsDigit(c) || c == '-' || c == '+')
                {
                    index++;
                }
                else if (c == '.' || c == 'e' || c == 'E')
                {
                    whole = false;
                    index++;
                }
                else
                {
                    break;
                }
            }

            string number = text.Substring(start, index - start);
            if (number.Length == 0)
            {
                throw new FormatException("unexpected character '" + text[start] + "' at " + start);
            }

            long integer;
            if (whole && long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                return integer;
            }
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void Expect(string text, ref int index, string word)
        {
            if (string.CompareOrdinal(text, index, word, 0, word.Length) != 0)
            {
                throw new FormatException("expected '" + word + "' at " + index);
            }
            index += word.Length;
        }

        private static void SkipWhite(string text, ref int index)
        {
            while (index < text.Length && char.IsWhiteSpace(text[index]))
            {
                index++;
            }
        }
        #endregion Reading

        #region Writing
        public static string Write(object value)
        {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, value);
            return builder.ToString();
        }

        private static void WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is Enum)
            {
                builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is int || value is long || value is short || value is byte || value is uint || value is ulong)
            {
                builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is double || value is float || value is decimal)
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    number = 0.0;
                }
                string written = number.ToString("R", CultureInfo.InvariantCulture);
                if (written.IndexOf('.') < 0 && written.IndexOf('E') < 0)
                {
                    written += ".0";
                }
                builder.Append(written);
            }
            else if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(builder, entry.Key.ToString());
                    builder.Append(':');
                    WriteValue(builder, entry.Value);
                }
                builder.Append('}');
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteValue(builder, item);
                }
                builder.Append(']');
            }
            else
            {
                WriteString(builder, value.ToString());
            }
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
        #endregion Writing
    }

    /// <summary>
    /// Typed reads from the requests' arguments. A GET request's arguments come from the query string, so a
    /// number or a bool may arrive as text: each read accepts both.
    /// </summary>
    internal static class Args
    {
        public static long GetLong(IDictionary<string, object> data, string key, long defaultValue)
        {
            object raw;
            if (data == null || !data.TryGetValue(key, out raw))
            {
                return defaultValue;
            }
            return ToLong(raw, defaultValue);
        }

        /// <summary>
        /// A parsed value (a number, a numeric string or a bool) as a whole number.
        /// </summary>
        public static long ToLong(object raw, long defaultValue)
        {
            if (raw == null)
            {
                return defaultValue;
            }
            if (raw is bool)
            {
                return (bool)raw ? 1 : 0;
            }
            if (raw is string)
            {
                double parsed;
                if (double.TryParse((string)raw, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                {
                    return (long)Math.Round(parsed);
                }
                return defaultValue;
            }
            try
            {
                return (long)Math.Round(Convert.ToDouble(raw, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static int GetInt(IDictionary<string, object> data, string key, int defaultValue)
        {
            return (int)GetLong(data, key, defaultValue);
        }

        public static double GetDouble(IDictionary<string, object> data, string key, double defaultValue)
        {
            object raw;
            if (data == null || !data.TryGetValue(key, out raw) || raw == null)
            {
                return defaultValue;
            }
            if (raw is string)
            {
                double parsed;
                return double.TryParse((string)raw, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : defaultValue;
            }
            try
            {
                return Convert.ToDouble(raw, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static bool GetBool(IDictionary<string, object> data, string key, bool defaultValue)
        {
            object raw;
            if (data == null || !data.TryGetValue(key, out raw) || raw == null)
            {
                return defaultValue;
            }
            if (raw is bool)
            {
                return (bool)raw;
            }
            if (raw is string)
            {
                string text = ((string)raw).Trim();
                bool parsed;
                if (bool.TryParse(text, out parsed))
                {
                    return parsed;
                }
                return text == "1";
            }
            return GetLong(data, key, defaultValue ? 1 : 0) != 0;
        }

        public static string GetString(IDictionary<string, object> data, string key, string defaultValue)
        {
            object raw;
            if (data == null || !data.TryGetValue(key, out raw) || raw == null)
            {
                return defaultValue;
            }
            return raw as string ?? Convert.ToString(raw, CultureInfo.InvariantCulture);
        }

        public static IDictionary<string, object> GetDictionary(IDictionary<string, object> data, string key)
        {
            object raw;
            if (data == null || !data.TryGetValue(key, out raw))
            {
                return null;
            }
            return raw as IDictionary<string, object>;
        }

        public static IList<object> GetList(IDictionary<string, object> data, string key)
        {
            object raw;
            if (data == null || !data.TryGetValue(key, out raw))
            {
                return null;
            }
            return raw as IList<object>;
        }

        public static bool Has(IDictionary<string, object> data, string key)
        {
            return data != null && data.ContainsKey(key) && data[key] != null;
        }
    }
}
