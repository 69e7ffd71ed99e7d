/// <summary>
/// How a UIBezierPathImage draws its image along the path.
/// </summary>
public enum UIBezierPathType
{
    RepeatImageAlongLine,
    StrecthImageAlongLine
}
