/*
 * Writes a team color into one shader color property of this renderer through a
 * MaterialPropertyBlock, leaving the material asset unchanged. RefreshColor, run on enable, looks
 * up the user's team colors or the current opponent's, picks one channel, can scale its
 * brightness, and keeps the alpha already present on the renderer. With AlwaysUpdate set,
 * LateUpdate reapplies the stored color each frame and copies in the current alpha, so alpha
 * written by other code is kept.
 */
using MelriLor;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class TeamColorMaterial : MonoBehaviour {

    public enum ColorChannel {
        PrimaryColor,
        SecondaryColor,
        TertiaryColor,
        UIColor
    }

    public bool UseOpponentColor = false;
    public bool IgnoreColorClashes = false;
    public bool AlwaysUpdate = false;

    public ColorChannel TeamColor = ColorChannel.UIColor;
    public string MaterialProperty = "_Color";

    [Range(0, 2f)]
    public float Chroma = 1.0f;

    /// <summary>
    /// Cached in OnEnable, so a changed MaterialProperty applies only after the next enable.
    /// </summary>
    private int m_propertyId;
    private Renderer m_renderer;
    private Color m_color;
    private MaterialPropertyBlock m_propBlock;

    private Renderer Renderer {
        get {
            if (m_renderer == null) {
                m_renderer = GetComponent<Renderer>();
            }
            return m_renderer;
        }
    }

    void OnEnable() {
        m_propertyId = Shader.PropertyToID(MaterialProperty);
        m_propBlock = new MaterialPropertyBlock();
        RefreshColor();
    }

    void LateUpdate() {
        if (AlwaysUpdate && Renderer != null) {
            Renderer.GetPropertyBlock(m_propBlock);
            Color main = m_propBlock.GetVector(m_propertyId);
            m_color.a = main.a;
            m_propBlock.SetColor(m_propertyId, m_color);
            Renderer.SetPropertyBlock(m_propBlock);
        }
    }

    public void RefreshColor() {
        ColorMap map = AppManager.AthleteFactory.ColorMap;
        // When there is no user, nothing is written and m_color keeps its previous value.
        if (AppManager.User == null) {
            return;
        }

        var colors = map.GetTeamColors(AppManager.User.TeamDesign, AppManager.User.TeamColor);
        // This stays the user's main color even when opponent colors are chosen, and it is passed
        // to the opponent lookups below.
        var appColor = colors.MainColor;

        // If no opponent exists, UseOpponentColor still routes through the GetOpponent methods,
        // using the user's own colors.
        if (UseOpponentColor && AppManager.CurrentMatchMeta.Opponent != null) {
            colors = map.GetTeamColors(AppManager.CurrentMatchMeta.Opponent.TeamDesign, AppManager.CurrentMatchMeta.Opponent.TeamColor);
        }

        m_color = Color.white;

        switch (TeamColor) {
            case ColorChannel.PrimaryColor: {
                    m_color = (UseOpponentColor && !IgnoreColorClashes) ? colors.GetOpponentPrimary(appColor) : colors.Primary;
                    break;
                }

            case ColorChannel.SecondaryColor: {
                    m_color = (UseOpponentColor && !IgnoreColorClashes) ? colors.GetOpponentSecondary(appColor) : colors.Secondary;
                    break;
                }

            // The tertiary channel never goes through clash handling.
            case ColorChannel.TertiaryColor: {
                    m_color = colors.Tertiary;
                    break;
                }

            default: // Note UI color maps to number primary
                {
                    m_color = (UseOpponentColor && !IgnoreColorClashes) ? colors.GetOpponentNumberPrimary(appColor) : colors.NumberPrimary;
                    break;
                }
        }

        // Only the HSV value is scaled. For example, Chroma 0.5 on V = 0.8 gives V = 0.4, and hue
        // and saturation are unchanged.
        if (Chroma != 1.0f) {
            float H; float S; float V;
            Color.RGBToHSV(m_color, out H, out S, out V);

            var newV = Chroma * V;
            m_color = Color.HSVToRGB(H, S, newV);
        }

        if (Renderer != null) {
            Renderer.GetPropertyBlock(m_propBlock);
            // While the block is still empty, alpha comes from the shared material's property;
            // otherwise it comes from the block.
            Color main = (m_propBlock.isEmpty && Renderer.sharedMaterial != null) ? Renderer.sharedMaterial.GetColor(m_propertyId) : m_propBlock.GetColor(m_propertyId);
            m_color.a = main.a;
            m_propBlock.SetColor(m_propertyId, m_color);
            Renderer.SetPropertyBlock(m_propBlock);
        }

    }
}
