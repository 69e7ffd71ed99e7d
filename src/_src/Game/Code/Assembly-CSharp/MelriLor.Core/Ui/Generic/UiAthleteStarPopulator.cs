/*
 * Draws an athlete's star row. Shadows mark the rarity, filled stars mark the evo level, and the
 * current star fills partly with level progress inside the evo band. Populate shows evo progress
 * for the assigned athlete. PopulateRarity shows rarity only, either from an explicit rarity or
 * from the athlete's. Both walk five fixed positions and skip any index beyond the length of the
 * Stars or StarShadows array.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class UiAthleteStarPopulator : MonoBehaviour
{
    /// <summary>
    /// White at zero alpha, which makes an image invisible while it stays active.
    /// </summary>
    private static readonly Color s_clearColor = new Color(1f, 1f, 1f, 0f);

    public GameObject BottomRow;
    public Image[] Stars;
    public Image[] StarShadows;
    public Sprite EmptyBorder;
    public Sprite InProgressBorder;

    public bool IgnoreAthleteChange = false;

    private AthleteInstance m_athlete;

    public AthleteInstance AthleteInstance
    {
        get { return m_athlete; }
        set
        {
            m_athlete = value;
            if (!IgnoreAthleteChange)
            {
                Populate();
            }
        }
    }

    public void Populate(bool previousEvo = false, bool noAlpha = false)
    {
        if (AthleteInstance == null)
        {
            // Only the bottom row and the stars are hidden; the shadows keep their last state.
            BottomRow.Hide();

            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].Hide();
            }
            return;
        }

        int rarity = (int)AthleteInstance.Definition.Rarity;
        int evo = previousEvo ? AthleteInstance.EvoLevel - 1 : AthleteInstance.EvoLevel;
        // Position within a ten-level band. Fill goes 1 → 0.2, linear in between (2 → 0.275, 5 →
        // 0.5, 8 → 0.725), then 9 → 0.8.
        int level = AthleteInstance.Level % 10;

        float fill = 1f;
        switch (level)
        {
            case 0:
                // A level ending in 0 is full once it reaches the next band. For example, Level 20
                // at evo 1 gives 2 > 1, so fill is 1; at evo 2 it gives 2 > 2, so fill is 0.
                if (AthleteInstance.Level / 10 > evo)
                {
                    fill = 1f;
                }
                else
                {
                    fill = 0f;
                }
                break;
            case 1:
                fill = 0.2f;
                break;
            case 9:
                fill = 0.8f;
                break;
            default:
                fill = ((level - 1) / 8f) * 0.6f + 0.2f;
                break;

        }

        // The bottom row is used only for rarity 3 and up.
        BottomRow.SetVisible(rarity >= 3);

        for (int i = 0; i < 5; i++)
        {
            if (i < StarShadows.Length)
            {
                // Indices 0 through rarity show, so rarity r shows r + 1 shadows.
                StarShadows[i].SetVisible(i <= rarity);
                StarShadows[i].sprite = i <= evo ? InProgressBorder : EmptyBorder;
            }
            if (i < Stars.Length)
            {
                Stars[i].SetVisible(i <= evo);
                // Stars below the evo index are full; only the star at the evo index shows partial
                // progress.
                if (i == evo)
                {
                    Stars[i].fillAmount = fill;
                }
                else
                {
                    Stars[i].fillAmount = 1f;
                }

                // noAlpha forces full opacity, e.g. after PopulateRarity has set the stars to the
                // clear colour.
                if (noAlpha)
                {
                    Color c = Stars[i].color;
                    c.a = 1f;
                    Stars[i].color = c;
                }
            }
        }
    }

    /// <summary>
    /// rarity -1 means the athlete's own rarity is used. allVisible paints stars and shadows white
    /// instead of clear. useEmptyBorder forces the empty border on every shadow; otherwise only the
    /// first shadow gets the in-progress border, and only when not allVisible.
    /// </summary>
    public void PopulateRarity(int rarity = -1, bool allVisible = false, bool useEmptyBorder = false, float fillAmount = 1f)
    {
        if (rarity < 0)
        {
            if (AthleteInstance == null)
            {
                BottomRow.Hide();

                for (int i = 0; i < Stars.Length; i++)
                {
                    Stars[i].Hide();
                }
                return;
            }

            rarity = (int)AthleteInstance.Definition.Rarity;
        }

        BottomRow.SetVisible(rarity >= 3);

        for (int i = 0; i < 5; i++)
        {
            if (i < StarShadows.Length)
            {
                StarShadows[i].SetVisible(i <= rarity);
                StarShadows[i].sprite = useEmptyBorder ? EmptyBorder : (!allVisible && i == 0 ? InProgressBorder : EmptyBorder);
                StarShadows[i].color = (allVisible) ? Color.white : s_clearColor;
            }
            if (i < Stars.Length)
            {
                Stars[i].SetVisible(i <= rarity);
                Stars[i].fillAmount = fillAmount;
                Stars[i].color = (allVisible) ? Color.white : s_clearColor;
            }
        }
    }
}
