// Stand-in for the CF game API and the FenbeLio platform API: the game data that ships with the main code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStub
{
    /// <summary>
    /// The game data the server hands out and plays by, read from the data files under src/Resources: the
    /// database dumps (Data/&lt;data key&gt;.json, as SerializableDatabase.LoadFromData reads them), and the shipped
    /// databases whose rules the server applies too (campaign seasons, achievement tiers, alliance boosts,
    /// bracket teams, uniform designs) and the store's products.
    /// </summary>
    internal class GameData
    {
        #region Types
        public class AthleteDef
        {
            public int Id;
            public int Position;
            public int Rarity;
            public double[] Stats = new double[4];
        }

        public class PlayDef
        {
            public int Id;
            public int Category;
            public int Rarity;

            // Kneel, punt, field goal and extra point: the special-teams plays every playbook has
            public bool IsSpecialTeams { get { return Category >= 4 && Category <= 7; } }
        }

        public class PriceRow
        {
            public int Id;
            public int[] TrainingCostPerLevel = new int[0];
            public int[] StarUpCostPerEvo = new int[0];
            public int[] DupesRequiredPerEvo = new int[0];
            public int PlayKnowledgePerLevel = 1;
            public int BuyPepTalk;
            public int CreateAllianceCost;
            public int FansScRewardDenominator = 1;
            public int[] DailyBracketRoundRewards = new int[0];
            public int[] DivisionBrackets = new int[0];
        }

        public class CampusUpgrade
        {
            public int Type;
            public int Level;
            public int Effect;
            public int Cost;
            public int PrestigeRequired;
        }

        public class CampaignReward
        {
            public int Season;
            public int Type;
            public Dictionary<string, object> Data;
        }

        public class CampaignSeason
        {
            public int Id;
            public int NumMatches;
            public int CupRequirement;
        }

        public class AchievementTier
        {
            public int AchievementId;
            public int Tier;
            public int Goal;
            public int Reward;
        }

        public class BoostDef
        {
            public int Id;
            public int Weight;
        }

        public class Product
        {
            public string Name;
            public Dictionary<string, object> Definition;
            public List<string> StoreIds = new List<string>();
        }
        #endregion Types

        #region Constants
        public const int NumPositions = 10;
        public const int LevelsPerEvo = 10;
        private const string DataFolder = "Data";
        #endregion Constants

        #region Fields
        private readonly string m_resources;
        private readonly Dictionary<string, Dictionary<string, object>> m_dumps = new Dictionary<string, Dictionary<string, object>>();
        #endregion Fields

        #region Properties
        public string ResourcesFolder { get { return m_resources; } }

        public List<AthleteDef> Athletes { get; private set; }
        public List<PlayDef> Plays { get; private set; }
        public List<PriceRow> PriceRows { get; private set; }
        public List<CampusUpgrade> CampusUpgrades { get; private set; }
        public List<CampaignReward> CampaignRewards { get; private set; }
        public List<CampaignSeason> CampaignSeasons { get; private set; }
        public List<AchievementTier> AchievementTiers { get; private set; }
        public List<BoostDef> Boosts { get; private set; }
        public int[] WinsPerBoostLevel { get; private set; }
        public List<int> BracketTeamIds { get; private set; }
        public Dictionary<int, int> BracketTeamSchools { get; private set; }
        public int NumTeamDesigns { get; private set; }
        public int NumTeamLogos { get; private set; }
        public List<Product> Products { get; private set; }
        public bool VerifyPurchases { get; private set; }

        /// <summary>The recruits' odds (Data/GachaChanceData.json): the weight of each rarity by kind of recruit, as GachaChanceData reads them.</summary>
        public Dictionary<string, object> GachaChances { get; private set; }
        #endregion Properties

        public GameData(string resourcesFolder)
        {
            m_resources = resourcesFolder;
            Load();
        }

        #region Finding the data
        /// <summary>
        /// The repository's src/Resources: the given folder, or the first one found walking up from the current
        /// directory, from the program's folder and from the project's source folder.
        /// </summary>
        public static string FindResources(string given)
        {
            if (!string.IsNullOrEmpty(given))
            {
                return Path.GetFullPath(given);
            }

            List<string> starts = new List<string> { Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
            foreach (System.Reflection.AssemblyMetadataAttribute attribute in typeof(GameData).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
            {
                if (attribute.Key == "SourceDirectory" && !string.IsNullOrEmpty(attribute.Value))
                {
                    starts.Add(attribute.Value);
                }
            }

            foreach (string start in starts)
            {
                DirectoryInfo folder = new DirectoryInfo(start);
                while (folder != null)
                {
                    string candidate = Path.Combine(folder.FullName, "src", "Resources");
                    if (Directory.Exists(Path.Combine(candidate, DataFolder)))
                    {
                        return candidate;
                    }
                    if (folder.Name == "Resources" && Directory.Exists(Path.Combine(folder.FullName, DataFolder)))
                    {
                        return folder.FullName;
                    }
                    folder = folder.Parent;
                }
            }

            throw new DirectoryNotFoundException("src/Resources was not found above " + Directory.GetCurrentDirectory() + "; pass --resources DIR");
        }
        #endregion Finding the data

        #region Database dumps
        /// <summary>
        /// The dump of a server database (Data/&lt;key&gt;.json holding "version" and the "&lt;key&gt;" list), or null.
        /// </summary>
        public Dictionary<string, object> GetDump(string key)
        {
            if (string.IsNullOrEmpty(key) || key.IndexOfAny(new[] { '/', '\\', '.' }) >= 0)
            {
                return null;
            }

            Dictionary<string, object> dump;
            if (m_dumps.TryGetValue(key, out dump))
            {
                return dump;
            }

            dump = ReadObject(Path.Combine(DataFolder, key + ".json"));
            if (dump == null || !dump.ContainsKey("version") || !(dump.ContainsKey(key) && dump[key] is List<object>))
            {
                dump = null;
            }
            m_dumps[key] = dump;
            return dump;
        }

        private List<Dictionary<string, object>> DumpEntries(string key)
        {
            List<Dictionary<string, object>> entries = new List<Dictionary<string, object>>();
            Dictionary<string, object> dump = GetDump(key);
            if (dump != null)
            {
                foreach (object entry in (List<object>)dump[key])
                {
                    Dictionary<string, object> item = entry as Dictionary<string, object>;
                    if (item != null)
                    {
                        entries.Add(item);
                    }
                }
            }
            return entries;
        }
        #endregion Database dumps

        #region Loading
        private void Load()
        {
            Athletes = new List<AthleteDef>();
            foreach (Dictionary<string, object> item in DumpEntries("athlete_database"))
            {
                AthleteDef athlete = new AthleteDef();
                athlete.Id = Args.GetInt(item, "id", -1);
                athlete.Position = Args.GetInt(item, "position", 0);
                athlete.Rarity = Args.GetInt(item, "rarity", 0);
                athlete.Stats[0] = Args.GetDouble(item, "inside_run", 0);
                athlete.Stats[1] = Args.GetDouble(item, "outside_run", 0);
                athlete.Stats[2] = Args.GetDouble(item, "short_pass", 0);
                athlete.Stats[3] = Args.GetDouble(item, "long_pass", 0);
                Athletes.Add(athlete);
            }

            Plays = new List<PlayDef>();
            foreach (Dictionary<string, object> item in DumpEntries("play_database"))
            {
                PlayDef play = new PlayDef();
                play.Id = Args.GetInt(item, "id", -1);
                play.Category = Args.GetInt(item, "category", 0);
                play.Rarity = Args.GetInt(item, "rarity", 0);
                Plays.Add(play);
            }

            PriceRows = new List<PriceRow>();
            foreach (Dictionary<string, object> item in DumpEntries("price_database"))
            {
                PriceRow row = new PriceRow();
                row.Id = Args.GetInt(item, "id", -1);
                row.TrainingCostPerLevel = Ints(item, "training_cost_per_level");
                row.StarUpCostPerEvo = Ints(item, "star_up_cost_per_evo");
                row.DupesRequiredPerEvo = Ints(item, "dupes_required_per_evo");
                row.PlayKnowledgePerLevel = Math.Max(1, Args.GetInt(item, "play_knowledge_per_level", 1));
                row.BuyPepTalk = Args.GetInt(item, "buy_pep_talk", 0);
                row.CreateAllianceCost = Args.GetInt(item, "create_alliance_cost", 0);
                row.FansScRewardDenominator = Math.Max(1, Args.GetInt(item, "fans_sc_reward_denominator", 1));
                row.DailyBracketRoundRewards = Ints(item, "daily_bracket_round_rewards");
                row.DivisionBrackets = Ints(item, "division_brackets");
                PriceRows.Add(row);
            }
            if (PriceRows.Count == 0)
            {
                PriceRows.Add(new PriceRow());
            }

            CampusUpgrades = new List<CampusUpgrade>();
            foreach (Dictionary<string, object> item in DumpEntries("campus_upgrade_database"))
            {
                CampusUpgrade upgrade = new CampusUpgrade();
                upgrade.Type = Args.GetInt(item, "type", 0);
                upgrade.Level = Args.GetInt(item, "level", 0);
                upgrade.Effect = Args.GetInt(item, "effect", 0);
                upgrade.Cost = Args.GetInt(item, "cost", 0);
                upgrade.PrestigeRequired = Args.GetInt(item, "prestige_required", 0);
                CampusUpgrades.Add(upgrade);
            }

            CampaignRewards = new List<CampaignReward>();
            foreach (Dictionary<string, object> item in DumpEntries("campaign_rewards_database"))
            {
                CampaignReward reward = new CampaignReward();
                reward.Season = Args.GetInt(item, "season", -1);
                reward.Type = Args.GetInt(item, "type", 0);
                reward.Data = item;
                CampaignRewards.Add(reward);
            }

            LoadShippedDatabases();
            LoadProducts();
            GachaChances = ReadObject(Path.Combine(DataFolder, "GachaChanceData.json")) ?? new Dictionary<string, object>();
        }

        private void LoadShippedDatabases()
        {
            CampaignSeasons = new List<CampaignSeason>();
            foreach (Dictionary<string, object> item in Definitions("CampaignSeasonDatabase"))
            {
                CampaignSeason season = new CampaignSeason();
                season.Id = Args.GetInt(item, "m_id", CampaignSeasons.Count);
                IList<object> matches = Args.GetList(item, "m_matches");
                season.NumMatches = matches != null ? matches.Count : 12;
                season.CupRequirement = Args.GetInt(item, "m_cupRequirement", 0);
                CampaignSeasons.Add(season);
            }

            AchievementTiers = new List<AchievementTier>();
            foreach (Dictionary<string, object> item in Definitions("AchievementTierDatabase"))
            {
                AchievementTier tier = new AchievementTier();
                tier.AchievementId = Args.GetInt(item, "m_achievementId", -1);
                tier.Tier = Args.GetInt(item, "m_tier", 0);
                tier.Goal = Args.GetInt(item, "m_goal", 0);
                tier.Reward = Args.GetInt(item, "m_reward", 0);
                AchievementTiers.Add(tier);
            }

            Boosts = new List<BoostDef>();
            foreach (Dictionary<string, object> item in Definitions("AllianceBoostDatabase"))
            {
                BoostDef boost = new BoostDef();
                boost.Id = Args.GetInt(item, "m_id", Boosts.Count);
                boost.Weight = Math.Max(0, Args.GetInt(item, "m_weight", 1));
                Boosts.Add(boost);
            }
            Dictionary<string, object> boostDatabase = ReadObject(Path.Combine(DataFolder, "AllianceBoostDatabase.json"));
            WinsPerBoostLevel = boostDatabase != null ? Ints(boostDatabase, "m_winsPerLevel") : new int[0];

            BracketTeamIds = new List<int>();
            BracketTeamSchools = new Dictionary<int, int>();
            foreach (Dictionary<string, object> item in Definitions("DailyBracketTeamDatabase"))
            {
                int id = Args.GetInt(item, "m_id", -1);
                if (id >= 0)
                {
                    BracketTeamIds.Add(id);
                    BracketTeamSchools[id] = Args.GetInt(item, "m_schoolId", id);
                }
            }

            Dictionary<string, object> colorMap = ReadObject(Path.Combine("AthleteModels", "AthleteColorMap.json"));
            IList<object> designs = colorMap != null ? Args.GetList(colorMap, "TeamDesigns") : null;
            IList<object> logos = colorMap != null ? Args.GetList(colorMap, "TeamLogos") : null;
            NumTeamDesigns = designs != null && designs.Count > 0 ? designs.Count : 1;
            NumTeamLogos = logos != null && logos.Count > 0 ? logos.Count : 1;
        }

        // The catalogue asset (ProductCatalogue.json) names the product assets; each becomes a catalogue entry
        private void LoadProducts()
        {
            Products = new List<Product>();
            Dictionary<string, object> catalogue = ReadObject("ProductCatalogue.json");
            VerifyPurchases = catalogue == null || Args.GetBool(catalogue, "VerifyPurchases", true);
            IList<object> paths = catalogue != null ? Args.GetList(catalogue, "Products") : null;
            if (paths == null)
            {
                return;
            }

            foreach (object pathObject in paths)
            {
                string path = pathObject as string;
                Dictionary<string, object> asset = path != null ? ReadObject(path + ".json") : null;
                if (asset == null)
                {
                    continue;
                }

                Product product = new Product();
                product.Name = Path.GetFileName(path);

                List<object> purchasing = new List<object>();
                IList<object> entries = Args.GetList(asset, "m_purchasing") ?? new List<object>();
                foreach (object entryObject in entries)
                {
                    Dictionary<string, object> entry = entryObject as Dictionary<string, object>;
                    if (entry == null)
                    {
                        continue;
                    }
                    string googlePlay = Args.GetString(entry, "GooglePlay", string.Empty);
                    string itunes = Args.GetString(entry, "iTunesConnect", string.Empty);
                    purchasing.Add(new Dictionary<string, object>
                    {
                        { "name", Args.GetString(entry, "Name", "regular") },
                        { "google_play", googlePlay },
                        { "itunes_connect", itunes },
                        { "amazon", Args.GetString(entry, "Amazon", string.Empty) }
                    });
                    product.StoreIds.Add(googlePlay);
                    product.StoreIds.Add(itunes);
                }

                string identifier = Args.GetString(asset, "m_identifier", product.Name);
                product.StoreIds.Add(identifier);
                product.Definition = new Dictionary<string, object>
                {
                    { "identifier", identifier },
                    { "class", "StoreProduct" },
                    { "title", Args.GetString(asset, "m_title", string.Empty) },
                    { "description", Args.GetString(asset, "m_description", string.Empty) },
                    { "consumable", Args.GetBool(asset, "m_consumable", true) },
                    { "subscription", Args.GetBool(asset, "m_subscription", false) },
                    { "family_sharable", Args.GetBool(asset, "m_appStoreFamilySharable", false) },
                    { "purchasing_in_use", Args.GetString(asset, "m_purchasingInUse", "regular") },
                    { "purchasing", purchasing }
                };
                Products.Add(product);
            }
        }

        /// <summary>
        /// The catalogue as the client's ProductCatalogue.Load reads it.
        /// </summary>
        public Dictionary<string, object> CatalogueDefinition()
        {
            return new Dictionary<string, object>
            {
                { "version", 2L },
                { "verifyPurchases", VerifyPurchases },
                { "products", Products.Select(p => (object)p.Definition).ToList() }
            };
        }
        #endregion Loading

        #region Lookups
        public AthleteDef GetAthlete(int id)
        {
            return Athletes.Find(a => a.Id == id);
        }

        public PlayDef GetPlay(int id)
        {
            return Plays.Find(p => p.Id == id);
        }

        public PriceRow GetPriceRow(int id)
        {
            PriceRow row = PriceRows.Find(r => r.Id == id);
            return row ?? PriceRows[0];
        }

        public CampusUpgrade GetCampusUpgrade(int type, int level)
        {
            return CampusUpgrades.Find(u => u.Type == type && u.Level == level);
        }

        public CampaignSeason GetSeason(int id)
        {
            return CampaignSeasons.Find(s => s.Id == id);
        }

        public AchievementTier GetAchievementTier(int achievementId, int tier)
        {
            return AchievementTiers.Find(t => t.AchievementId == achievementId && t.Tier == tier);
        }

        /// <summary>The weight of each rarity (one star first) for that kind of recruit (free, premium, pack, new).</summary>
        public double[] GachaWeights(string kind)
        {
            IList<object> weights = Args.GetList(GachaChances, kind);
            return weights != null ? weights.Select(w => Convert.ToDouble(w, System.Globalization.CultureInfo.InvariantCulture)).ToArray() : new double[0];
        }

        public Product FindProduct(params string[] ids)
        {
            foreach (string id in ids)
            {
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                Product product = Products.Find(p => p.Name == id || p.StoreIds.Contains(id));
                if (product != null)
                {
                    return product;
                }
            }
            return null;
        }

        /// <summary>
        /// The table entry at index; past its end the last entry holds (as CostRowDefinition reads it).
        /// </summary>
        public static int ValueAt(int[] table, int index)
        {
            if (table == null || table.Length == 0)
            {
                return 0;
            }
            return table[Math.Max(0, Math.Min(index, table.Length - 1))];
        }

        /// <summary>
        /// The boost level that this many treasury wins reach (AllianceBoostDatabase.GetLevelForWins).
        /// </summary>
        public int BoostLevelForWins(int wins)
        {
            for (int i = WinsPerBoostLevel.Length - 1; i > 0; i--)
            {
                if (wins >= WinsPerBoostLevel[i])
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// The boost that a weighted roll picks (AllianceBoostDatabase.GetBoostByWeight); -1 when there is none.
        /// </summary>
        public int BoostIdForRoll(int roll)
        {
            if (roll < 0 || Boosts.Count == 0)
            {
                return -1;
            }
            int sum = 0;
            foreach (BoostDef boost in Boosts)
            {
                sum += boost.Weight;
                if (roll < sum)
                {
                    return boost.Id;
                }
            }
            return Boosts[Boosts.Count - 1].Id;
        }

        public int TotalBoostWeight
        {
            get { return Math.Max(1, Boosts.Sum(b => b.Weight)); }
        }
        #endregion Lookups

        #region Reading files
        private List<Dictionary<string, object>> Definitions(string databaseName)
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            Dictionary<string, object> database = ReadObject(Path.Combine(DataFolder, databaseName + ".json"));
            IList<object> definitions = database != null ? Args.GetList(database, "m_definitions") : null;
            if (definitions != null)
            {
                foreach (object definition in definitions)
                {
                    Dictionary<string, object> item = definition as Dictionary<string, object>;
                    if (item != null)
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        private Dictionary<string, object> ReadObject(string relativePath)
        {
            string path = Path.Combine(m_resources, relativePath);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                return Json.Parse(File.ReadAllText(path)) as Dictionary<string, object>;
            }
            catch (FormatException e)
            {
                Console.WriteLine("[GameServer] {0} is not valid JSON: {1}", path, e.Message);
                return null;
            }
        }

        private static int[] Ints(IDictionary<string, object> item, string key)
        {
            IList<object> values = Args.GetList(item, key);
            if (values == null)
            {
                return new int[0];
            }
            int[] result = new int[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                result[i] = (int)Math.Round(Convert.ToDouble(values[i], System.Globalization.CultureInfo.InvariantCulture));
            }
            return result;
        }
        #endregion Reading files
    }
}
