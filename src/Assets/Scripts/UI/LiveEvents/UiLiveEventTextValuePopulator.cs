using System.Text;
using UnityEngine;
using MelriLor.Core;

[RequireComponent(typeof(LocaliseText))]
public class UiLiveEventTextValuePopulator : MonoBehaviour
{
    LocaliseText m_text;

    void OnEnable()
    {
        if(m_text == null)
        {
            m_text = GetComponent<LocaliseText>();
            m_text.OnLocalise.AddListener(OnLocalised);
        }

        OnLocalised();
    }

    void OnLocalised()
    {
        var overrideText = m_text.LocalisedText;

        LiveEventDescription currentEvent = null;
        currentEvent = AppManager.LiveEventsManager.CurrentEvent;

        var tournament = AppManager.MultiplayerManager.CurrentTournament;
        var ldb = AppManager.DatabaseManager.LanguageDatabase;

        if(tournament != null && tournament.RulesData != null && currentEvent != null)
        {
            var sb = new StringBuilder();
            for(int text = 0; text < currentEvent.TextValues.Length; ++text)
            {
                var textValue = currentEvent.TextValues[text];
                sb.Length = 0;
                sb.Append('[');
                sb.Append(textValue.Key);
                sb.Append(']');
                var checkKey = sb.ToString();
                if (overrideText.Contains(checkKey))
                {
                    if (!tournament.RulesData.TryGetValue(textValue.Key, out var entryValue))
                    {
                        entryValue = 0;
                    }

                    overrideText = overrideText.Replace(checkKey, ldb.LocalizedFormat(textValue.Format, entryValue));
                }
            }
        }

        m_text.OverrideText = overrideText;
    }
}
