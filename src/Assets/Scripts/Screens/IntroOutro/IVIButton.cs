/*
 * Drives a rewarded-video button through four display states, switching which of three configured
 * GameObjects is visible and raising ButtonStateChanged after each assignment. On enable, the
 * current network status sets the first state: Offline, Available if the ad manager already has a
 * video for the placement, or else Loading, after asking the manager to cache videos. While
 * Loading, Update switches to NoVideo once ten seconds pass, and in any non-Available state it
 * keeps polling readiness. Pressing watch shows an overlay, waits briefly, plays the video and
 * passes the reward flag on through VideoWatched.
 */
using System.Collections;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.Events;

public class IVIButton : MonoBehaviour
{
    [System.Serializable]
    public class VideoWatchedEvent : UnityEvent<bool>
    {
    }

    [System.Serializable]
    public class ButtonStateEvent : UnityEvent<ButtonState>
    {
    }

    /// <summary>
    /// Each value maps to a visibility pattern in the CurrentState setter; NoVideo and Offline both
    /// show UnavailableState and differ only in the localisation key they set.
    /// </summary>
    public enum ButtonState
    {
        Available,

        Loading,

        NoVideo,

        Offline
    }

    [System.Serializable]
    public struct IVIButtonSetup
    {
        public GameObject AvailableState;
        public GameObject LoadingState;
        public GameObject UnavailableState;
        public LocaliseText UnavailableText;
    }

    /// <summary>
    /// Seconds Update lets the button stay in Loading before it gives up and switches to NoVideo.
    /// </summary>
    private const float WAIT_FOR_VIDEO_TIME = 10.0f;

    [SerializeField] private CFAdManager.VideoPlacement m_placement;
    [SerializeField] private VideoWatchedEvent VideoWatched;
    [SerializeField] private ButtonStateEvent ButtonStateChanged;
    [SerializeField] private IVIButtonSetup m_setup;

    private ButtonState m_currentState;
    private float m_loadTimer;
    private CFAdManager m_adManager;
    
    public ButtonState CurrentState
    {
        get { return m_currentState; }
        // Assigning a state re-applies visibility and fires ButtonStateChanged even when the new
        // value equals the old one, so listeners can receive the same state repeatedly.
        private set
        {
            m_currentState = value;

            switch (m_currentState)
            {
                case ButtonState.Available:
                    UIExtensions.Show(m_setup.AvailableState);
                    UIExtensions.Hide(m_setup.UnavailableState);
                    UIExtensions.Hide(m_setup.LoadingState);
                    break;
                case ButtonState.Loading:
                    UIExtensions.Hide(m_setup.AvailableState);
                    UIExtensions.Hide(m_setup.UnavailableState);
                    UIExtensions.Show(m_setup.LoadingState);

                    // Need to reset the load timer
                    m_loadTimer = 0.0f;
                    break;
                case ButtonState.NoVideo:
                    UIExtensions.Hide(m_setup.AvailableState);
                    UIExtensions.Show(m_setup.UnavailableState);
                    UIExtensions.Hide(m_setup.LoadingState);
                    UIExtensions.SetKey(m_setup.UnavailableText, "IVIButton_NoVideo");

                    m_loadTimer = WAIT_FOR_VIDEO_TIME;

                    break;
                case ButtonState.Offline:
                    UIExtensions.Hide(m_setup.AvailableState);
                    UIExtensions.Show(m_setup.UnavailableState);
                    UIExtensions.Hide(m_setup.LoadingState);
                    UIExtensions.SetKey(m_setup.UnavailableText, "Common_Offline");

                    break;
                default:
                    break;
            }

            ButtonStateChanged.Invoke(m_currentState);
        }
    }

    private void OnEnable()
    {
        m_adManager = AppManager.AdManager;
        NetworkState.NetworkStateChanged += OnNetworkStateChanged;
        // Calls the handler directly with the current status so the button shows a valid state at
        // once, without waiting for the next change event.
        OnNetworkStateChanged(NetworkState.CurrentState);
    }

    private void OnDisable()
    {
        if (AppManager.Exists)
        {
            NetworkState.NetworkStateChanged -= OnNetworkStateChanged;
        }
    }

    private void Update()
    {
        // Check if we failed
        if (m_currentState == ButtonState.Loading)
        {
            m_loadTimer += Time.deltaTime;

            // Example: at 60 frames per second deltaTime is about 0.0167, so after roughly 600
            // frames in Loading the timer exceeds 10 and the state becomes NoVideo.
            if (m_loadTimer > WAIT_FOR_VIDEO_TIME)
            {
                CurrentState = ButtonState.NoVideo;
            }
        }

        // Now check if we're available. We do this AFTER the fallback because we might have just 
        // been waiting for the network to come back
        if (m_currentState != ButtonState.Available && m_adManager)
        {
            // This poll also runs in Offline and NoVideo, so a video that becomes ready later
            // makes the button Available without a network event.
            if (m_adManager.IsVideoReady(m_placement))
            {
                CurrentState = ButtonState.Available;
            }
        }
    }

    private void OnNetworkStateChanged(NetworkState.Status status)
    {
        if (status == NetworkState.Status.Offline)
        {
            CurrentState = ButtonState.Offline;
        }
        else if (m_adManager && m_adManager.IsVideoReady(m_placement))
        {
            CurrentState = ButtonState.Available;
        }
        else
        {
            if (m_adManager)
            {
                // Caching lets Update's readiness poll find a video later, and entering Loading
                // resets the timeout timer to zero.
                m_adManager.CacheVideos();
            }

            CurrentState = ButtonState.Loading;
        }
    }

    public void OnWatchPressed()
    {
        if (NetworkState.CurrentState == NetworkState.Status.Offline)
        {
            // The error context carries this method as its callback, so the popup can retry the
            // press.
            AppManager.AppState.CurrentErrorContext = ErrorContext.CreateOfflineContext(OnWatchPressed, true);
            AppManager.TransitionManager.ShowPopup("GenericErrorPopup");
        }
        else
        {
            StartCoroutine(WatchVideoFlow());
        }
    }

    private IEnumerator WatchVideoFlow()
    {
        // This overlay stays up while the video starts, and OnIVIWatched hides it when the ad
        // manager reports back.
        var darkenator = CFUtilities.GetServerRequestDarkenator();
        if (darkenator != null)
        {
            darkenator.Initialise(true, true, true);
            darkenator.Show();
        }

        yield return new WaitForSeconds(0.2f);

        AppManager.AdManager.ShowVideo(m_placement, OnIVIWatched);
    }

    private void OnIVIWatched(bool reward)
    {
        var darkenator = CFUtilities.GetServerRequestDarkenator();
        if (darkenator != null)
        {
            darkenator.Hide();
        }

        // The reward flag comes straight from the ad manager's callback, and listeners decide what
        // it grants.
        VideoWatched.Invoke(reward);
    }
}
