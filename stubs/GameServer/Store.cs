// Stand-in for the CF game API and the FenbeLio platform API: the store, recruiting (the gacha), the direct
// offers and the VIP subscription.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Constants
        private const int RecruitFree = 0;
        private const int RecruitFreeSpeedUp = 1;
        private const int RecruitPremium = 2;
        private const int RecruitPack = 3;
        private const int RecruitByRarity = 4;
        private const int MaxRarity = 4;
        private const long FreeScoutInterval = 4 * 3600;
        private const int SpeedUpCostPerHour = 5;
        private const int PremiumRecruitCost = 100;
        private const int PackRecruitCost = 900;
        private const int MaxPlayLevel = 20;
        private const int NumOfferSlots = 3;
        private const long SubscriptionLength = 30 * SecondsPerDay;
        private const int SubscriptionDailyPremium = 20;
        // The billing stand-in's key (PlayBilling.SigningKey): a paid purchase's token is its order signed with it
        private const string BillingSigningKey = "google-play-billing-stand-in";

        // What each store product credits, by its asset name; recruiter offers give the athlete the client names
        private static readonly Dictionary<string, Dictionary<string, long>> s_productContents = new Dictionary<string, Dictionary<string, long>>
        {
            { "GoldPackSmall", new Dictionary<string, long> { { Wallet.Premium, 100 } } },
            { "GoldPackMedium", new Dictionary<string, long> { { Wallet.Premium, 550 } } },
            { "GoldPackLarge", new Dictionary<string, long> { { Wallet.Premium, 1200 } } },
            { "NewUserPack", new Dictionary<string, long> { { Wallet.Premium, 300 }, { Wallet.Soft, 5000 }, { Wallet.ScoutTickets, 2 } } },
            { "NonSpenderUpsellPack", new Dictionary<string, long> { { Wallet.Premium, 150 }, { Wallet.ScoutTickets, 1 } } }
        };
        #endregion Constants

        #region Fields
        private readonly HashSet<string> m_claimedTransactions = new HashSet<string>();
        private readonly List<Dictionary<string, object>> m_sales = new List<Dictionary<string, object>>();
        #endregion Fields

        private void RegisterStore()
        {
            On("/cf/store/claim_purchase", true, ClaimPurchase);
            On("/cf/recruit/recruit", true, call => Recruit(call, Args.GetInt(call.Args, "type", RecruitFree)));
            On("/cf/recruit/recruit_by_rarity", true, call => Recruit(call, RecruitByRarity));
            On("/cf/recruit/gacha_chances", true, call => call.Answer["gacha_chances"] = m_data.GachaChances);
            On("/cf/direct_offers/purchase", true, PurchaseDirectOffer);
            On("/cf/subs/claim_purchase", true, ClaimSubscription);
            On("/cf/subs/get_details", true, call => call.Answer["details"] = SubscriptionDetails(PlayerOf(call)));
            On("/cf/subs/claim_reward", true, ClaimSubscriptionReward);
        }

        #region Store
        public void StartSale(string name, IEnumerable<string> productIdentifiers, long expiresInSeconds, long priority)
        {
            m_sales.Add(new Dictionary<string, object>
            {
                { "name", name },
                { "priority", priority },
                { "expires", Now + expiresInSeconds },
                { "products", productIdentifiers.Cast<object>().ToList() }
            });
        }

        // The catalogue that the clients download (a remote config resource), with the sales not over yet;
        // its version grows with each sale, so that a client holding an older one takes it again
        private Dictionary<string, object> Catalogue(out int version)
        {
            Dictionary<string, object> catalogue = m_data.CatalogueDefinition();
            catalogue["sales"] = m_sales.Where(sale => (long)sale["expires"] > Now).Cast<object>().ToList();
            version = CatalogueConfigVersion + m_sales.Count;
            return catalogue;
        }

        // {os, product, bundle, store_product_id, transaction_id, receipt, signature, athlete_id} -> {wallet, athletes?}
        private void ClaimPurchase(Call call)
        {
            Player player = PlayerOf(call);
            string transaction;
            GameData.Product product = PaidProduct(call, out transaction);
            if (product == null)
            {
                throw Invalid("no such product");
            }

            Dictionary<string, long> contents;
            if (product.Name.StartsWith("AthleteRecruiterOffer", StringComparison.Ordinal))
            {
                int athleteId = Args.GetInt(call.Args, "athlete_id", -1);
                if (m_data.GetAthlete(athleteId) == null)
                {
                    throw Invalid("the offer needs an athlete_id");
                }
                AthleteState athlete = GiveAthlete(player, athleteId);
                call.Answer["athletes"] = new List<object> { athlete.ToData() };
            }
            else if (Args.GetBool(product.Definition, "subscription", false))
            {
                ExtendSubscription(player);
                call.Answer["details"] = SubscriptionDetails(player);
            }
            else if (s_productContents.TryGetValue(product.Name, out contents))
            {
                Grant(player, "purchase " + product.Name, contents);
            }
            else
            {
                throw Invalid("product " + product.Name + " credits nothing");
            }

            m_claimedTransactions.Add(transaction);
            AddWallet(call, player);
        }

        // The product of a receipt whose purchase token is the one that the billing stand-in made for its order (as the
        // store's server checks a purchase token), and that order, not claimed yet; otherwise the claim is refused
        private GameData.Product PaidProduct(Call call, out string order)
        {
            var purchase = (Dictionary<string, object>)Json.Parse(Args.GetString(call.Args, "receipt", string.Empty));
            order = Args.GetString(purchase, "orderId", string.Empty);
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(BillingSigningKey)))
            {
                if (Args.GetString(purchase, "purchaseToken", string.Empty) != Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(order))))
                {
                    throw Invalid("the receipt's purchase token is not that of a paid order");
                }
            }

            if (m_claimedTransactions.Contains(order))
            {
                throw BadState("order " + order + " was already claimed");
            }
            return m_data.FindProduct(Args.GetString(purchase, "productId", null));
        }
        #endregion Store

        #region Recruiting
        // {type, gacha_guid[, rarity]} -> {recruit: {athletes, plays, gacha_guid}, recruit_status, wallet}
        private void Recruit(Call call, int type)
        {
            Player player = PlayerOf(call);
            double[] weights;
            int numAthletes = 1;
            int numPlays = 1;
            int rarity = -1;

            switch (type)
            {
                case RecruitFree:
                    if (player.NextFreeScout > Now)
                    {
                        throw BadState("the free scout is due in " + (player.NextFreeScout - Now) + " seconds");
                    }
                    weights = m_data.GachaWeights("free");
                    player.NextFreeScout = Now + FreeScoutInterval;
                    break;
                case RecruitFreeSpeedUp:
                    long remaining = Math.Max(0, player.NextFreeScout - Now);
                    player.Wallet.Spend(Wallet.Premium, remaining > 0 ? SpeedUpCostPerHour * ((remaining + 3599) / 3600) : 0);
                    weights = m_data.GachaWeights("free");
                    player.NextFreeScout = Now + FreeScoutInterval;
                    break;
                case RecruitPremium:
                    if (player.Wallet.Get(Wallet.NewTalent) > 0)
                    {
                        player.Wallet.Spend(Wallet.NewTalent, 1);
                        weights = m_data.GachaWeights("new");
                    }
                    else
                    {
                        if (player.Wallet.Get(Wallet.ScoutTickets) > 0)
                        {
                            player.Wallet.Spend(Wallet.ScoutTickets, 1);
                        }
                        else
                        {
                            player.Wallet.Spend(Wallet.Premium, PremiumRecruitCost);
                        }
                        weights = m_data.GachaWeights("premium");
                    }
                    numPlays = 2;
                    break;
                case RecruitPack:
                    player.Wallet.Spend(Wallet.Premium, PackRecruitCost);
                    weights = m_data.GachaWeights("pack");
                    numAthletes = 10;
                    numPlays = 5;
                    break;
                case RecruitByRarity:
                    rarity = Args.GetInt(call.Args, "rarity", -1);
                    if (rarity < 0 || rarity > MaxRarity || !m_data.Athletes.Any(a => a.Rarity == rarity))
                    {
                        throw Invalid("no athletes of rarity " + rarity);
                    }
                    player.Wallet.Spend(Wallet.Recruit, 100 * (rarity + 1) * (rarity + 1));
                    weights = null;
                    numPlays = 0;
                    break;
                default:
                    throw Invalid("no recruit type " + type);
            }

            List<object> athletes = new List<object>();
            for (int i = 0; i < numAthletes; i++)
            {
                int picked = rarity >= 0 ? rarity : Math.Max(0, PickWeighted(weights));
                athletes.Add(DraftAthlete(player, PickAthlete(picked)));
            }
            List<object> plays = new List<object>();
            for (int i = 0; i < numPlays && m_data.Plays.Count > 0; i++)
            {
                plays.Add(DraftPlay(player, PickPlay()));
            }

            AnswerRecruit(call, player, athletes, plays);
            AddRecruitStatus(call, player);
            AddWallet(call, player);
        }

        // The drafted athletes and plays as the answer's recruit, kept as the user's last gacha
        private void AnswerRecruit(Call call, Player player, List<object> athletes, List<object> plays)
        {
            Dictionary<string, object> recruit = new Dictionary<string, object>
            {
                { "athletes", athletes },
                { "plays", plays },
                { "gacha_guid", Args.GetString(call.Args, "gacha_guid", NewToken()) }
            };
            player.LastGacha = recruit;
            call.Answer["recruit"] = recruit;
        }

        private void AddRecruitStatus(Call call, Player player)
        {
            call.Answer["recruit_status"] = new Dictionary<string, object> { { "next_free_scout", player.NextFreeScout } };
        }

        // An athlete of the rarity (or the nearest lower one the data has)
        private GameData.AthleteDef PickAthlete(int rarity)
        {
            for (int r = rarity; r >= 0; r--)
            {
                List<GameData.AthleteDef> candidates = m_data.Athletes.Where(a => a.Rarity == r).ToList();
                if (candidates.Count > 0)
                {
                    return candidates[RandomRange(0, candidates.Count)];
                }
            }
            return m_data.Athletes[RandomRange(0, m_data.Athletes.Count)];
        }

        // A play, the common ones more often
        private GameData.PlayDef PickPlay()
        {
            List<double> weights = m_data.Plays.Select(p => 1.0 / (1 + p.Rarity * 2)).ToList();
            return m_data.Plays[Math.Max(0, PickWeighted(weights))];
        }

        /// <summary>
        /// Gives the athlete: a new one joins the collection, an owned one counts another copy.
        /// </summary>
        private AthleteState GiveAthlete(Player player, int athleteId)
        {
            AthleteState athlete;
            if (player.Athletes.TryGetValue(athleteId, out athlete))
            {
                athlete.NumDupes++;
            }
            else
            {
                athlete = new AthleteState { Id = athleteId };
                player.Athletes[athleteId] = athlete;
            }
            return athlete;
        }

        // A drafted athlete's entry: its state after the draft and whether it was a copy
        private Dictionary<string, object> DraftAthlete(Player player, GameData.AthleteDef definition)
        {
            bool isDupe = player.Athletes.ContainsKey(definition.Id);
            Dictionary<string, object> entry = GiveAthlete(player, definition.Id).ToData();
            entry["is_dupe"] = isDupe;
            return entry;
        }

        // A drafted play's entry: a new play, or knowledge for an owned one (which may level it up)
        private Dictionary<string, object> DraftPlay(Player player, GameData.PlayDef definition)
        {
            PlayState play;
            bool isDupe = player.Plays.TryGetValue(definition.Id, out play);
            int previousLevel = isDupe ? play.Level : 1;
            int previousKnowledge = isDupe ? play.Knowledge : 0;

            if (!isDupe)
            {
                play = new PlayState { Id = definition.Id };
                player.Plays[definition.Id] = play;
            }
            else
            {
                play.Knowledge += 5 * (definition.Rarity + 1);
                int perLevel = PriceRowOf(player).PlayKnowledgePerLevel;
                while (play.Level < MaxPlayLevel && play.Knowledge >= play.Level * perLevel)
                {
                    play.Knowledge -= play.Level * perLevel;
                    play.Level++;
                }
            }

            Dictionary<string, object> entry = play.ToData();
            entry["previous_level"] = (long)previousLevel;
            entry["previous_knowledge"] = (long)previousKnowledge;
            entry["level_change"] = (long)(play.Level - previousLevel);
            entry["knowledge_change"] = (long)(play.Knowledge - previousKnowledge);
            entry["is_dupe"] = isDupe;
            return entry;
        }
        #endregion Recruiting

        #region Direct offers
        // The day's offer slots: two athletes and a play, priced by rarity
        private void RefreshOffers(Player player)
        {
            if (player.OffersDay == Today && player.Offers.Count > 0)
            {
                return;
            }

            player.OffersDay = Today;
            player.Offers.Clear();
            for (int slot = 0; slot < NumOfferSlots; slot++)
            {
                DirectOffer offer = new DirectOffer { Slot = slot };
                if (slot < NumOfferSlots - 1 || m_data.Plays.Count == 0)
                {
                    GameData.AthleteDef athlete = PickAthlete(slot == 0 ? Math.Max(0, PickWeighted(m_data.GachaWeights("premium"))) : 1);
                    offer.IsAthlete = true;
                    offer.TalentId = athlete.Id;
                    offer.Cost = 40 * (athlete.Rarity + 1) * (athlete.Rarity + 1);
                }
                else
                {
                    GameData.PlayDef play = PickPlay();
                    offer.TalentId = play.Id;
                    offer.Cost = 20 * (play.Rarity + 1);
                }
                player.Offers.Add(offer);
            }
        }

        private void AddDirectOffers(Call call, Player player)
        {
            RefreshOffers(player);
            call.Answer["direct_offers"] = player.Offers.Select(o => (object)new Dictionary<string, object>
            {
                { "slot", (long)o.Slot },
                { "cost", (long)o.Cost },
                { "purchased", o.Purchased },
                { "type", o.IsAthlete ? "athlete" : "play" },
                { "id", (long)o.TalentId }
            }).ToList();
        }

        // {slot, gacha_guid} -> {recruit: {athletes|plays}, direct_offers, wallet}
        private void PurchaseDirectOffer(Call call)
        {
            Player player = PlayerOf(call);
            RefreshOffers(player);
            int slot = Args.GetInt(call.Args, "slot", -1);
            DirectOffer offer = player.Offers.Find(o => o.Slot == slot);
            if (offer == null)
            {
                throw Invalid("no offer slot " + slot);
            }
            if (offer.Purchased)
            {
                throw BadState("offer slot " + slot + " was already bought");
            }

            player.Wallet.Spend(Wallet.Premium, offer.Cost);
            offer.Purchased = true;

            List<object> athletes = new List<object>();
            List<object> plays = new List<object>();
            if (offer.IsAthlete)
            {
                athletes.Add(DraftAthlete(player, m_data.GetAthlete(offer.TalentId)));
            }
            else
            {
                plays.Add(DraftPlay(player, m_data.GetPlay(offer.TalentId)));
            }

            AnswerRecruit(call, player, athletes, plays);
            AddDirectOffers(call, player);
            AddWallet(call, player);
        }
        #endregion Direct offers

        #region Subscription
        private bool IsSubscribed(Player player)
        {
            return player.Subscription.Expires > Now;
        }

        private void ExtendSubscription(Player player)
        {
            SubscriptionState subscription = player.Subscription;
            if (!IsSubscribed(player))
            {
                subscription.Expires = Now + SubscriptionLength;
                subscription.DeliveredThroughDay = Today - 1;
            }
            else
            {
                subscription.Expires += SubscriptionLength;
            }
            subscription.LifetimeSubs++;
        }

        // The last day a daily delivery is due for, and how many are waiting
        private long LastDeliveryDay(SubscriptionState subscription)
        {
            return Math.Min(Today, (subscription.Expires - 1) / SecondsPerDay);
        }

        private int DaysPending(SubscriptionState subscription)
        {
            if (subscription.Expires <= 0)
            {
                return 0;
            }
            return (int)Math.Max(0, LastDeliveryDay(subscription) - subscription.DeliveredThroughDay);
        }

        private Dictionary<string, object> SubscriptionDetails(Player player)
        {
            SubscriptionState subscription = player.Subscription;
            int pending = DaysPending(subscription);
            long nextDay = (subscription.DeliveredThroughDay + 1) * SecondsPerDay;
            long nextDelivery = pending > 0 ? Now : (subscription.Expires > 0 && nextDay < subscription.Expires ? nextDay : -1);
            long daysLeft = subscription.Expires > Now ? (subscription.Expires - Now + SecondsPerDay - 1) / SecondsPerDay : 0;

            return new Dictionary<string, object>
            {
                { "next_delivery", nextDelivery },
                { "expires", subscription.Expires },
                { "days_pending", (long)pending },
                { "days_left", daysLeft },
                { "lifetime_subs", (long)subscription.LifetimeSubs }
            };
        }

        // {os, receipt} -> {details}
        private void ClaimSubscription(Call call)
        {
            Player player = PlayerOf(call);
            string order;
            GameData.Product product = PaidProduct(call, out order);
            if (product == null || !Args.GetBool(product.Definition, "subscription", false))
            {
                throw Invalid("the receipt is not a subscription's");
            }
            ExtendSubscription(player);
            m_claimedTransactions.Add(order);
            call.Answer["details"] = SubscriptionDetails(player);
        }

        // {} -> {wallet, details}: the premium currency of every day not delivered yet
        private void ClaimSubscriptionReward(Call call)
        {
            Player player = PlayerOf(call);
            int pending = DaysPending(player.Subscription);
            if (pending <= 0)
            {
                throw BadState("no subscription reward is waiting");
            }
            Grant(player, "subscription", Wallet.Premium, SubscriptionDailyPremium * pending);
            player.Subscription.DeliveredThroughDay = LastDeliveryDay(player.Subscription);
            AddWallet(call, player);
            call.Answer["details"] = SubscriptionDetails(player);
        }
        #endregion Subscription
    }
}
