/*
 * Holds tunable match-balance settings as a Unity ScriptableObject asset. It has no logic of its
 * own, so every field is a plain public value edited in the inspector.
 */
using MelriLor.Core;
using UnityEngine;

/// <summary>
/// fileName sets the default name of a newly created asset, and menuName sets where it appears
/// under the editor's Create menu.
/// </summary>
[CreateAssetMenu(fileName = "MatchParameters", menuName = "College Football/Resources/Match Params")]
public class MatchBalanceParams : ScriptableObject
{
    /// <summary>
    /// No range checks or validation are applied to any field here.
    /// </summary>
    public int    MoraleGainCritSucc;
    public int    MoraleGainSuccess;
    public float  MoraleLossFailureProportion;
    public float  MoraleLossCritFailProportion;
    public float  PctDiceRollAdvantagePerPointDiff;
    public float  PctOpponentAdvantagePerPointDiff;
    public float  MoraleMultiplierAtEndOfHalf;
    public float  UserBaseAverageDiceRollPct;
    public float  OpponentBaseAverageDiceRollPct;
    public float  DiceRollBonusUpTo5Prestige;
    public float  SuccessBonusPerMoraleDifference;
    public bool   CacheAthleteImages;
    public float  SuccessBoostPctPerClash;
    public float  GoalLineDefensePctPerYardUnderTen;
    public float  DefensePredictionCorrectPenaltyPct;
    public float  DefensePredictionWrongBonusPct;
    public float  FieldGoalSuccessPctAtZero;
    public float  FieldGoalYardageForAutomaticFail;
    public float  ChanceOfPassFailureBeingSackPct;
}
