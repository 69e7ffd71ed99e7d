// Stand-in for MiniJSON (Calvin Rien's public-domain JSON reader and writer): the same two calls,
// Deserialize and Serialize. Objects parse as Dictionary<string, object>, arrays as List<object>,
// whole numbers as long, other numbers as double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses JSON text; null when it is empty or malformed.</summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            int index = 0;
            try
            {
                object value = ParseValue(json, ref index);
                SkipWhite(json, ref index);
                return index == json.Length ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>Writes dictionaries, lists, strings, numbers, bools and null as compact JSON.</summary>
        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, obj);
            return builder.ToString();
        }

        private static void SkipWhite(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
            {
                index++;
            }
        }

        private static object ParseValue(string json, ref int index)
        {
            SkipWhite(json, ref index);
            if (index >= json.Length)
            {
                throw new FormatException("end of input");
            }

            char c = json[index];
            if (c == '{')
            {
                Dictionary<string, object> table = new Dictionary<string, object>();
                index++;
                SkipWhite(json, ref index);
                if (json[index] == '}')
                {
                    index++;
                    return table;
                }
                while (true)
                {
                    SkipWhite(json, ref index);
                    string key = ParseString(json, ref index);
                    SkipWhite(json, ref index);
                    if (json[index++] != ':')
                    {
                        throw new FormatException("expected ':'");
                    }
                    table[key] = ParseValue(json, ref index);
                    SkipWhite(json, ref index);
                    char next = json[index++];
                    if (next == '}')
                    {
                        return table;
                    }
                    if (next != ',')
                    {
                        throw new FormatException("expected ','");
                    }
                }
            }
            if (c == '[')
            {
                List<object> array = new List<object>();
                index++;
                SkipWhite(json, ref index);
                if (json[index] == ']')
                {
                    index++;
                    return array;
                }
                while (true)
                {
                    array.Add(ParseValue(json, ref index));
                    SkipWhite(json, ref index);
                    char next = json[index++];
                    if (next == ']')
                    {
                        return array;
                    }
                    if (next != ',')
                    {
                        throw new FormatException("expected ','");
                    }
                }
            }
            if (c == '"')
            {
                return ParseString(json, ref index);
            }
            if (string.CompareOrdinal(json, index, "true", 0, 4) == 0)
            {
                index += 4;
                return true;
            }
            if (string.CompareOrdinal(json, index, "false", 0, 5) == 0)
            {
                index += 5;
                return false;
            }
            if (string.CompareOrdinal(json, index, "null", 0, 4) == 0)
            {
                index += 4;
                return null;
            }

            int start = index;
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
            {
                index++;
            }
            string number = json.Substring(start, index - start);
            long whole;
            if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
            {
                return whole;
            }
            double real;
            if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                return real;
            }
            throw new FormatException("bad value");
        }

        private static string ParseString(string json, ref int index)
        {
            if (json[index] != '"')
            {
                throw new FormatException("expected string");
            }
            index++;
            StringBuilder builder = new StringBuilder();
            while (true)
            {
                char c = json[index++];
                if (c == '"')
                {
                    return builder.ToString();
                }
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                char e = json[index++];
                switch (e)
                {
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        builder.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        index += 4;
                        break;
                    default: builder.Append(e); break;
                }
            }
        }

        private static void WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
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
            else if (value is IList)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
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
            else if (value is float || value is double || value is decimal)
            {
                builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is Enum)
            {
                builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is IConvertible && value.GetType().IsPrimitive)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(builder, value.ToString());
            }
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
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
    }
}
