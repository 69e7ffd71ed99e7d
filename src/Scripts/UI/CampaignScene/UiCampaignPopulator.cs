/*
 * Controls the campaign tab of the play hub. On entry it fills the tab header, trophy-point labels
 * and map, scrolls to the relevant match, and after a won campaign match runs follow-ups:
 * season-complete popup, drafted-athlete takeover, post-match story, qualification explanation and
 * rate-game prompt. The conversation steps are chained through UiTalkingHeadsManager.OnFinished,
 * each handler unsubscribing itself and subscribing the next, so one conversation's end starts the
 * next step. Music follows the visible season after a short frame countdown, which season changes
 * and regained focus restart.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class UiCampaignPopulator : MonoBehaviour
{
    public static bool IsSceneFocused = true;

    public UiPlayHubTabPopulator TabPopulator;
    public UiTalkingHeadsManager TalkingHeads;
    public GameObject Content;
    public Text[] TrophyPoints;
    public MapScrollSeasonsUpdater mapScrollUpdater;


    private bool m_initialized;
    private Coroutine m_contentScroll;

    private string m_notEnoughTrophiesToQualifyKey = "Nuf_PlayoffQualify";

    /// <summary>
    /// Frames left before the music logic runs; it starts at 3, so the first check happens on the
    /// third Update.
    /// </summary>
    private int m_musicLogicCountdown = 3;
    /// <summary>
    /// -1 makes the next DoCampaignMusicLogic play a track even when the season has not changed.
    /// </summary>
    private int m_currentMusicIndex = -1;

    void Update()
    {
        // Counts down once per frame and fires only when reaching 0; e.g. queueing sets 3, frames
        // give 2, 1, 0 and music is chosen on the third.
        if(m_musicLogicCountdown > 0)
        {
            m_musicLogicCountdown--;

            if(m_musicLogicCountdown == 0)
            {
                DoCampaignMusicLogic();
            }
        }
    }

    private void OnEnable()
    {
        IsSceneFocused = true;
        PopulateTab();
        MapScrollSeasonsUpdater.SeasonChanged += _QueueCampaignMusicLogic;
    }

    private void OnDisable()
    {
        MapScrollSeasonsUpdater.SeasonChanged -= _QueueCampaignMusicLogic;
        // Both follow-up handlers are removed too, so a conversation finishing while disabled does
        // not run them.
        UiTalkingHeadsManager.OnFinished -= ShowEnoughTrophiesToQualifyConversation;
        UiTalkingHeadsManager.OnFinished -= ShowRateGamePopup;
    }

    private void OnSceneRegainedFocus()
    {
        IsSceneFocused = true;
        // Passing true clears the remembered season so the season's track is played again on
        // return.
        QueueCampaignMusicLogic(true);

        // check results when we re-open the campaign scene (i.e. when we return from the match)
        if (TabPopulator != null && TabPopulator.Selected)
        {
            StartCoroutine(CheckMatchResults());
        }
        
    }

    private void OnSceneLostFocus()
    {
        IsSceneFocused = false;
    }

    public void PopulateTab()
    {
        if (TabPopulator != null)
        {
            TabPopulator.TimerVisible = true;
            TabPopulator.ExtraVisible = false;

            int season = AppManager.CampaignModeManager.ProgressMatchSeasonToComplete;
            // Past the last season the header is blank instead of naming a season with no
            // definition.
            if (season < AppManager.DatabaseManager.CampaignSeasonDatabase.Count)
            {
                TabPopulator.TimerText =
                    AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Campaign_Season",
                        season + 1);
            }
            else
            {
                TabPopulator.TimerText = string.Empty;
            }


            // The notify flag shows only when match progress is at 0.
            if (AppManager.CampaignModeManager.ProgressMatchLevelToComplete == 0)
            {
                TabPopulator.ShowNotifyFlag(true);
            }
            else
            {
                TabPopulator.ShowNotifyFlag(false);
            }
        }
    }

    public void OnEnter()
    {
        PopulateTab();

        var localisationDB = AppManager.DatabaseManager.LanguageDatabase;
        var costOverrides = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser();

        for (int i = 0; i < TrophyPoints.Length; ++i)
        {
            // Points default to 1 when the cost definition has fewer entries than labels; e.g.
            // entries [1,2] with three labels give 1, 2, 1. A value of 1 uses the singular key,
            // more the plural.
            int points = 1;
            if (i < costOverrides.SeasonPointsPerCup.Length)
            {
                points = costOverrides.SeasonPointsPerCup[i];
            }
            TrophyPoints[i].SetText(localisationDB.TranslateWithParameters(points > 1 ? "Campaign_BeatTeam_Points" : "Campaign_BeatTeam_Point", points));
        }

        Populate();

        StartCoroutine(CheckMatchResults());
    }

    void Populate()
    {
        if (!m_initialized)
        {
            // The camera starts on the season of the match just played, or on the progress season
            // when no match is current (-1).
            int season = AppManager.CampaignModeManager.CurrentMatchSeason != -1 ? AppManager.CampaignModeManager.CurrentMatchSeason : AppManager.CampaignModeManager.ProgressMatchSeasonToComplete;

            mapScrollUpdater.InitializeMapCameraAtSeason(season);

            // Set before scrolling, so later OnEnter calls skip map setup and the scroll.
            m_initialized = true;

            if (m_contentScroll != null)
            {
                // Stops any earlier scroll so only one ScrollToMatch runs at a time.
                StopCoroutine(m_contentScroll);
            }
            m_contentScroll = StartCoroutine(ScrollToMatch());
            mapScrollUpdater.RepopulateCurrentMapView();
        }
    }

    IEnumerator CheckMatchResults()
    {
        // Only a won campaign match has follow-ups; otherwise the coroutine ends without resetting
        // CurrentMatchMeta.
        if (AppManager.CurrentMatchMeta == null || !AppManager.CurrentMatchMeta.IsCampaignOpponent || !AppManager.CurrentMatchMeta.UserWon)
        {
            yield break;
        }

        CF.Online.CampaignService campaignService = AppManager.OnlineServiceManager.GetCFService<CF.Online.CampaignService>();

        // A season-complete reward takes precedence: it waits for any scene load to finish, shows
        // the popup and stops the chain.
        if (campaignService.SeasonCompleteReward != null)
        {
            while (AppManager.TransitionManager.LoadInProgress)
            {
                yield return 0;
            }

            AppManager.TransitionManager.ShowPopup("SeasonCompletePopup");
            yield break;
        }

        // make sure prestige points are just replenished, not overwritten	
        AppManager.HUD.TopFramePopulator.ClearOverrideWallets();

        // Drafted athletes lead to the talent takeover screen instead of the story chain.
        if (campaignService.DraftedAthletes != null && campaignService.DraftedAthletes.Count > 0)
        {
            while (AppManager.TransitionManager.LoadInProgress)
            {
                yield return 0;
            }

            AppManager.RecruitmentManager.PostCampaignSeason();

            AppManager.AppState.TalentTakeoverCause = AppState.TalentTakeoverCauses.CampaignReward;
            AppManager.TransitionManager.ChangeToScreen("TalentTakeover", false, false);

            yield break;
        }

        bool popup_shown = false;
        CampaignModeManager campaignMan = AppManager.CampaignModeManager;
        int matchIndex = campaignMan.CurrentMatchLevelIndex;
        CampaignSeasonMatch match = campaignMan.CurrentMatch;

        // Subscribed before a story starts so its end continues the chain; when no story shows,
        // the handler is called directly and unsubscribes itself.
        UiTalkingHeadsManager.OnFinished += ShowEnoughTrophiesToQualifyConversation;

        // SeenPostMatchStory holds the highest match index whose story was handled, so each story
        // shows once; it advances even when the conversation is not found.
        if (match != null && !string.IsNullOrEmpty(match.PostMatchStory)
            && campaignMan.SeenPostMatchStory < matchIndex)
        {
            ConversationResource story
                = AppManager.DatabaseManager.ConversationDatabase.GetConversation(match.PostMatchStory);
            if (story != null)
            {
                popup_shown = true;
                TalkingHeads.Initialise(story);
                TalkingHeads.Show();
            }
            campaignMan.SeenPostMatchStory = matchIndex;
        }

        if (!popup_shown)
        {
            ShowEnoughTrophiesToQualifyConversation();
        }

        // Reset after the chain starts, so a later check does not repeat these follow-ups.
        AppManager.CurrentMatchMeta.Reset();
    }

    public void ShowEnoughTrophiesToQualifyConversation()
    {
        // Unsubscribes first so one OnFinished event runs this only once.
        UiTalkingHeadsManager.OnFinished -= ShowEnoughTrophiesToQualifyConversation;

        CampaignModeManager campaignMan = AppManager.CampaignModeManager;
        bool bSeenCampaignTutorialMessage = AppManager.User.ContextNUF[ContextNUF.Campaign_ExplainQualification];

        // if you hit the end of a chapter, don't have enough trophies to qualify for the playoffs AND you haven't seen the explanation...
        if (((campaignMan.CurrentMatchLevel + 1) == (CampaignModeManager.TotalNumberOfLevelsInSeason - 1))
        && (bSeenCampaignTutorialMessage == false)
        && (campaignMan.HasEnoughTrophiesForBowlGame(campaignMan.CurrentMatchSeason) == false))
        {
            // The explanation's end leads on to the rate-game check, which the else branch calls
            // directly.
            UiTalkingHeadsManager.OnFinished += ShowRateGamePopup;

            // override the story you see straight after a match and make it show the qualification explanation instead..
            TalkingHeads.Initialise(AppManager.DatabaseManager.ConversationDatabase.GetConversation(m_notEnoughTrophiesToQualifyKey));
            TalkingHeads.Show();

            // flag the NUF as seen and update on the server...
            AppManager.User.ContextNUF[ContextNUF.Campaign_ExplainQualification] = true;
            // The local flag is already set before this request starts, so the explanation is not
            // shown again here whatever the request's outcome.
            CF.Online.PushContextualNufRequest request = new CF.Online.PushContextualNufRequest();
            StartCoroutine(request.Run());
        }
        else
        {
            ShowRateGamePopup();
        }
    }

    public void ShowRateGamePopup()
    {
        UiTalkingHeadsManager.OnFinished -= ShowRateGamePopup;
        CampaignModeManager campaignMan = AppManager.CampaignModeManager;

        //Hardcoded to when you first get to the semi-final and final season win
        if (campaignMan.CurrentMatchLevelIndex == 4 || campaignMan.CurrentMatchLevelIndex == 13)
        {
            // A stored value of 0 shows the prompt; any other value skips it.
            int hasRatedGame = AppManager.TrackingManager.Storage.GetInt("rg:rgs");
            if(hasRatedGame == 0)
            {
                // The popup opens through a UiChangeSceneButton added to this object and pressed
                // at once; each qualifying call adds another such component.
                UiChangeSceneButton ChangeSceneButton =
                    this.gameObject.AddComponent<UiChangeSceneButton>();

                ChangeSceneButton.TargetScene = "RateGamePopup";

                ChangeSceneButton.ButtonPressed();
            }
            
        }
    }

    /// <summary>
    /// Parameterless form used for the SeasonChanged subscription; it queues without clearing the
    /// remembered season.
    /// </summary>
    private void _QueueCampaignMusicLogic()
    {
        QueueCampaignMusicLogic();
    }

    public void QueueCampaignMusicLogic(bool resetPrevious = false)
    {
        if(resetPrevious)
        {
            m_currentMusicIndex = -1;
        }

        m_musicLogicCountdown = 3;
    }

    public void DoCampaignMusicLogic()
    {
        // Outside the campaign tab nothing changes, so m_currentMusicIndex keeps its value for the
        // next queued check.
        if (AppManager.AppState.PlayHubTab == AppState.PlayHubTabs.Campaign)
        {
            var SeasonIndex = mapScrollUpdater.CurrentSeasonIndex;

            // has it changed?
            if (m_currentMusicIndex == SeasonIndex)
                return;

            m_currentMusicIndex = SeasonIndex;

            // Seasons 0–5 each have an ambient loop; any other index plays nothing but is still
            // remembered.
            switch (m_currentMusicIndex)
            {
                case 0:
                    AppManager.AudioManager.PlayMusic("BigRockBowlAmbientLoop");
                    break;
                case 1:
                    AppManager.AudioManager.PlayMusic("SequoiaBowlAmbientLoop");
                    break;
                case 2:
                    AppManager.AudioManager.PlayMusic("JazzBowlAmbientLoop");
                    break;
                case 3:
                    AppManager.AudioManager.PlayMusic("PrairieBowlAmbientLoop");
                    break;
                case 4:
                    AppManager.AudioManager.PlayMusic("BelleBowlAmbientLoop");
                    break;
                case 5:
                    AppManager.AudioManager.PlayMusic("GalaBowlAmbientLoop");
                    break;
            }
        }
    }

    public void OnTabBecomesActive(bool active)
    {
        Content.SetActive(active);
    }

    IEnumerator ScrollToMatch()
    {
        // Scrolling waits until the content is active in the hierarchy.
        yield return new WaitUntil(() => Content.activeInHierarchy);

        int season = AppManager.CampaignModeManager.ProgressMatchSeasonToComplete;
        int match = AppManager.CampaignModeManager.ProgressNormalizedMatchToComplete;

        bool animate = true;

        // When a match was just played and it is not the one right before the progress point, the
        // map jumps to it without animation; e.g. replaying an old match returns to it, while
        // winning the latest match animates to the next one.
        if (AppManager.CampaignModeManager.CurrentMatchSeason != -1 &&
            AppManager.CampaignModeManager.CurrentMatchLevel != -1 &&
            AppManager.CampaignModeManager.CurrentMatchLevelIndex + 1 !=
            AppManager.CampaignModeManager.ProgressMatchLevelToComplete)
        {
            season = AppManager.CampaignModeManager.CurrentMatchSeason;
            match = AppManager.CampaignModeManager.CurrentMatchLevel;

            animate = false;
        }

        mapScrollUpdater.ScrollTo(season, match, animate);
    }
}
