using UnityEngine;

/// <summary>
/// Helpers that the game's screens share.
/// </summary>
public static class CFUtilities
{
    // The screen density that the UI's pixel distances were tuned for
    private const float REFERENCE_DPI = 160.0f;

    /// <summary>
    /// Scales a distance given in reference pixels to this screen's density.
    /// </summary>
    public static int ConvertScreenPixelDistance(int pixels)
    {
        if (Screen.dpi <= 0.0f)
        {
            return pixels;
        }

        return Mathf.RoundToInt(pixels * Screen.dpi / REFERENCE_DPI);
    }
}
