/*
 * Drives the sibling LocaliseText to show the current live event's title, info text or countdown,
 * chosen by m_info in the inspector. OnEnable sets the key every time the object is enabled, using
 * an empty key when no event is available, and subscribes OnLocalised; OnDisable removes that
 * listener. For the countdown, OnLocalised formats the localised text with the time remaining, or
 * "--" without an event, and Update calls it every frame so the timer ticks.
 */
using UnityEngine;

[RequireComponent(typeof(LocaliseText))]
public class UiLiveEventInfoPopulator : MonoBehaviour
{
    public enum LiveEventInfo
    {
        Title,
        Info,
        ExpiryTime
    }

    [SerializeField]
    LiveEventInfo m_info;

    LocaliseText m_localiseText;

    void OnEnable() 
    {
        m_localiseText = GetComponent<LocaliseText>();
        m_localiseText.OnLocalise.AddListener(OnLocalised);

        var eventAvailable = AppManager.LiveEventsManager.EventAvailable;

        switch (m_info) 
        {
            case LiveEventInfo.Title:
                m_localiseText.SetKey(eventAvailable ? AppManager.LiveEventsManager.CurrentEvent.TitleKey : "");
                break;
            case LiveEventInfo.Info:
                m_localiseText.SetKey(eventAvailable ? AppManager.LiveEventsManager.CurrentEvent.InfoKey : "");
                break;
            case LiveEventInfo.ExpiryTime:
                m_localiseText.SetKey(eventAvailable ? "Common_Timer_EndsIn" : "");
                // Run immediately so the countdown text appears without waiting for a localise
                // event.
                OnLocalised();
                break;
        }
    }

    void OnDisable()
    {
        if (m_localiseText != null)
        {
            m_localiseText.OnLocalise.RemoveListener(OnLocalised);
        }
    }

    void Update()
    {
        if (m_info == LiveEventInfo.ExpiryTime)
        {
            OnLocalised();
        }
    }

    void OnLocalised() 
    {
        if (m_info != LiveEventInfo.ExpiryTime)
        {
            return;
        }

        if (AppManager.LiveEventsManager.EventAvailable)
        {
            // The localised "Common_Timer_EndsIn" text is used as the format string, so its {0}
            // placeholder receives the formatted time.
            m_localiseText.OverrideText = string.Format(m_localiseText.LocalisedText,CFUtilities.GetFormattedTimeRemaining(AppManager.LiveEventsManager.GetTimeRemaining()));
        }
        else 
        {
            m_localiseText.OverrideText = string.Format(m_localiseText.LocalisedText,"--");     
        }
    }
}
