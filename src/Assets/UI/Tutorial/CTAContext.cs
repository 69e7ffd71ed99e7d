using MelriLor.Core;
using UnityEngine;

namespace TrackingCTA
{
    /// <summary>
    /// The tracking context of a call to action on a screen (a button, a gift panel): the owner sets
    /// which offer is on show, logs an impression when it is shown and a conversion when the player
    /// takes it. Counts are kept per offer in the tracking storage, and a conversion only counts
    /// when it answers an impression this context logged.
    /// </summary>
    public class CTAContext : MonoBehaviour
    {
        private const string ImpressionKey = "cta:i";
        private const string ConversionKey = "cta:c";

        [SerializeField]
        private CTAImpression m_impression = CTAImpression.None;

        private CTAImpression m_shownImpression = CTAImpression.None;

        /// <summary>
        /// The offer currently on show.
        /// </summary>
        public CTAImpression Impression
        {
            get { return m_impression; }
            set { m_impression = value; }
        }

        /// <summary>
        /// Records that the current offer was shown.
        /// </summary>
        public void LogImpression()
        {
            if (m_impression == CTAImpression.None)
            {
                return;
            }

            m_shownImpression = m_impression;
            int count = Increment(ImpressionKey, m_impression);
            Log.Info("CTA impression {0} ({1} shown)", m_impression, count);
        }

        /// <summary>
        /// Records that the player took the current offer.
        /// </summary>
        public void LogConversion()
        {
            if (m_impression == CTAImpression.None || m_impression != m_shownImpression)
            {
                return;
            }

            m_shownImpression = CTAImpression.None;
            int count = Increment(ConversionKey, m_impression);
            Log.Info("CTA conversion {0} ({1} taken)", m_impression, count);
        }

        private static int Increment(string prefix, CTAImpression impression)
        {
            TrackingStorage storage = AppManager.TrackingManager != null ? AppManager.TrackingManager.Storage : null;
            if (storage == null)
            {
                return 0;
            }

            string key = prefix + (int)impression;
            int count = storage.GetInt(key, 0) + 1;
            storage.SetInt(key, count);
            return count;
        }
    }
}
