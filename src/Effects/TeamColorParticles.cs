/*
 * Applies the same team colour selection as TeamColorMaterial to the ParticleSystem's start
 * colour, keeping the existing start alpha. The colour is refreshed on every enable and whenever
 * RefreshColor is called; particles already emitted keep their colour.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TeamColorParticles : MonoBehaviour {

    public enum ColorChannel {
        PrimaryColor,
        SecondaryColor,
        TertiaryColor,
        UIColor
    }

    public bool UseOpponentColor = false;
    public bool IgnoreColorClashes = false;

    public ColorChannel TeamColor = ColorChannel.UIColor;
    private ParticleSystem m_particles;

    [Range(0, 2f)]
    public float Chroma = 1.0f;

    private ParticleSystem particles {
        get {
            if (m_particles == null) {
                m_particles = GetComponent<ParticleSystem>();
            }
            return m_particles;
        }
    }

    void OnEnable() {
        RefreshColor();
    }

    public void RefreshColor() {
        ColorMap map = AppManager.AthleteFactory.ColorMap;
        if (AppManager.User == null) {
            return;
        }

        var colors = map.GetTeamColors(AppManager.User.TeamDesign, AppManager.User.TeamColor);
        // Captured from the user's colours before the opponent swap, so opponent colours are
        // picked against the user's main colour.
        var appColor = colors.MainColor;

        if (UseOpponentColor && AppManager.CurrentMatchMeta.Opponent != null) {
            colors = map.GetTeamColors(AppManager.CurrentMatchMeta.Opponent.TeamDesign, AppManager.CurrentMatchMeta.Opponent.TeamColor);
        }

        Color newColor = Color.white;

        // TertiaryColor never goes through an opponent variant, so IgnoreColorClashes has no
        // effect on it; UIColor falls to the default case.
        switch (TeamColor) {
            case ColorChannel.PrimaryColor: {
                    newColor = (UseOpponentColor && !IgnoreColorClashes) ? colors.GetOpponentPrimary(appColor) : colors.Primary;
                    break;
                }

            case ColorChannel.SecondaryColor: {
                    newColor = (UseOpponentColor && !IgnoreColorClashes) ? colors.GetOpponentSecondary(appColor) : colors.Secondary;
                    break;
                }

            case ColorChannel.TertiaryColor: {
                    newColor = colors.Tertiary;
                    break;
                }

            default: // Note UI color maps to number primary
                {
                    newColor = (UseOpponentColor && !IgnoreColorClashes) ? colors.GetOpponentNumberPrimary(appColor) : colors.NumberPrimary;
                    break;
                }
        }

        // Chroma 1 skips the conversion; other values scale only the HSV value, e.g. V 0.6 with
        // Chroma 0.5 becomes 0.3.
        if (Chroma != 1.0f) {
            float H; float S; float V;
            Color.RGBToHSV(newColor, out H, out S, out V);
            var newV = Chroma * V;
            newColor = Color.HSVToRGB(H, S, newV);
        }

        if (particles != null) {
            // Alpha comes from the current start colour, so transparency set on the system
            // survives a refresh.
            newColor.a = particles.startColor.a;
            particles.startColor = newColor;
        }
    }
}
