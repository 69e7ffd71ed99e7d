/*
 * Fills a season-complete popup each time it is enabled: a season title, the season map's
 * completed background, one reward line, and athlete poses set over the following frames. The
 * collect handler clears the campaign service's stored reward and the HUD wallet overrides, then
 * leaves through the attached back-after-animation component.
 */
using UnityEngine;
using CF.Online;
using CF;
using MelriLor.UI;
using UnityEngine.UI;
using System.Collections;

public class UiSeasonCompletePopupManager : MonoBehaviour
{
    #region Inspector Variables
    public UnityEngine.UI.Text SeasonTitle;
    public SmartText RewardText;

    public UiAthleteTeamPosePopulator[] AthletePopulators;

    public Image BackgroundImage;
    #endregion

    void OnEnable()
    {
        int season = AppManager.CampaignModeManager.CurrentMatchSeason;
        BackgroundImage.sprite = AppManager.CampaignModeManager.CurrentSeason.MapAsset.completedBackground;

        // The season index is zero-based here, so season 0 is titled with parameter 1.
        SeasonTitle.SetText(AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Campaign_Season", season + 1));

        var campaignService = AppManager.OnlineServiceManager.GetCFService<CampaignService>();

        var reward = campaignService.SeasonCompleteReward;

        // With no stored reward, the user's wallet is used instead, so the amount shown is the
        // wallet's own total.
        if(reward == null)
            reward = AppManager.User.Wallet;

        // Only the first positive amount in this order is shown; if none is positive and no
        // athletes were drafted, the text keeps whatever it held before.
        if (reward.PremiumCurrency > 0)
        {
            RewardText.SetText(string.Format("+<img=gold1/> {0:N0}", reward.PremiumCurrency));
        }
        else if (reward.RecruitPoints > 0)
        {
            RewardText.SetText(string.Format("+<img=legend/> {0:N0}", reward.RecruitPoints));
        }
        else if (reward.PremiumScoutTickets > 0)
        {
            RewardText.SetText(string.Format("+<img=token1/> {0:N0}", reward.PremiumScoutTickets));
        }
        else if (reward.NewTalentTokens > 0)
        {
            RewardText.SetText(string.Format("+<img=talent/> {0:N0}", reward.NewTalentTokens));
        }
        else if (campaignService.DraftedAthletes.Count > 0)
        {
            RewardText.SetText("+<img=duplicate/>");
        }

        StartCoroutine(PopulateAthletes());
    }

    IEnumerator PopulateAthletes()
    {
        var athletes = AppManager.User.Team.Attackers;

        for (int i = 0; i < AthletePopulators.Length; ++i)
        {
            // Yielding before each assignment spreads the pose setup over several frames; athletes
            // are matched by index, so the team needs at least as many attackers as there are
            // populators.
            yield return 0;
            AthletePopulators[i].AthleteInstance = athletes[i];
        }
    }

    public void OnCollectPressed()
    {
        var campaignService = AppManager.OnlineServiceManager.GetCFService<CampaignService>();

        campaignService.ClearReward();

        AppManager.HUD.TopFramePopulator.ClearOverrideWallets(true);

        GetComponent<UiBackAfterAnimation>().OnBackButtonPressed();
    }
}
