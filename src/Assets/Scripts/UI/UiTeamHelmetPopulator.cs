using UnityEngine;

/// <summary>
/// Draws a team's helmet: its shell tinted with the team's colours from the ColorMap and its logo
/// decal. An opponent's helmet takes the alternate colours when its main colour clashes with the
/// user's team, as opponent uniforms do in a match.
/// </summary>
public class UiTeamHelmetPopulator : MonoBehaviour
{
    public UiChannelColorImage Helmet;
    public UiChannelColorImage Logo;

    /// <summary>
    /// Draws the helmet of a team.
    /// </summary>
    /// <param name="design">Uniform design in the ColorMap.</param>
    /// <param name="color">Colour scheme of that design.</param>
    /// <param name="logo">Logo in the ColorMap's team logos.</param>
    /// <param name="isOpponent">True for a team the user plays against.</param>
    public void Populate(int design, int color, int logo, bool isOpponent)
    {
        Color primary = Color.white;
        Color secondary = Color.white;
        Texture2D logoTexture = null;

        ColorMap map = AppManager.AthleteFactory != null ? AppManager.AthleteFactory.ColorMap : null;
        if (map != null && map.TeamDesigns != null && map.TeamDesigns.Length > 0)
        {
            ColorMap.TeamColorPallete colors = map.GetTeamColors(design, color);
            if (isOpponent && AppManager.User != null)
            {
                ColorMap.MainColor userColor = map.GetUserTeamColors().MainColor;
                primary = colors.GetOpponentPrimary(userColor);
                secondary = colors.GetOpponentSecondary(userColor);
            }
            else
            {
                primary = colors.Primary;
                secondary = colors.Secondary;
            }

            if (map.TeamLogos != null && logo >= 0 && logo < map.TeamLogos.Length)
            {
                logoTexture = Resources.Load<Texture2D>(map.TeamLogos[logo]);
            }
        }

        if (Helmet != null)
        {
            Helmet.PrimaryColor = primary;
            Helmet.SecondaryColor = secondary;
        }

        if (Logo != null)
        {
            Logo.Populate(logoTexture, primary, secondary);
            Logo.gameObject.SetActive(logoTexture != null);
        }
    }
}
