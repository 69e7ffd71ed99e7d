/*
 * Limits the button's tracking to the current one-chance offer. Events are logged only when that
 * offer is an athlete recruiter offer of three-, four- or five-star rarity. Before logging, the
 * context's impression is set to the level-up bundle matching that rarity.
 */
using TrackingCTA;
using UnityEngine;

public class CTAOneChanceOfferEventTracker : CTAButtonEventTracker
{
    protected override void DoLogImpression()
    {
        AthleteRecruiterOffer offer	= AppManager.OffersManager.CurrentOneChanceOffer as AthleteRecruiterOffer;
        if(m_context != null && offer != null && ApplyImpressionTypeForOffer(offer)) m_context.LogImpression();
    }

    protected override void DoLogConversion() {
        AthleteRecruiterOffer offer	= AppManager.OffersManager.CurrentOneChanceOffer as AthleteRecruiterOffer;
        if(m_context != null && offer != null && ApplyImpressionTypeForOffer(offer)) m_context.LogConversion();
    }

    /// <summary>
    /// Sets the shared context's Impression as a side effect, so the log call that follows reports
    /// the value chosen here.
    /// </summary>
    bool ApplyImpressionTypeForOffer(AthleteRecruiterOffer currentOffer)
    {
        switch (currentOffer.athleteRarity)
        {
            case AthleteRarity.ThreeStar:
                m_context.Impression = CTAImpression.LevelUpBundle1IAP;
                return true;

            case AthleteRarity.FourStar:
                m_context.Impression = CTAImpression.LevelUpBundle2IAP;
                return true;

            case AthleteRarity.FiveStar:
                m_context.Impression = CTAImpression.LevelUpBundle3IAP;
                return true;

            // Any other rarity returns false, which leaves the impression as it was and skips the
            // log.
            default:
                return false;
        }
    }
}
