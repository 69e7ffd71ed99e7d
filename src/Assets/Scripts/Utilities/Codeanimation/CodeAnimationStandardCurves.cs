using System.Collections.Generic;

/// <summary>
/// Knows every code animation anchor by name, so that animations can move objects between them.
/// </summary>
public static class CodeAnimationStandardCurves
{
    private static readonly Dictionary<string, CodeAnimationAnchor> s_anchors = new Dictionary<string, CodeAnimationAnchor>();

    public static void RegisterAnchor(CodeAnimationAnchor anchor)
    {
        s_anchors[anchor.name] = anchor;
    }

    public static void DeregisterAnchor(CodeAnimationAnchor anchor)
    {
        CodeAnimationAnchor registered;
        if (s_anchors.TryGetValue(anchor.name, out registered) && registered == anchor)
        {
            s_anchors.Remove(anchor.name);
        }
    }
}
