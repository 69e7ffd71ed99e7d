using System.Collections.Generic;
using System.Linq;
using CF.Online;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Recruiting (the gacha), matchups and missed recruits.</summary>
public class RecruitTests
{
    private static bool Recruit(RecruitmentType type, AthleteRarity rarity = AthleteRarity.OneStar)
    {
        var request = new RecruitRequest();
        App.Complete(request.Run((int)type, (int)rarity));
        return request.IsSuccessful;
    }

    /// <summary>A popup whose content (its first child) the popup shows and hides.</summary>
    private static T Popup<T>() where T : MonoBehaviour
    {
        var popup = StoreTests.Prefab<T>();
        var canvas = TestScene.UiObject("Canvas");
        canvas.transform.SetParent(popup.transform, false);
        canvas.transform.SetSiblingIndex(0);
        TestScene.Frames(1);
        return popup;
    }

    [Fact]
    public void APackRecruitPaysItsCostAndItsAthletesAndPlaysJoinTheCollection()
    {
        var app = App.OnTitle();
        {
            StoreTests.QASetWallet("pc", 900);
            var result = Popup<RecruitmentResultPopupManager>();
            Assert.False(result.transform.GetChild(0).gameObject.activeSelf);

            Assert.True(Recruit(RecruitmentType.PremiumPack));
            Assert.Equal(0, AppManager.User.Wallet.PremiumCurrency);
            List<AthleteRecruitData> athletes = AppManager.RecruitmentManager.DraftedAthletes;
            Assert.Equal(10, athletes.Count);
            Assert.Equal(5, AppManager.RecruitmentManager.DraftedPlays.Count);
            Assert.All(athletes, a => Assert.Same(a.Athlete, AppManager.User.AthleteCollection.GetAthleteById(a.Athlete.Definition.Id)));
            Assert.All(AppManager.RecruitmentManager.DraftedPlays, p => Assert.Same(p.Play, AppManager.User.PlayCollection.GetPlayById(p.Play.Definition.Id, false)));

            // The result popup shows the first two athletes drawn
            result.LaunchPopup();
            Assert.True(result.transform.GetChild(0).gameObject.activeSelf);
            Assert.Same(athletes[0].Athlete, result.DefenderCard.AthleteInstance);
            Assert.Same(athletes[1].Athlete, result.AttackerCard.AthleteInstance);

            // Another pack can't be paid: the server refuses it, and nothing changes
            Assert.False(Recruit(RecruitmentType.PremiumPack));
            Assert.Equal(0, AppManager.User.Wallet.PremiumCurrency);
            Assert.Same(athletes, AppManager.RecruitmentManager.DraftedAthletes);
        }
    }

    [Fact]
    public void ThePremiumRecruitSpendsAScoutTicketBeforeGoldAndTheFreeOneWaitsForItsTimer()
    {
        App.OnTitle();
        {
            StoreTests.QASetWallet("gt1", 1);
            StoreTests.QASetWallet("pc", 100);
            Assert.True(Recruit(RecruitmentType.Premium));
            Assert.Equal(0, AppManager.User.Wallet.PremiumScoutTickets);
            Assert.Equal(100, AppManager.User.Wallet.PremiumCurrency);
            Assert.True(Recruit(RecruitmentType.Premium));
            Assert.Equal(0, AppManager.User.Wallet.PremiumCurrency);
            Assert.Single(AppManager.RecruitmentManager.DraftedAthletes);
            Assert.Equal(2, AppManager.RecruitmentManager.DraftedPlays.Count);

            // The free scout, when due, starts its four-hour timer; while the timer runs it is refused
            if (AppManager.RecruitmentManager.ScoutTimeRemaining() == 0)
            {
                Assert.True(Recruit(RecruitmentType.Free));
                Assert.InRange(AppManager.RecruitmentManager.ScoutTimeRemaining(), 4 * 3600 - 60, 4 * 3600 + 5);
            }
            Assert.True(AppManager.RecruitmentManager.ScoutTimeRemaining() > 0);
            Assert.False(Recruit(RecruitmentType.Free));
        }
    }

    [Fact]
    public void ACardAndAPlayAreSwappedForOnesOfTheCollection()
    {
        App.OnTitle();
        {
            StoreTests.QASetWallet("rp", 900);
            Assert.True(Recruit(RecruitmentType.ByRarity, AthleteRarity.ThreeStar));
            AthleteInstance recruited = Assert.Single(AppManager.RecruitmentManager.DraftedAthletes).Athlete;
            AthletePosition position = recruited.Definition.Position;
            AthleteInstance current = AppManager.User.Team.GetAthlete(position);
            if (current == recruited)
            {
                current = Enumerable.Range(0, AppManager.User.AthleteCollection.Count).Select(i => AppManager.User.AthleteCollection.GetAthlete(i))
                    .First(a => a != recruited && a.Definition.Position == position);
                AppManager.User.Team.ReplaceAthlete(recruited, current);
            }

            var cards = Popup<SelectCardPopupManager>();
            cards.CardHolders = Enumerable.Range(0, 4).Select(i => StoreTests.Prefab<UiAthleteCardPopulator>()).ToList();
            var teamSlot = StoreTests.Prefab<UiAthleteCardPopulator>();
            teamSlot.AthleteInstance = current;
            cards.LaunchPopup(teamSlot);
            Assert.True(cards.transform.GetChild(0).gameObject.activeSelf);
            var shown = cards.CardHolders.Where(c => c.gameObject.activeSelf).Select(c => c.AthleteInstance).ToList();
            Assert.All(shown, a => Assert.Equal(position, a.Definition.Position));
            Assert.Contains(recruited, shown);
            Assert.Contains(current, shown);

            cards.SetNewCard(cards.CardHolders.First(c => c.AthleteInstance == recruited));
            Assert.Same(recruited, AppManager.User.Team.GetAthlete(position));
            Assert.Same(recruited, teamSlot.AthleteInstance);
            Assert.False(cards.transform.GetChild(0).gameObject.activeSelf);

            // A play: the playbook's play, then the collection's plays not in the playbook
            PlayBook playbook = AppManager.User.PlayBook;
            PlayInstance inBook = playbook.GetPlay(0);
            var plays = Popup<SelectPlayPopupManager>();
            plays.PlayCardHolders = Enumerable.Range(0, 20).Select(i => StoreTests.Prefab<MatchPlayCard>()).ToList();
            var playSlot = StoreTests.Prefab<MatchPlayCard>();
            playSlot.SetPlayInstance(inBook);
            plays.LaunchPopup(playSlot);
            var offered = plays.PlayCardHolders.Where(c => c.gameObject.activeSelf).Select(c => c.GetPlayInstance()).ToList();
            Assert.Same(inBook, offered[0]);
            Assert.True(offered.Count > 1, "the collection holds plays that are not in the playbook");
            Assert.DoesNotContain(offered, PlayBook.IsSpecialTeamsPlay);
            PlayInstance chosen = offered[1];

            plays.SetNewCard(plays.PlayCardHolders[1]);
            Assert.Same(chosen, playbook.GetPlay(0));
            Assert.Same(chosen, playSlot.GetPlayInstance());
        }
    }

    [Fact]
    public void TheOddsPopupShowsTheOddsOfTheGameData()
    {
        App.OnTitle();
        {
            StoreTests.QASetWallet("ntt", 0);
            var odds = StoreTests.Prefab<UiTalentSearchOddsPopupManager>();
            var texts = Enumerable.Range(0, 15).Select(i => TestScene.UiObject("Odds" + i, odds.transform).AddComponent<Text>()).ToArray();
            odds.gameObject.SetActive(false);
            TestScene.SetField(odds, "m_oddsTextArray", texts);
            odds.gameObject.SetActive(true);
            Assert.True(App.RunUntil(() => ((GameObject)StoreTests.Field(odds, "m_infoPanel")).activeSelf), "the odds came");

            // By rarity (one star first), the free, premium and pack recruits: Resources/Data/GachaChanceData.json
            Assert.Equal("70.0 %", texts[0].text);
            Assert.Equal("0.0 %", texts[1].text);
            Assert.Equal(Color.grey, texts[1].color);
            Assert.Equal("35.0 %", texts[2 * 3 + 1].text);
            Assert.Equal("3.0 %", texts[4 * 3 + 2].text);
            Assert.False(((GameObject)StoreTests.Field(odds, "m_eventIncreasedChanceBanner")).activeSelf);
        }
    }

    [Fact]
    public void MatchupsAreFoundWhileGamesAreLeftAndMoreAreBought()
    {
        App.OnTitle();
        {
            Assert.NotNull(AppManager.MultiplayerManager.CurrentTournament);
            if (!AppManager.MultiplayerManager.HasGamesLeft)
            {
                StoreTests.QASetWallet("pc", 20);
                App.Complete(new BuyFindMatchupsRequest().Run());
            }
            var find = new FindMatchupsRequest();
            App.Complete(find.Run());
            Assert.True(find.IsSuccessful);

            // The tournament's games are played out: no more matchups
            var tournament = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();
            while (AppManager.MultiplayerManager.HasGamesLeft)
            {
                var result = tournament.SubmitMatchResult(new Dictionary<string, object> { { "points", 0 }, { "won", false } });
                Assert.True(App.RunUntil(() => result.IsComplete) && result.IsSuccessful, "a game's result was taken");
            }
            find = new FindMatchupsRequest();
            App.Complete(find.Run());
            Assert.False(find.IsSuccessful);

            // More games are bought with gold
            StoreTests.QASetWallet("pc", 20);
            var buy = new BuyFindMatchupsRequest();
            App.Complete(buy.Run());
            Assert.True(buy.IsSuccessful);
            Assert.Equal(0, AppManager.User.Wallet.PremiumCurrency);
            Assert.Equal(0, AppManager.MultiplayerManager.GamesPlayed);
            find = new FindMatchupsRequest();
            App.Complete(find.Run());
            Assert.True(find.IsSuccessful);

            // Without the gold, none are bought
            buy = new BuyFindMatchupsRequest();
            App.Complete(buy.Run());
            Assert.False(buy.IsSuccessful);
        }
    }

    [Fact]
    public void ARecruitTheAppNeverShowedIsListedAtTheNextStartUntilSeen()
    {
        var app = App.OnTitle();
        {
            // The server runs a pack recruit whose answer never reaches the app (as one made on another device)
            StoreTests.QASetWallet("pc", 900);
            string session = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>().CurrentUser.SessionID;
            string guid = System.Guid.NewGuid().ToString();
            app.Server.Handle("POST", "/cf/recruit/recruit", "{\"type\": 3, \"gacha_guid\": \"" + guid + "\"}", null, session);

            app = App.OnTitle();
            Assert.True(App.RunUntil(() => AppManager.MissedGachaManager.IsDoneProcessing), "the login's last recruit was read");
            Assert.True(AppManager.MissedGachaManager.HasMissedLastGacha);
            Gacha missed = AppManager.MissedGachaManager.LastUnseenGacha;
            Assert.Equal(guid, missed.guid);
            Assert.Equal(10, missed.DraftedAthletes.Count);
            Assert.Equal(5, missed.DraftedPlays.Count);
            Assert.True(App.RunUntil(() => AppManager.GenericAlertManager.HasPendingAlerts), "the alert waits to be shown");
            Assert.Equal(GenericAlertType.MissedGacha, AppManager.GenericAlertManager.NextAlert.AlertType);

            // The hub tells it: the alert's popup comes up over it
            AppManager.TransitionManager.ChangeToScreen("PlayHub");
            Assert.True(App.RunUntil(() => app.Screen == "PlayHub" && !AppManager.TransitionManager.LoadInProgress), "reached PlayHub");
            app.Host.Add(typeof(UiPlayHubManager));
            Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "GenericAlertPopup"), "the hub shows the alert");

            // The alert popup puts in the missed recruit's list: each athlete and play drawn
            var list = StoreTests.Prefab<MissedGachaPopupPopulator>();
            list.gameObject.SetActive(false);
            var alert = StoreTests.Prefab<GenericAlertPopupManager>();
            TestScene.SetField(alert, "m_missedGachaPopup", list.gameObject);
            TestScene.Frames(2);
            var shown = alert.GetComponentsInChildren<MissedGachaPopupPopulator>(true).Single(p => p != list);
            shown.gameObject.SetActive(true);
            Assert.Equal(15, shown.ScrollContent.ElementCount);

            var entry = StoreTests.Prefab<UiMissedGachaEntryPopulator>();
            shown.PopulateChild(entry.gameObject, 0);
            Assert.Equal(missed.DraftedAthletes[0].Athlete.Definition.FullName, entry.AthleteEntry.NameText.text);
            shown.PopulateChild(entry.gameObject, 10);
            Assert.False(entry.AthleteEntry.gameObject.activeSelf);
            Assert.Equal(missed.DraftedPlays[0].Play.Definition.Name, entry.PlayEntry.PlayNameText.text);

            // Closed, it is seen: the next start has nothing missed
            alert.OnPopupClosePressed();
            Assert.False(AppManager.GenericAlertManager.HasPendingAlerts);
            App.OnTitle();
            Assert.True(App.RunUntil(() => AppManager.MissedGachaManager.IsDoneProcessing));
            Assert.False(AppManager.MissedGachaManager.HasMissedLastGacha);
        }
    }
}
