using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One group of the user's records screen (overall, offense, defense, special teams): its title,
/// optionally the "this month / all time" column headings, and a row for each record.
/// </summary>
public class UiStatisticGroupPopulator : MonoBehaviour
{
    public LocaliseText Title;
    public GameObject ColumnHeaders;
    public GameObject RowTemplate;
    public Transform Content;

    private readonly List<UiStatisticRowPopulator> m_rows = new List<UiStatisticRowPopulator>();
    private bool m_initialised;

    /// <summary>
    /// Shows the records under the title key; showColumnHeaders shows the column headings above them.
    /// </summary>
    public void PopulateRecords(string titleKey, List<UserRecord> records, bool showColumnHeaders)
    {
        if (!m_initialised)
        {
            m_initialised = true;
            if (Content != null)
            {
                Content.GetComponentsInChildren(true, m_rows);
            }
            if (RowTemplate != null)
            {
                UiStatisticRowPopulator templateRow = RowTemplate.GetComponent<UiStatisticRowPopulator>();
                m_rows.Remove(templateRow);
                RowTemplate.SetActive(false);
            }
        }

        if (Title != null)
        {
            Title.SetKey(titleKey);
        }

        if (ColumnHeaders != null)
        {
            ColumnHeaders.SetActive(showColumnHeaders);
        }

        CFUtilities.PopulateScrollableList(records, m_rows, RowTemplate, Content, true);
    }
}
