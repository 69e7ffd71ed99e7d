using System.Collections.Generic;
using System.Linq;
using GooglePlayBilling;
using MelriLor.Store;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The store: catalogue, in-app purchases, offers, subscriptions and ads.</summary>
public class StoreTests
{
    // The catalogue identifiers and Google Play ids of the products the tests buy (src/Resources/Store/Products)
    private const string GoldPackSmall = "a65e1f826b891c745e29cc0d80ab41d3";
    private const string GoldPackSmallSku = "com.collegefootball.game.gold_pack_small";
    private const string GoldPackMediumSku = "com.collegefootball.game.gold_pack_medium";
    private const string NewUserPackSku = "com.collegefootball.game.new_user_pack";
    private const string UpsellPackSku = "com.collegefootball.game.non_spender_upsell_pack";
    private const string FourStarOffer = "0e8b8ab966e344569c8daed68d13c946";
    private const string FourStarOfferSku = "com.collegefootball.game.recruiter_offer_four_star";
    private const string VipSku = "com.collegefootball.game.vip_monthly";
    private const int FourStarAthlete = 12;
    private const long Day = 86400L;

    // The tests' own payment, through the billing stand-in's hook: how many purchases of each product are paid
    private static readonly Dictionary<string, int> s_paidMarks = new Dictionary<string, int>();

    /// <summary>The next purchase of this product is paid (each call pays for one purchase).</summary>
    private static void MarkPaid(string productId)
    {
        int count;
        s_paidMarks.TryGetValue(productId, out count);
        s_paidMarks[productId] = count + 1;
        PlayBilling.Paid = TakePaidMark;
    }

    private static bool TakePaidMark(string productId)
    {
        int count;
        if (!s_paidMarks.TryGetValue(productId, out count) || count <= 0)
        {
            return false;
        }
        s_paidMarks[productId] = count - 1;
        return true;
    }

    /// <summary>The app on Title with no purchase paid or owned, and the store's prices in.</summary>
    private static App Launch(System.Action billing = null)
    {
        PlayBilling.Reset();
        s_paidMarks.Clear();
        if (billing != null)
        {
            billing();
        }
        var app = App.OnTitle();
        Assert.True(App.RunUntil(() => AppManager.StoreManager.ProductInfoReceived && AppManager.StoreManager.Catalogue.State == ProductCatalogue.CatalogueState.Latest),
            "the store has the downloaded catalogue and its prices");
        return app;
    }

    /// <summary>Opens the store popup, as the HUD's store button does.</summary>
    private static void OpenStore()
    {
        AppManager.TransitionManager.ShowPopup("StorePopup");
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "StorePopup" && !AppManager.TransitionManager.LoadInProgress));
    }

    /// <summary>A product's populator in the store popup, as the prefab holds it, with its labels and button.</summary>
    private static T ProductPopulator<T>(App app) where T : UiStoreProductPopulator
    {
        return (T)app.Host.Add(typeof(T));
    }

    /// <summary>The store popup's product list, as its prefab has it: each entry names a catalogue product and its populator.</summary>
    private static UiStorePopupManager StorePopup(params KeyValuePair<string, UiStoreProductPopulator>[] products)
    {
        var go = new GameObject("StorePopupManager", typeof(RectTransform));
        go.SetActive(false);
        go.AddComponent<Animator>();
        var popup = go.AddComponent<UiStorePopupManager>();
        popup.SaleTimerText = TestScene.UiObject("SaleTimer", go.transform).AddComponent<MelriLor.UI.SmartText>();
        popup.Products = products.Select(p => new UiStorePopupManager.ProductPopulator { ProductIdentifier = p.Key, UiPopulator = p.Value }).ToArray();
        go.SetActive(true);
        return popup;
    }

    internal static object Field(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f.GetValue(target);
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, name);
    }

    private static int Claims(List<string> received, string path)
    {
        return received.Count(p => p == path);
    }

    private static List<string> Record(App app)
    {
        var received = new List<string>();
        app.Server.Received = (path, query) => { lock (received) received.Add(path); };
        return received;
    }

    [Fact]
    public void StoreShowsTheCataloguesProductsWithTheirPricesAndTheSale()
    {
        var app = Launch(() => PlayBilling.SetPrice(GoldPackSmallSku, "$1.99", 1990000L));
        {
            // A sale starts on the server; the catalogue is downloaded again, as at the next start
            app.Server.StartSale("spring_sale", new[] { GoldPackSmall }, 2 * 3600);
            AppManager.StoreManager.Catalogue.UpdateCatalogue(true);
            Assert.True(App.RunUntil(() => CFUtilities.GetActiveSale() != null), "the downloaded catalogue runs the sale");
            Assert.Equal(new[] { GoldPackSmall }, CFUtilities.GetActiveSale().ProductsIdentifiers);

            OpenStore();
            var small = ProductPopulator<UiStoreProductPopulator>(app);
            var retired = ProductPopulator<UiStoreProductPopulator>(app);
            var popup = StorePopup(new KeyValuePair<string, UiStoreProductPopulator>(GoldPackSmall, small),
                new KeyValuePair<string, UiStoreProductPopulator>("no-longer-sold", retired));
            TestScene.Frames(2);

            Assert.Same(AppManager.StoreManager.Catalogue[GoldPackSmall], small.Product);
            Assert.Equal("$1.99", ((Text)Field(small, "m_priceLabel")).text);
            Assert.True(((Button)Field(small, "m_purchaseButton")).interactable);
            Assert.False(retired.gameObject.activeSelf);
            Assert.True(popup.SaleTimerText.gameObject.activeSelf);
            Assert.Matches(@"^ENDS .* 0(1:59|2:00):\d\d$", popup.SaleTimerText.text);
        }
    }

    [Fact]
    public void APurchaseIsGrantedOnlyWhenPaidAndThenOnce()
    {
        var app = Launch();
        {
            var received = Record(app);
            OpenStore();
            var small = ProductPopulator<UiStoreProductPopulator>(app);
            StorePopup(new KeyValuePair<string, UiStoreProductPopulator>(GoldPackSmall, small));
            int failures = 0;
            int verified = 0;
            System.Action onFailed = () => failures++;
            System.Action onVerified = () => verified++;
            CFStoreManager.OnPurchaseVerificationFailed += onFailed;
            CFStoreManager.OnPurchaseVerified += onVerified;
            try
            {
                int gold = AppManager.User.Wallet.PremiumCurrency;
                int purchases = AppManager.TrackingManager.Storage.GetInt("a:pc", 0);

                // The billing stand-in answers that nothing was paid: the store tells its failure and grants nothing
                small.OnPurchasePressed();
                Assert.True(App.RunUntil(() => failures == 1), "the store told the purchase's failure");
                TestScene.Frames(10);
                Assert.False(AppManager.StoreManager.PurchaseInProgress);
                Assert.Equal(0, verified);
                Assert.Equal(0, Claims(received, "/cf/store/claim_purchase"));
                Assert.Equal(gold, AppManager.User.Wallet.PremiumCurrency);

                // Paid: the receipt is claimed on the server, the wallet grows, and the purchase is consumed
                MarkPaid(GoldPackSmallSku);
                small.OnPurchasePressed();
                Assert.True(App.RunUntil(() => verified == 1), "the server verified the purchase");
                Assert.True(App.RunUntil(() => PlayBilling.Owned.Count == 0 && AppManager.StoreManager.PendingTransactions.Count == 0), "the purchase was consumed and finished");
                Assert.Equal(gold + 100, AppManager.User.Wallet.PremiumCurrency);
                Assert.Equal(1, Claims(received, "/cf/store/claim_purchase"));
                Assert.Equal(purchases + 1, AppManager.TrackingManager.Storage.GetInt("a:pc", 0));

                // Restoring the purchases finds nothing more to claim: the wallet grew once
                AppManager.StoreManager.RestorePurchases();
                TestScene.Frames(20);
                Assert.Equal(1, Claims(received, "/cf/store/claim_purchase"));
                Assert.Equal(gold + 100, AppManager.User.Wallet.PremiumCurrency);
                Assert.Equal(1, failures);
            }
            finally
            {
                CFStoreManager.OnPurchaseVerificationFailed -= onFailed;
                CFStoreManager.OnPurchaseVerified -= onVerified;
                app.Server.Received = null;
            }
        }
    }

    /// <summary>A Google Play purchase's transaction, with no transaction id, as a claim may be sent.</summary>
    private static Transaction Receipt(string productId, string purchaseData, string signature)
    {
        return new AndroidTransaction.AndroidBuilder().SetSignature(signature).SetPurchaseData(purchaseData).SetProductIdentifier(productId).Build();
    }

    [Fact]
    public void AClaimWithoutAPaidReceiptIsRefusedAndTheWalletStays()
    {
        Launch();
        int gold = AppManager.User.Wallet.PremiumCurrency;
        var claim = new CF.Online.ClaimPurchaseRequest();
        App.Complete(claim.Run(Receipt(GoldPackSmallSku, "{\"orderId\":\"GPA.1234-5678-9012-34567\",\"productId\":\"" + GoldPackSmallSku + "\"}", "made-up"), -1));
        Assert.False(claim.IsSuccessful);
        Assert.Equal(gold, AppManager.User.Wallet.PremiumCurrency);
    }

    /// <summary>The device as new to the offers: none made yet, with these matches played and no purchase made.</summary>
    private static void FreshOffers(int normalMatches)
    {
        foreach (var key in new[] { "to:s:NewUserPack", "to:t:NewUserPack", "to:s:NonSpenderUpsellPack", "to:t:NonSpenderUpsellPack" })
        {
            MelriLor.Core.Storage.KeyValueStorage.Remove(key);
        }
        AppManager.TrackingManager.Storage.SetInt("a:nmf", normalMatches);
        AppManager.TrackingManager.Storage.SetInt("a:pc", 0);
        // As at the end of the boot
        AppManager.OffersManager.Initialise();
    }

    private static long Now()
    {
        return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    [Fact]
    public void TimedOffersComeWithTheirConditionsShowTheirTimeLeftAndEndWhenBought()
    {
        var app = Launch(() => PlayBilling.SetPrice(GoldPackMediumSku, "$4.99", 4990000L));
        {
            App.FinishTutorial();
            FreshOffers(6);
            StorePopup();
            Assert.Null(AppManager.OffersManager.CurrentActiveTimedOffer);

            // The seventh match ends: the new user pack goes on sale for three days, against the medium pack's price
            MatchScene.Forfeit(app, MatchScene.Open(app, 0));
            Assert.Equal(TimedOfferType.NewUserPack, AppManager.OffersManager.CurrentActiveTimedOffer.OfferType);
            OpenStore();
            StorePopup();
            var offers = (UiOfferManager)app.Host.Add(typeof(UiOfferManager));
            TestScene.Frames(2);
            Assert.True(offers.OfferNewUserPack.activeSelf);
            Assert.False(offers.NoOffers.activeSelf);
            Assert.Equal(NewUserPackSku, offers.NewUserProductPopulator.Product.PurchaseInformation.ProductIdentifier);
            Assert.Equal("$4.99", ((Text)Field(offers.NewUserProductPopulator, "m_oldPriceLabel")).text);
            Assert.Matches("^Offer ends in (3d 00h|2d 23h)$", offers.NewUserTimer.text);

            // Unpaid, the offer stays on sale
            offers.OnCurrentOfferPurchase();
            TestScene.Frames(10);
            Assert.True(AppManager.OffersManager.CurrentActiveTimedOffer.IsInState(TimedOfferState.Active));

            // Three days later it has run out; a user of eight days who never paid gets the upsell for a day
            MelriLor.Core.Storage.KeyValueStorage.SetValue("to:t:NewUserPack", Now() - 3 * Day);
            MelriLor.SaveLoad.Providers.PlayerPrefsProvider.SetLong("UserStartedDate", Now() - 8 * Day);
            AppManager.OffersManager.Initialise();
            StorePopup();
            TimedOffer upsell = AppManager.OffersManager.CurrentActiveTimedOffer;
            Assert.Equal(TimedOfferType.NonSpenderUpsellPack, upsell.OfferType);
            Assert.InRange(upsell.GetSecondsRemaining(), Day - 5, Day);
            offers.Populate();
            Assert.True(offers.OfferNonSpenderUpsellPack.activeSelf);
            Assert.False(offers.OfferNewUserPack.activeSelf);

            // Paid, it is bought once and offered no more
            int gold = AppManager.User.Wallet.PremiumCurrency;
            MarkPaid(UpsellPackSku);
            offers.OnCurrentOfferPurchase();
            Assert.True(App.RunUntil(() => AppManager.OffersManager.CurrentActiveTimedOffer == null), "the upsell was bought");
            Assert.True(App.RunUntil(() => AppManager.StoreManager.PendingTransactions.Count == 0), "the purchase was finished");
            Assert.Equal(gold + 150, AppManager.User.Wallet.PremiumCurrency);
            Assert.True(upsell.IsInState(TimedOfferState.Purchased));
            StorePopup();
            Assert.Null(AppManager.OffersManager.CurrentActiveTimedOffer);
        }
    }

    /// <summary>
    /// A component on its own object as its prefab holds it: with the prefab's other components (an Animator),
    /// and a blank child for each of its references, filled the same way a few levels down.
    /// </summary>
    internal static T Prefab<T>(params System.Type[] others) where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        foreach (var other in others)
        {
            go.AddComponent(other);
        }
        var component = go.AddComponent<T>();
        FillReferences(component, 0);
        go.SetActive(true);
        return component;
    }

    private static void FillReferences(Component component, int depth)
    {
        if (depth >= 4)
        {
            return;
        }
        for (var t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
        {
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                if (!serialized || f.IsInitOnly || f.GetValue(component) as Object || f.FieldType.IsAbstract
                    || (f.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(f.FieldType)))
                {
                    continue;
                }
                var child = TestScene.UiObject(f.Name, component.transform);
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(component, child);
                    continue;
                }
                Component value = f.FieldType == typeof(RectTransform) || f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType);
                f.SetValue(component, value);
                FillReferences(value, depth + 1);
            }
        }
    }

    /// <summary>Sets the user's wallet on the server, as the QA menu does; the answer brings it to the app.</summary>
    internal static void QASetWallet(string currency, long amount)
    {
        QAUpdateUser(new Dictionary<string, object> { { "wallet", new Dictionary<string, object> { { currency, amount } } } });
    }

    /// <summary>Sets the user's state on the server, as the QA menu does; the answer brings it to the app.</summary>
    internal static void QAUpdateUser(Dictionary<string, object> data)
    {
        var op = AppManager.OnlineServiceManager.GetCFService<CF.Online.QADebugService>().UpdateUser(0, data);
        Assert.True(App.RunUntil(() => op.IsComplete) && op.IsSuccessful, "the QA menu set the user");
    }

    [Fact]
    public void TheOneChanceOfferSellsTheRecruitsBestAthleteWhoIsGrantedWithThePurchase()
    {
        var app = Launch();
        {
            App.FinishTutorial();
            // A recruit draws a four-star athlete; the recruit screen looks for the offer to make
            QAUpdateUser(new Dictionary<string, object>
            {
                { "wallet", new Dictionary<string, object> { { "rp", 1600 } } },
                { "athletes", new List<object> { new Dictionary<string, object> { { "id", FourStarAthlete }, { "num_dupes", 1 } } } }
            });
            var recruit = new CF.Online.RecruitRequest();
            App.Complete(recruit.Run((int)RecruitmentType.ByRarity, (int)AthleteRarity.FourStar));
            Assert.True(recruit.IsSuccessful);
            AppManager.TransitionManager.ChangeToScreen("RecruitScreen");
            Assert.True(App.RunUntil(() => app.Screen == "RecruitScreen" && !AppManager.TransitionManager.LoadInProgress), "reached the recruit screen");
            var offer = AppManager.OffersManager.CurrentOneChanceOffer as AthleteRecruiterOffer;
            Assert.NotNull(offer);
            Assert.Equal(AthleteRarity.FourStar, offer.athleteRarity);
            Assert.Equal(FourStarAthlete, offer.athleteInstance.Definition.Id);
            int dupes = offer.athleteInstance.NumDupes;

            var popup = Prefab<UiOneChanceOfferPopupManager>(typeof(UiBackAfterAnimation), typeof(Animator));
            popup.BackAnimation = popup.GetComponent<UiBackAfterAnimation>();
            TestScene.Frames(2);
            Assert.Equal(offer.athleteInstance.Definition.Name.LastName.ToUpper(), popup.athleteLastName.text);
            Assert.Equal(dupes + "/8", popup.CurrentDupesLabel.text);
            Assert.Same(AppManager.StoreManager.Catalogue[FourStarOffer], popup.oneChanceProductPopulator.Product);

            // Unpaid: nothing is granted
            popup.OnPurchase();
            TestScene.Frames(10);
            Assert.Equal(dupes, AppManager.User.AthleteCollection.GetAthleteById(FourStarAthlete).NumDupes);

            // Paid: the server grants the offer's athlete with the purchase, and the popup closes
            MarkPaid(FourStarOfferSku);
            popup.OnPurchase();
            Assert.True(App.RunUntil(() => AppManager.User.AthleteCollection.GetAthleteById(FourStarAthlete).NumDupes == dupes + 1), "the athlete was granted");
            Assert.True(App.RunUntil(() => AppManager.StoreManager.PendingTransactions.Count == 0), "the purchase was finished");
            Assert.Contains("Exit", popup.GetComponent<Animator>().Triggers);
            // The offer bought is the one-chance offer, which is over
            Assert.Null(AppManager.OffersManager.CurrentOneChanceOffer);
        }
    }

    [Fact]
    public void DirectOffersSellTheirSlotOnceForItsPrice()
    {
        var app = Launch();
        {
            // The login brought the day's slots: two athletes and a play, each with its price
            int[] costs = AppManager.DirectOfferManager.Costs;
            Assert.Equal(3, costs.Length);
            Assert.All(costs, c => Assert.True(c > 0));

            var offer = Prefab<UiDirectOfferPopulator>();
            offer.FolderPopulator = Prefab<UiRecruitFolderPopulator>();
            offer.PurchaseButton.AddComponent<MelriLor.UI.SmartText>();
            offer.PopulatePlay(1, 2);
            Assert.Matches("gold/> " + costs[2] + "$", offer.PurchaseButton.GetComponent<MelriLor.UI.SmartText>().text);

            QASetWallet("pc", 1000);
            var purchase = new CF.Online.PurchaseDirectOffersRequest();
            App.Complete(purchase.Run(2));
            Assert.True(purchase.IsSuccessful);
            Assert.Equal(1000 - costs[2], AppManager.User.Wallet.PremiumCurrency);
            PlayRecruitData bought = Assert.Single(AppManager.RecruitmentManager.DraftedPlays);
            Assert.NotNull(AppManager.User.PlayCollection.GetPlayById(bought.Play.Definition.Id, false));
            Assert.Equal(0, AppManager.DirectOfferManager.Costs[2]);

            // The slot is sold: it shows nothing, and the server refuses it again
            offer.PopulatePlay(bought.Play.Definition.Id, 2);
            Assert.False(offer.FolderPopulator.PlayFolder.activeSelf);
            var again = new CF.Online.PurchaseDirectOffersRequest();
            App.Complete(again.Run(2));
            Assert.False(again.IsSuccessful);
            Assert.Equal(1000 - costs[2], AppManager.User.Wallet.PremiumCurrency);
        }
    }

    [Fact]
    public void ASubscriptionIsBoughtThroughTheStoreAndItsRewardClaimedOnce()
    {
        var app = Launch(() => PlayBilling.SetPrice(VipSku, "$9.99", 9990000L));
        {
            App.FinishTutorial();
            OpenStore();
            var vip = Prefab<UiSubscriptionManager>(typeof(Animator));
            Assert.True(App.RunUntil(() => !AppManager.SubscriptionManager.IsLoading && AppManager.SubscriptionManager.TotalSubscriptions >= 0), "the details came from the server");
            Assert.False(AppManager.SubscriptionManager.IsUserSubscribed);
            Assert.Contains("$9.99", ((Text)Field(vip, "m_priceTag")).text);

            // Unpaid: not subscribed
            vip.OnSubscribeButtonClicked();
            TestScene.Frames(10);
            Assert.False(AppManager.SubscriptionManager.IsUserSubscribed);

            // Paid: the server takes the receipt and the user is a VIP with today's reward waiting
            MarkPaid(VipSku);
            vip.OnSubscribeButtonClicked();
            Assert.True(App.RunUntil(() => AppManager.SubscriptionManager.IsUserSubscribed), "subscribed");
            Assert.Equal(1, AppManager.SubscriptionManager.DaysOfReward);
            Assert.InRange(AppManager.SubscriptionManager.DaysRemaining, 29, 30);
            Assert.True(vip.GetComponent<Animator>().GetBool(Animator.StringToHash("IsVIP")));

            int gold = AppManager.User.Wallet.PremiumCurrency;
            vip.OnCollectButtonClicked();
            Assert.True(App.RunUntil(() => AppManager.SubscriptionManager.DaysOfReward == 0), "the reward was claimed");
            Assert.Equal(gold + 20, AppManager.User.Wallet.PremiumCurrency);

            // Once a day: a second claim is refused
            var again = new CF.Online.ClaimSubscriptionRewardRequest();
            App.Complete(again.Run());
            Assert.False(again.IsSuccessful);
            Assert.Equal(gold + 20, AppManager.User.Wallet.PremiumCurrency);
        }
    }

    [Fact]
    public void NoAdIsAvailableSoNoRewardUnlessATestBringsOne()
    {
        MelriLor.Advertising.Advertising.Reset();
        var app = Launch();
        try
        {
            var rewards = new List<bool>();
            var button = Prefab<IVIButton>();
            TestScene.SetField(button, "m_placement", CFAdManager.VideoPlacement.DailyGift);
            ((IVIButton.VideoWatchedEvent)Field(button, "VideoWatched")).AddListener(rewards.Add);
            button.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            TestScene.Frames(2);
            Assert.NotEqual(IVIButton.ButtonState.Available, button.CurrentState);

            button.OnWatchPressed();
            Assert.True(App.RunUntil(() => rewards.Count == 1), "the video flow ended");
            Assert.False(rewards[0]);

            // The test's own call: the network has a video, watched to the end
            MelriLor.Advertising.Advertising.VideosAvailable = true;
            AppManager.AdManager.CacheVideos();
            TestScene.Frames(2);
            Assert.Equal(IVIButton.ButtonState.Available, button.CurrentState);
            button.OnWatchPressed();
            Assert.True(App.RunUntil(() => rewards.Count == 2), "the video was shown");
            Assert.True(rewards[1]);
        }
        finally
        {
            MelriLor.Advertising.Advertising.Reset();
        }
    }
}
