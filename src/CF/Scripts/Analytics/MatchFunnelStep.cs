/// <summary>
/// A step of the in-match tutorial funnel. Each tutorial step of a match (<see cref="NufStepMatch"/>)
/// carries its funnel number in its data; NONE means the step is not part of the funnel. The number
/// is what the "funnel.match" event carries as its Progression.
/// </summary>
public enum MatchFunnelStep
{
    NONE = 0,
}
