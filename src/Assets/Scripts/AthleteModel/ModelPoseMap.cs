namespace AthleteModel
{
    /// <summary>
    /// The pose an athlete model is rendered in; the value indexes AthleteAppearance's pose overrides.
    /// </summary>
    public enum ModelPoseMap
    {
        None = -1,
        Card,
        Position,
        Match,
        Story,
        APM_MAX,
    }
}
