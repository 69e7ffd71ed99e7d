using System.Collections.Generic;

namespace MelriLor.PikPikData
{
    /// <summary>
    /// A table of text read from tab-separated lines, as the game's data sheets are exported: the
    /// first line names the columns, each other line is a row. Empty lines and lines starting with
    /// '#' are skipped unless asked for; a cell writes a line break as \n and a tab as \t.
    /// </summary>
    public class TabSeparatedTable
    {
        private readonly string[] m_columns;
        private readonly List<string[]> m_rows = new List<string[]>();
        private readonly List<string[]> m_comments = new List<string[]>();

        public TabSeparatedTable(string text)
        {
            string[] lines = (text ?? string.Empty).Replace("\r", string.Empty).Split('\n');
            m_columns = (lines.Length > 0) ? lines[0].Split('\t') : new string[0];
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Length == 0)
                {
                    continue;
                }

                string[] cells = line.Split('\t');
                for (int c = 0; c < cells.Length; c++)
                {
                    cells[c] = cells[c].Replace("\\n", "\n").Replace("\\t", "\t");
                }

                if (line[0] == '#')
                {
                    m_comments.Add(cells);
                }
                else
                {
                    m_rows.Add(cells);
                }
            }
        }

        /// <summary>The column names of the first line.</summary>
        public string[] Columns { get { return m_columns; } }

        /// <summary>The data rows.</summary>
        public List<string[]> Rows { get { return m_rows; } }

        /// <summary>The row whose first cell is the marker (a '#' line), or null.</summary>
        public string[] FindCommentRow(string marker)
        {
            for (int i = 0; i < m_comments.Count; i++)
            {
                if (m_comments[i].Length > 0 && m_comments[i][0].Trim() == marker)
                {
                    return m_comments[i];
                }
            }
            return null;
        }
    }
}
