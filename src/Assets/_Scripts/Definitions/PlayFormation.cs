/// <summary>
/// The offensive formation that a play lines up in.
/// </summary>
public enum PlayFormation
{
    Pistol,
}
