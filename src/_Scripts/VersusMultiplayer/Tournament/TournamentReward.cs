/*
 * Parses the JSON text of one reward into integer counts of each currency and token kind.
 */
using System.Collections.Generic;
using MelriLor.FenbeLio;
using MiniJSON;

public class TournamentReward {

    public TournamentReward(string data) {

        // Null or empty data leaves every count at 0.
        if (string.IsNullOrEmpty(data)) {
            return;
        }

        var json = Json.Deserialize(data) as Dictionary<string, object>;
        // value is reused for every key; as an out argument it is always reassigned by each call
        // before being copied into its property.
        int value = 0;

        Helpers.TryGetNumericValue(json, "SoftCurrency", 0, out value);
        SoftCurrency = value;

        Helpers.TryGetNumericValue(json, "PremiumCurrency", 0, out value);
        PremiumCurrency = value;

        Helpers.TryGetNumericValue(json, "TrainingPoints", 0, out value);
        TrainingPoints = value;

        // The DraftTokens key fills PremiumScoutTickets.
        Helpers.TryGetNumericValue(json, "DraftTokens", 0, out value);
        PremiumScoutTickets = value;

        Helpers.TryGetNumericValue(json, "RecruitPoints", 0, out value);
        RecruitPoints = value;

        Helpers.TryGetNumericValue(json, "NewTalent", 0, out value);
        NewTalentTokens = value;
    }

    public int SoftCurrency  { get; private set; }
    public int PremiumCurrency  { get; private set; }
    public int TrainingPoints { get; private set; }
    public int FreeScoutTickets { get; private set; }
    public int PremiumScoutTickets { get; private set; }
    public int PremiumScoutPacks { get; private set; }
    public int RecruitPoints { get; private set; }
    public int NewTalentTokens { get; private set; }
}
