using System;
using System.Collections.Generic;

namespace MelriLor.Analytics
{
    /// <summary>
    /// One analytics event: its name and its attributes. The tracking code builds it and
    /// <see cref="Analytics"/> hands it to every registered <see cref="AnalyticsProvider"/>.
    /// </summary>
    public class AnalyticEvent
    {
        private readonly string m_name;
        private readonly Dictionary<string, IConvertible> m_attributes = new Dictionary<string, IConvertible>();

        public AnalyticEvent(string name)
        {
            m_name = name;
        }

        public string Name { get { return m_name; } }

        public Dictionary<string, IConvertible> Attributes { get { return m_attributes; } }

        /// <summary>
        /// Sets an attribute (replacing one of the same key) and returns the event, so calls chain.
        /// </summary>
        public AnalyticEvent AddAttribute(string key, IConvertible value)
        {
            if (!string.IsNullOrEmpty(key) && value != null)
            {
                m_attributes[key] = value;
            }

            return this;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var attribute in m_attributes)
            {
                parts.Add(attribute.Key + "=" + attribute.Value);
            }

            return string.Format("[AnalyticEvent {0}: {1}]", m_name, string.Join(", ", parts));
        }
    }
}
