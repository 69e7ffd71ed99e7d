using UnityEngine;

namespace CF.GameSettings
{
    /// <summary>
    /// The tuning values of a match: dice averages, morale, clashes, defensive reads and kicks.
    /// The game keeps them in the asset Resources/GameConstants; DatabaseManager loads it.
    /// Values named Pct are percentages (0..100).
    /// </summary>
    [CreateAssetMenu(fileName = "GameConstants", menuName = "College Football/Settings/Match Params")]
    public class MatchParams : ScriptableObject
    {
        #region Dice
        [Tooltip("Average dice roll of the user before the prestige bonus")]
        public float UserBaseAverageDiceRollPct = 50f;
        [Tooltip("Average dice roll of the opponent before the prestige bonus")]
        public float OpponentBaseAverageDiceRollPct = 50f;
        [Tooltip("Dice average moved towards the user at prestige 0, falling to nothing at prestige 5")]
        public float DiceRollBonusUpTo5Prestige = 5f;
        [Tooltip("Dice roll advantage for each point the user is behind")]
        public float PctDiceRollAdvantagePerPointDiff = 0.5f;
        [Tooltip("Dice roll advantage for each point the opponent is behind")]
        public float PctOpponentAdvantagePerPointDiff = 0.5f;
        #endregion Dice

        #region Morale
        [Tooltip("Morale gained by a success")]
        public float MoraleGainSuccess = 10f;
        [Tooltip("Morale gained by a critical success")]
        public float MoraleGainCritSucc = 20f;
        [Tooltip("Share of the morale lost by a failure")]
        public float MoraleLossFailureProportion = 0.2f;
        [Tooltip("Share of the morale lost by a critical failure")]
        public float MoraleLossCritFailProportion = 0.4f;
        [Tooltip("Morale is multiplied by this at half time (1 or more: unchanged)")]
        public float MoraleMultiplierAtEndOfHalf = 0.5f;
        [Tooltip("Success probability gained per point of morale difference, at 100 points")]
        public float SuccessBonusPerMoraleDifference = 0.1f;
        #endregion Morale

        #region Plays
        [Tooltip("Success added for each clash won (and taken for each lost)")]
        public float SuccessBoostPctPerClash = 5f;
        [Tooltip("Success taken for each yard under ten from the end zone")]
        public float GoalLineDefensePctPerYardUnderTen = 2f;
        [Tooltip("Chance that a failed pass is a sack")]
        public float ChanceOfPassFailureBeingSackPct = 20f;
        [Tooltip("Success taken when the defense reads the play correctly")]
        public float DefensePredictionCorrectPenaltyPct = 10f;
        [Tooltip("Success added when the defense reads the play wrongly")]
        public float DefensePredictionWrongBonusPct = 5f;
        #endregion Plays

        #region Kicks
        [Tooltip("Field goals from this many yards or more always fail")]
        public float FieldGoalYardageForAutomaticFail = 55f;
        [Tooltip("Field goal success from the goal line")]
        public float FieldGoalSuccessPctAtZero = 95f;
        #endregion Kicks

        #region Presentation
        [Tooltip("Keep rendered athlete images between plays")]
        public bool CacheAthleteImages = true;
        #endregion Presentation
    }
}
