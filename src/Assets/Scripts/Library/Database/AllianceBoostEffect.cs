/// <summary>
/// What an alliance boost does to the plays of its style.
/// </summary>
public enum AllianceBoostEffect
{
    PlayAddSuccess,
    PlayAddCritSuccess,
    PlayAddYards,
    PlayMultiplyYards,
    DefenseReduceSuccess,
}
