namespace MelriLor.Toolkit.Screen
{
    /// <summary>
    /// Converts distances that the UI was tuned for on a reference screen to this screen's density.
    /// </summary>
    public static class ScreenDensity
    {
        /// <summary>The density, in dots an inch, that the UI's pixel distances were tuned for.</summary>
        public const float ReferenceDpi = 160.0f;

        /// <summary>A distance in reference pixels, in this screen's pixels (unchanged when the density is unknown).</summary>
        public static int ToDevicePixels(int referencePixels)
        {
            float dpi = UnityEngine.Screen.dpi;
            if (dpi <= 0.0f)
            {
                return referencePixels;
            }

            return UnityEngine.Mathf.RoundToInt(referencePixels * dpi / ReferenceDpi);
        }
    }
}
