/*
 * Shows one athlete on a profile card. Initialise fills in the level, last name, short position
 * and rarity background, then calls UpdateVisibleAthlete. That method has the athlete factory
 * render the athlete's model into a render texture shown by the RawImage. The image stays hidden
 * until the factory calls TakeImageComplete. ShowDetailsPopup stores the athlete as the selected
 * opponent in app state, then adds and presses a scene-change button that opens the full athlete
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerProfileAthleteCard : MonoBehaviour
{
    public RawImage AthleteImage;
    public Vector2 ImageDimensions;
    public Vector3 PlayerOffset;

    /// <summary>
    /// The render request last handed to the factory, kept so the next update can detach its
    /// Athlete before a new request replaces it.
    /// </summary>
    private AthleteFactory.AthleteImageConfig m_imageConfig;
    /// <summary>
    /// Created on the first update and reused by every later render request from this card.
    /// </summary>
    private RenderTexture m_renderTexture;
    private AthleteInstance m_athleteInstance;

    public UiAthleteStarPopulator StarPopulator;
    public GameObject[] RarityBackgrounds;

    public Text LevelText;
    public Text LastName;
    public Text Position;

    public void Initialise(AthleteInstance athleteInstance)
    {
        m_athleteInstance = athleteInstance;
        // A null athlete leaves all labels, backgrounds and the image as they were.
        if (m_athleteInstance != null)
        {
            LevelText.SetText(string.Format("{0}", m_athleteInstance.Level));
            StarPopulator.AthleteInstance = athleteInstance;

            LastName.SetText(m_athleteInstance.Definition.Name.LastName);

            string positionName = CFUtilities.GetPositionStringShort(m_athleteInstance.Definition.Position, true);
            Position.SetText(positionName);

            // The rarity's integer value picks the background index; only that one is shown, and a
            // value past the array's end shows none.
            int rarity = (int)m_athleteInstance.Definition.Rarity;
            for (int i = 0; i < RarityBackgrounds.Length; i++)
            {
                RarityBackgrounds[i].SetVisible(i == rarity);
            }
            UpdateVisibleAthlete();
        }
    }

    private void UpdateVisibleAthlete()
    {
        if (AthleteImage != null && m_athleteInstance != null)
        {
            if (m_renderTexture == null)
            {
                m_renderTexture = AppManager.AthleteFactory.CreateAthleteTextureForImage(AthleteImage, ImageDimensions);
                AthleteImage.texture = m_renderTexture;
            }

            // The previous request stops referring to the athlete before a fresh config is built
            // for the new render.
            if (m_imageConfig != null)
            {
                m_imageConfig.Athlete = null;
            }

            m_imageConfig = new AthleteFactory.AthleteImageConfig();

            m_imageConfig.Athlete = m_athleteInstance;
            m_imageConfig.Pose = AthleteModel.ModelPoseMap.Match;
            m_imageConfig.IsOpponent = true;
            m_imageConfig.ShowHelmet = false;
            m_imageConfig.Texture = m_renderTexture;
            m_imageConfig.Offset = PlayerOffset;
            // The image is hidden here and shown again only when the factory invokes
            // TakeImageComplete.
            AthleteImage.Hide();
            m_imageConfig.CompletionCallback = TakeImageComplete;
            AppManager.AthleteFactory.TakeAthleteImage(m_imageConfig);
        }
    }

    public void TakeImageComplete()
    {
        AthleteImage.Show();
    }

    public void ShowDetailsPopup()
    {
        // The athlete is stored in app state before the scene change is triggered.
        AppManager.AppState.SelectedOpponentAthlete = m_athleteInstance;
        var popup = gameObject.AddComponent<UiChangeSceneButton>();
        popup.TargetScene = "FullAthletePopup";
        popup.ButtonPressed();
    }
}
