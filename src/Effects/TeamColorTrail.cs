/*
 * Applies the team colour selection used by the other TeamColor components to a trail by colouring
 * a private copy of the trail's material. The first refresh instantiates TrailData.TrailMaterial,
 * sets the colour on the copy and assigns the copy back to the trail; later refreshes reuse it.
 * OnEnable caches the shader property id before refreshing, and OnDestroy destroys the copy
 * because this component created it.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

[RequireComponent(typeof(TrailRenderer_Base))]
public class TeamColorTrail : MonoBehaviour {

    public enum ColorChannel {
        PrimaryColor,
        SecondaryColor,
        TertiaryColor,
        UIColor
    }

    public bool UseOpponentColor = false;
    public bool IgnoreColorClashes = false;

    public ColorChannel TeamColor = ColorChannel.UIColor;
    public string MaterialProperty = "_Color";

    [Range(0, 2f)]
    public float Chroma = 1.0f;

    private int m_propertyId;
    TrailRenderer_Base m_trail;
    /// <summary>
    /// Copy made on the first refresh that reaches the trail; it is null until then and again after
    /// OnDestroy.
    /// </summary>
    Material m_material;

    private TrailRenderer_Base trail {
        get {
            if (m_trail == null) {
                m_trail = GetComponent<TrailRenderer_Base>();
            }
            return m_trail;
        }
    }

    void OnEnable() {
        m_propertyId = Shader.PropertyToID(MaterialProperty);
        RefreshColor();
    }

    void OnDestroy() {
        if (m_material != null) {
            Destroy(m_material);
            m_material = null;
        }
    }

    public void RefreshColor() {
        ColorMap map = AppManager.AthleteFactory.ColorMap;
        if (AppManager.User == null) {
            return;
        }

        var colors = map.GetTeamColors(AppManager.User.TeamDesign, AppManager.User.TeamColor);
        var appColor = colors.MainColor;

        if (UseOpponentColor && AppManager.CurrentMatchMeta.Opponent != null) {
            colors = map.GetTeamColors(AppManager.CurrentMatchMeta.Opponent.TeamDesign, AppManager.CurrentMatchMeta.Opponent.TeamColor);
        }

        Color newColor = Color.white;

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

        // Scales brightness only; Chroma 1 leaves the colour as selected.
        if (Chroma != 1.0f) {
            float H; float S; float V;
            Color.RGBToHSV(newColor, out H, out S, out V);
            var newV = Chroma * V;
            newColor = Color.HSVToRGB(H, S, newV);
        }

        if (trail != null) {

            // Copying keeps the colour out of the material asset shared by other trails; after the
            // first call the trail already holds this copy.
            if (m_material == null) {
                m_material = Instantiate(trail.TrailData.TrailMaterial);
            }

            m_material.SetColor(m_propertyId, newColor);

            trail.TrailData.TrailMaterial = m_material;
            // Only an awake trail is cleared, and its current Emit flag is passed through
            // unchanged.
            if (trail.IsAwake) {
                trail.ClearSystem(trail.Emit);
            }
        }
    }
}
