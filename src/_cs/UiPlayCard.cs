using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A play card of the team screens (playbook, playbook editor, play details): the play's name, style, rarity,
/// level, average yards, success rate, knowledge and new flag, filled from the play instance set on it, and
/// the equip toggle used by the playbook editor.
/// </summary>
public class UiPlayCard : MonoBehaviour
{
    public Text PlayNameText;
    public LocaliseText StyleText;
    public Image StyleIcon;
    public Sprite[] StyleIcons;             // indexed by AthleteStyle
    public GameObject[] RarityBackgrounds;  // indexed by PlayRarity
    public Text LevelText;
    public Text YardsText;
    public Text SuccessText;
    public Image KnowledgeFill;
    public GameObject NewFlag;
    public UiEquipButton EquipButton;

    private PlayInstance m_play;

    public PlayInstance Play
    {
        get { return m_play; }
        set
        {
            m_play = value;
            Populate();
        }
    }

    public void Populate()
    {
        if (m_play == null || m_play.Definition == null)
        {
            SetText(PlayNameText, string.Empty);
            SetText(LevelText, string.Empty);
            SetText(YardsText, string.Empty);
            SetText(SuccessText, string.Empty);
            return;
        }

        PlayDefinition definition = m_play.Definition;

        SetText(PlayNameText, definition.Name.ToUpper());
        if (StyleText != null)
        {
            StyleText.SetKey(CFUtilities.GetLongStyleString(definition.Category, false));
        }

        int style = (int)definition.Category;
        if (StyleIcon != null && StyleIcons != null && style < StyleIcons.Length && StyleIcons[style] != null)
        {
            StyleIcon.sprite = StyleIcons[style];
        }

        int rarity = (int)definition.Rarity;
        if (RarityBackgrounds != null)
        {
            for (int i = 0; i < RarityBackgrounds.Length; i++)
            {
                if (RarityBackgrounds[i] != null)
                {
                    RarityBackgrounds[i].SetVisible(i == rarity);
                }
            }
        }

        SetText(LevelText, m_play.Level.ToString());
        SetText(YardsText, m_play.AverageYards.ToString("0.0"));
        SetText(SuccessText, definition.SuccessPercent + "%");

        if (KnowledgeFill != null)
        {
            KnowledgeFill.fillAmount = m_play.Level >= PlayInstance.PlayMaxLevel ? 1f : Mathf.Clamp01(m_play.KnowledgePercent);
        }
        if (NewFlag != null)
        {
            NewFlag.SetVisible(m_play.IsNew && !m_play.Seen);
        }
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
