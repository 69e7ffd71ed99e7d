using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The picture of an athlete on a card: the athlete factory renders the athlete's model, in the card pose,
/// into a texture shown by a RawImage. An opponent's athlete is rendered in the opponent's colours.
/// </summary>
public class UiAthleteCardImage : MonoBehaviour
{
    public RawImage Image;
    public Vector2 ImageDimensions = new Vector2(-1f, -1f);
    public Vector3 PlayerOffset;
    public bool ShowHelmet = false;
    public bool IsOpponent = false;

    private AthleteInstance m_athlete;
    private RenderTexture m_renderTexture;
    private AthleteFactory.AthleteImageConfig m_imageConfig;

    public AthleteInstance AthleteInstance { get { return m_athlete; } }

    /// <summary>Renders the athlete (or hides the picture when there is none).</summary>
    public void SetAthlete(AthleteInstance athlete)
    {
        m_athlete = athlete;
        if (Image == null)
        {
            return;
        }

        if (m_imageConfig != null)
        {
            // the previous render must not land on this card any more
            m_imageConfig.Athlete = null;
            m_imageConfig = null;
        }

        if (athlete == null)
        {
            Image.Hide();
            return;
        }

        if (m_renderTexture == null)
        {
            m_renderTexture = AppManager.AthleteFactory.CreateAthleteTextureForImage(Image, ImageDimensions);
            Image.texture = m_renderTexture;
        }

        m_imageConfig = new AthleteFactory.AthleteImageConfig();
        m_imageConfig.Athlete = athlete;
        m_imageConfig.Pose = AthleteModel.ModelPoseMap.Card;
        m_imageConfig.IsOpponent = IsOpponent;
        m_imageConfig.ShowHelmet = ShowHelmet;
        m_imageConfig.Texture = m_renderTexture;
        m_imageConfig.Offset = PlayerOffset;
        m_imageConfig.CompletionCallback = ImageRendered;

        Image.Hide();
        AppManager.AthleteFactory.TakeAthleteImage(m_imageConfig);
    }

    private void ImageRendered()
    {
        if (Image != null && m_athlete != null)
        {
            Image.Show();
        }
    }

    private void OnDestroy()
    {
        if (m_imageConfig != null)
        {
            m_imageConfig.Athlete = null;
        }
        if (m_renderTexture != null)
        {
            Destroy(m_renderTexture);
        }
    }
}
