using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MelriLor.Core
{
    /// <summary>
    /// Reads and writes JSON for the dictionaries and lists that requests, responses and saves carry.
    /// Parsing gives an object as Dictionary&lt;string, object&gt;, an array as List&lt;object&gt;, a whole
    /// number as long, any other number as double, true/false as bool and null as null.
    /// </summary>
    public static class JSON
    {
        #region Public Methods

        /// <summary>
        /// Parses JSON text. Returns null when the text is empty or not valid JSON.
        /// </summary>
        public static object Deserialise(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            Parser parser = new Parser(json);
            try
            {
                object result = parser.ParseValue();
                parser.SkipWhitespace();
                return parser.AtEnd ? result : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a value (dictionaries, lists, arrays, strings, numbers, bools, null) as JSON.
        /// prettyPrint indents the result; escapeNonAscii writes characters outside ASCII as \uXXXX escapes.
        /// </summary>
        public static string Serialise(object value, bool prettyPrint = false, bool escapeNonAscii = false)
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, value, prettyPrint, escapeNonAscii, 0);
            return builder.ToString();
        }

        #endregion

        #region Writing

        private static void Write(StringBuilder builder, object value, bool pretty, bool escape, int depth)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value, escape);
            }
            else if (value is bool)
            {
                builder.Append(((bool)value) ? "true" : "false");
            }
            else if (value is char)
            {
                WriteString(builder, value.ToString(), escape);
            }
            else if (value is Enum)
            {
                builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is float)
            {
                WriteFloatingPoint(builder, (float)value);
            }
            else if (value is double)
            {
                WriteFloatingPoint(builder, (double)value);
            }
            else if (value is decimal)
            {
                builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is int || value is long || value is short || value is byte || value is sbyte
                || value is uint || value is ulong || value is ushort)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                WriteString(builder, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture), escape);
            }
            else if (value is IDictionary)
            {
                WriteObject(builder, (IDictionary)value, pretty, escape, depth);
            }
            else if (value is IEnumerable)
            {
                WriteArray(builder, (IEnumerable)value, pretty, escape, depth);
            }
            else
            {
                WriteString(builder, value.ToString(), escape);
            }
        }

        private static void WriteObject(StringBuilder builder, IDictionary dictionary, bool pretty, bool escape, int depth)
        {
            builder.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                NewLine(builder, pretty, depth + 1);
                WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture), escape);
                builder.Append(pretty ? ": " : ":");
                Write(builder, entry.Value, pretty, escape, depth + 1);
            }
            if (!first)
            {
                NewLine(builder, pretty, depth);
            }
            builder.Append('}');
        }

        private static void WriteArray(StringBuilder builder, IEnumerable items, bool pretty, bool escape, int depth)
        {
            builder.Append('[');
            bool first = true;
            foreach (object item in items)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                NewLine(builder, pretty, depth + 1);
                Write(builder, item, pretty, escape, depth + 1);
            }
            if (!first)
            {
                NewLine(builder, pretty, depth);
            }
            builder.Append(']');
        }

        // A float is written in its own shortest form, not widened to double first (0.1f is 0.1)
        private static void WriteFloatingPoint(StringBuilder builder, float number)
        {
            if (float.IsNaN(number) || float.IsInfinity(number))
            {
                builder.Append("null");
                return;
            }
            builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
        }

        private static void WriteFloatingPoint(StringBuilder builder, double number)
        {
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                builder.Append("null");
                return;
            }
            builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
        }

        private static void WriteString(StringBuilder builder, string text, bool escape)
        {
            builder.Append('"');
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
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
                        if (c < ' ' || (escape && c > '~'))
                        {
                            builder.Append("\\u");
                            builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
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

        private static void NewLine(StringBuilder builder, bool pretty, int depth)
        {
            if (pretty)
            {
                builder.Append('\n');
                builder.Append(' ', depth * 2);
            }
        }

        #endregion

        #region Parsing

        private sealed class Parser
        {
            private readonly string m_json;
            private int m_index;

            public Parser(string json)
            {
                m_json = json;
                m_index = 0;
            }

            public bool AtEnd { get { return m_index >= m_json.Length; } }

            public void SkipWhitespace()
            {
                while (m_index < m_json.Length && char.IsWhiteSpace(m_json[m_index]))
                {
                    m_index++;
                }
            }

            public object ParseValue()
            {
                SkipWhitespace();
                if (AtEnd)
                {
                    throw new FormatException("Unexpected end of JSON");
                }

                char c = m_json[m_index];
                switch (c)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"': return ParseString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default:
                        if (c == '-' || char.IsDigit(c))
                        {
                            return ParseNumber();
                        }
                        throw new FormatException("Unexpected character '" + c + "' at " + m_index);
                }
            }

            private Dictionary<string, object> ParseObject()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                m_index++;
                SkipWhitespace();
                if (Peek() == '}')
                {
                    m_index++;
                    return result;
                }

                while (true)
                {
                    SkipWhitespace();
                    if (Peek() != '"')
                    {
                        throw new FormatException("Expected a key at " + m_index);
                    }
                    string key = ParseString();
                    SkipWhitespace();
                    if (Next() != ':')
                    {
                        throw new FormatException("Expected ':' at " + m_index);
                    }
                    result[key] = ParseValue();
                    SkipWhitespace();
                    char c = Next();
                    if (c == '}')
                    {
                        return result;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' or '}' at " + m_index);
                    }
                }
            }

            private List<object> ParseArray()
            {
                List<object> result = new List<object>();
                m_index++;
                SkipWhitespace();
                if (Peek() == ']')
                {
                    m_index++;
                    return result;
                }

                while (true)
                {
                    result.Add(ParseValue());
                    SkipWhitespace();
                    char c = Next();
                    if (c == ']')
                    {
                        return result;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' or ']' at " + m_index);
                    }
                }
            }

            private string ParseString()
            {
                StringBuilder builder = new StringBuilder();
                m_index++;
                while (true)
                {
                    if (AtEnd)
                    {
                        throw new FormatException("Unterminated string");
                    }
                    char c = m_json[m_index++];
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }

                    char escaped = Next();
                    switch (escaped)
                    {
                        case '"': builder.Append('"'); break;
                        case '\\': builder.Append('\\'); break;
                        case '/': builder.Append('/'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'u':
                            if (m_index + 4 > m_json.Length)
                            {
                                throw new FormatException("Bad unicode escape");
                            }
                            builder.Append((char)int.Parse(m_json.Substring(m_index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            m_index += 4;
                            break;
                        default:
                            throw new FormatException("Bad escape '\\" + escaped + "'");
                    }
                }
            }

            private object ParseNumber()
            {
                int start = m_index;
                bool integer = true;
                if (Peek() == '-')
                {
                    m_index++;
                }
                while (!AtEnd)
                {
                    char c = m_json[m_index];
                    if (char.IsDigit(c))
                    {
                        m_index++;
                    }
                    else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
                    {
                        integer = false;
                        m_index++;
                    }
                    else
                    {
                        break;
                    }
                }

                string text = m_json.Substring(start, m_index - start);
                if (integer)
                {
                    long whole;
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                    {
                        return whole;
                    }
                }

                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                throw new FormatException("Bad number '" + text + "'");
            }

            private void Expect(string word)
            {
                if (string.CompareOrdinal(m_json, m_index, word, 0, word.Length) != 0)
                {
                    throw new FormatException("Expected '" + word + "' at " + m_index);
                }
                m_index += word.Length;
            }

            private char Peek()
            {
                return AtEnd ? '\0' : m_json[m_index];
            }

            private char Next()
            {
                if (AtEnd)
                {
                    throw new FormatException("Unexpected end of JSON");
                }
                return m_json[m_index++];
            }
        }

        #endregion
    }
}
