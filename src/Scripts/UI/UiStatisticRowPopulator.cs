using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the user's records: the record's name, its value this month and of all time. A
/// sub-category row (passing, running) is indented under the record above it.
/// </summary>
public class UiStatisticRowPopulator : UiPopulator
{
    public LocaliseText RecordName;
    public Text MonthlyValue;
    public Text OverallValue;
    public RectTransform NameTransform;
    public float IndentWidth = 40f;

    private float m_baseNameX = float.NaN;

    public override void Populate<T>(T content)
    {
        if (!(content is UserRecord))
        {
            gameObject.SetActive(false);
            return;
        }

        UserRecord record = (UserRecord)(object)content;

        if (RecordName != null)
        {
            RecordName.SetKey(record.RecordName);
        }

        if (MonthlyValue != null)
        {
            MonthlyValue.text = record.MonthlyValue;
        }

        if (OverallValue != null)
        {
            OverallValue.text = record.OverallValue;
        }

        if (NameTransform != null)
        {
            Vector2 position = NameTransform.anchoredPosition;
            if (float.IsNaN(m_baseNameX))
            {
                m_baseNameX = position.x;
            }

            position.x = m_baseNameX + (record.Indented ? IndentWidth : 0f);
            NameTransform.anchoredPosition = position;
        }
    }
}
