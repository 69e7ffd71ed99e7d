// Stand-in for MelriLor's advertising SDK (rewarded videos by placement name): a placement's video is
// ready once cached while the ad network has fill (VideosAvailable), and showing it plays for
// ShowSeconds of real time and ends as NextOutcome says: watched to the end (closed, user awarded),
// skipped (closed, no award) or failed (invalid). By default the network has no video to give, so no
// ad is ever watched; only a test's own call (VideosAvailable = true, internal: only the tests reach it)
// brings one, watched to the end unless the test sets NextOutcome.
using System.Collections.Generic;

namespace MelriLor.Advertising
{
    /// <summary>How the next video shown ends.</summary>
    public enum VideoOutcome
    {
        Watched,
        Skipped,
        Failed
    }

    public static class Advertising
    {
        private static readonly Dictionary<string, Video> s_videos = new Dictionary<string, Video>();

        /// <summary>Whether the ad network has a video to give (fill): none unless a test says so.</summary>
        internal static bool VideosAvailable = false;

        /// <summary>How long a video plays, in real seconds.</summary>
        public static float ShowSeconds = 0f;

        /// <summary>How the videos shown from now on end.</summary>
        public static VideoOutcome NextOutcome = VideoOutcome.Watched;

        /// <summary>Loads a video for the placement, if the network has one and none is loaded.</summary>
        public static void CacheVideo(string placement)
        {
            Video video;
            if (s_videos.TryGetValue(placement, out video) && (video.State == Video.AdState.Ready || video.State == Video.AdState.Showing))
            {
                return;
            }

            if (VideosAvailable)
            {
                s_videos[placement] = new Video(placement);
            }
            else
            {
                s_videos.Remove(placement);
            }
        }

        /// <summary>Whether a video is loaded and ready to show for the placement.</summary>
        public static bool IsVideoAvailable(string placement)
        {
            Video video;
            return s_videos.TryGetValue(placement, out video) && video.State == Video.AdState.Ready;
        }

        /// <summary>The placement's loaded video (it leaves the cache: a video shows once).</summary>
        public static Video GetVideo(string placement)
        {
            Video video;
            if (!s_videos.TryGetValue(placement, out video))
            {
                return null;
            }

            s_videos.Remove(placement);
            return video;
        }

        /// <summary>Forgets the loaded videos and puts the knobs back.</summary>
        public static void Reset()
        {
            s_videos.Clear();
            VideosAvailable = false;
            ShowSeconds = 0f;
            NextOutcome = VideoOutcome.Watched;
        }
    }

    public class Video
    {
        public enum AdState
        {
            Idle,
            Loading,
            Ready,
            Showing,
            Closed,
            Invalid
        }

        private AdState m_state;
        private float m_showStart;
        private VideoOutcome m_outcome;

        internal Video(string placement)
        {
            Placement = placement;
            m_state = AdState.Ready;
        }

        public string Placement { get; private set; }

        /// <summary>Whether the user watched enough to earn the reward.</summary>
        public bool AwardUser { get; private set; }

        public AdState State
        {
            get
            {
                if (m_state == AdState.Showing && UnityEngine.Time.realtimeSinceStartup - m_showStart >= Advertising.ShowSeconds)
                {
                    Finish();
                }
                return m_state;
            }
        }

        public void Show()
        {
            if (m_state != AdState.Ready)
            {
                return;
            }

            m_state = AdState.Showing;
            m_showStart = UnityEngine.Time.realtimeSinceStartup;
            m_outcome = Advertising.NextOutcome;
        }

        private void Finish()
        {
            switch (m_outcome)
            {
                case VideoOutcome.Watched:
                    AwardUser = true;
                    m_state = AdState.Closed;
                    break;
                case VideoOutcome.Skipped:
                    m_state = AdState.Closed;
                    break;
                default:
                    m_state = AdState.Invalid;
                    break;
            }
        }
    }
}
