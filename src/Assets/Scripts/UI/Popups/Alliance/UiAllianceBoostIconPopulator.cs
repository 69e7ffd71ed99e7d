/*
 * Shows one alliance boost: its level, its two-letter play style, its localised description and
 * one of four sub-icons. The sub-icon is picked by whether the effect is a success or yardage
 * effect and whether it is offense or defense. With no boost or level 0, the icon hides itself and
 * shows the no-boost placeholder instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using CodeStage.AntiCheat.ObscuredTypes;

public class UiAllianceBoostIconPopulator : MonoBehaviour
{
    [SerializeField]
    private Text m_levelText;

    [SerializeField]
    private Text m_playstyleText;

    public GameObject SubIconSuccess;
    public GameObject SubIconYardage;
    public GameObject SubIconDefSuccess;
    public GameObject SubIconDefYardage;
    public Text BoostDescription;

    public GameObject NoBoostAvailable;

    private bool m_active;

    public void Populate(AllianceBoostDefinition boost, int level)
    {
        // The placeholder is shown even though this object is hidden, so it has to live outside
        // this object.
        if (boost == null || level == 0)
        {
            gameObject.Hide();
            NoBoostAvailable.Show();
            return;
        }

        gameObject.Show();
        NoBoostAvailable.Hide();

        m_levelText.SetText(level.ToString("N0"));
        m_playstyleText.SetText(CFUtilities.GetTwoLetterStyleString(boost.PlayStyle));

		// Only these three effects count as success effects; every other effect is treated as
		// yardage.
		bool isSuccess;
		switch (boost.Effect)
		{
			case AllianceBoostEffect.PlayAddSuccess:
			case AllianceBoostEffect.PlayAddCritSuccess:
			case AllianceBoostEffect.DefenseReduceSuccess:
				isSuccess = true;
				break;

			default:
				isSuccess = false;
				break;
		}

		// Only the four Play effects count as offense. E.g. DefenseReduceSuccess is success but
		// not offense, so SubIconDefSuccess is shown.
		bool isOffense;
		switch(boost.Effect)
		{
			case AllianceBoostEffect.PlayAddSuccess:
			case AllianceBoostEffect.PlayAddCritSuccess:
			case AllianceBoostEffect.PlayAddYards:
			case AllianceBoostEffect.PlayMultiplyYards:
				isOffense = true;
				break;

			default:
				isOffense = false;
				break;
		}

        // The two flags select exactly one of the four sub-icons.
        SubIconSuccess.SetActive(isSuccess && isOffense);
        SubIconYardage.SetActive(!isSuccess && isOffense);
		SubIconDefSuccess.SetActive(isSuccess && !isOffense);
        SubIconDefYardage.SetActive(!isSuccess && !isOffense);
        BoostDescription.text = boost.GetLocalisedDescriptionForLevel(level);
        
        // Every successful Populate resets Active to false.
        Active = false;
    }

    public bool Active
    {
        get 
        {
            return m_active;
        }
        set
        {
            m_active = value;
        }
    }
}
