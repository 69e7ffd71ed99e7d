/*
 * Drives one skill slot in the match athlete popup. The popup calls InitSkillbox once, assigns
 * CurrentSkill, then calls SetState, plus SetSkillCharge for charging skills. SetState records the
 * state and turns each frame, icon, button and text on only when the state is in that object's
 * list. Name and description text are rebuilt both on assignment and whenever their LocaliseText
 * fires OnLocalise, adding level and power strings. The activate button sends this slot's index
 * back to the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchAthletePopupSkillBox : MonoBehaviour
{
    public enum SkillState
    {
        None,
        Locked,
        ChargedEmpty,
        ChargedFilling,
        ChargedFull,
        ChargedActive,
        AutomaticInactive,
        AutomaticActive,
        END,
    }
    /// <summary>
    /// END matches none of the lists in SetState, so no state counts until SetState is called.
    /// </summary>
    private SkillState CurrentState = SkillState.END;

    public LocaliseText SkillName;
    public LocaliseText SkillDescription;
    public Text ActivationStatusText;
    public GameObject ActivateButton;
    public GameObject ChargePipParent;
    public GameObject[] ChargePips;
    public GameObject[] InactiveChargePips;

    public GameObject FrameLocked;
    public GameObject FrameChargedSkill;
    public GameObject FrameAutomaticSkill;

    public GameObject SkillIconLocked;
    public GameObject SkillIconChargedEmpty;
    public GameObject SkillIconChargedFilling;
    public GameObject SkillIconChargedFull;
    public GameObject SkillIconChargedActive;
    public GameObject SkillIconAutomaticInactive;
    public GameObject SkillIconAutomaticActive;

    public Image SkillIconFillImage;

    private MatchAthletePopup m_parentPopup;
    private int m_skillboxIndex;

    private AthleteSkill m_currentSkill;

    public AthleteSkill CurrentSkill
    {
        get { return m_currentSkill; }
        set
        {
            m_currentSkill = value;
            if (m_currentSkill != null)
            {
                SkillName.Key = m_currentSkill.NameStringKey;
                OnNameLocalised();
                SkillDescription.Key = m_currentSkill.DescriptionStringKey;
                OnDescriptionLocalised();
            }
        }
    }

    private void Start()
    {
        // Rebuilds the override texts whenever the underlying key is localised again, so the added
        // level and power strings survive a language refresh.
        SkillName.OnLocalise.AddListener(OnNameLocalised);
        SkillDescription.OnLocalise.AddListener(OnDescriptionLocalised);
    }

    public void InitSkillbox(MatchAthletePopup parentPopup, int skillboxIndex)
    {
        m_parentPopup = parentPopup;
        m_skillboxIndex = skillboxIndex;
    }

    public void ActivateButtonPressed()
    {
        m_parentPopup.SkillActivatedByUser(m_skillboxIndex);
    }

    public void SetState(SkillState theState, string activationCriteriaText)
    {
        CurrentState = theState;
        // None hides the whole box and returns before any child toggles.
        if (theState == SkillState.None)
        {
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);
        // The activate button appears only when the skill is fully charged.
        SetActiveIfInStates(ActivateButton, SkillState.ChargedFull);

        SetActiveIfInStates(FrameLocked, SkillState.Locked);
        SetActiveIfInStates(FrameChargedSkill, SkillState.ChargedEmpty, SkillState.ChargedFilling, SkillState.ChargedFull, SkillState.ChargedActive);
        // Pips and the status text show only while charging, whether empty or filling.
        SetActiveIfInStates(ChargePipParent, SkillState.ChargedEmpty, SkillState.ChargedFilling);
        SetActiveIfInStates(ActivationStatusText.gameObject, SkillState.ChargedEmpty, SkillState.ChargedFilling);
        SetActiveIfInStates(FrameAutomaticSkill, SkillState.AutomaticInactive, SkillState.AutomaticActive);

        SetActiveIfInStates(SkillIconLocked, SkillState.Locked);
        SetActiveIfInStates(SkillIconChargedEmpty, SkillState.ChargedEmpty);
        SetActiveIfInStates(SkillIconChargedFilling, SkillState.ChargedFilling);
        SetActiveIfInStates(SkillIconChargedFull, SkillState.ChargedFull);
        SetActiveIfInStates(SkillIconChargedActive, SkillState.ChargedActive);
        SetActiveIfInStates(SkillIconAutomaticInactive, SkillState.AutomaticInactive);
        SetActiveIfInStates(SkillIconAutomaticActive, SkillState.AutomaticActive);

        // Name and description are hidden only for a locked slot.
        SetActiveIfNotInStates(SkillName.gameObject, SkillState.Locked);
        SetActiveIfNotInStates(SkillDescription.gameObject, SkillState.Locked);
    }

    /// <summary>
    /// Compares against the stored CurrentState, so SetState must assign it before calling this.
    /// </summary>
    private void SetActiveIfInStates(GameObject theObject, params SkillState[] whichStates)
    {
        for (int i = 0; i < whichStates.Length; ++i)
        {
            if (CurrentState == whichStates[i])
            {
                theObject.SetActive(true);
                return;
            }
        }
        theObject.SetActive(false);
    }

    private void SetActiveIfNotInStates(GameObject theObject, params SkillState[] whichStates)
    {
        for (int i = 0; i < whichStates.Length; ++i)
        {
            if (CurrentState == whichStates[i])
            {
                theObject.SetActive(false);
                return;
            }
        }
        theObject.SetActive(true);
    }

    public void SetSkillCharge(int chargeLevel, int chargeMax)
    {
        if (SkillIconFillImage == null)
        {
            SkillIconFillImage = FindChildImage(SkillIconChargedFilling);
        }
        // Fill is the charge fraction, e.g. level 2 of 5 gives 0.4.
        SkillIconFillImage.fillAmount = chargeLevel / (float)chargeMax;

        // When the arrays differ in length, the inactive array is reallocated and each entry is
        // then filled lazily from its pip's first child Image.
        if (ChargePips.Length != InactiveChargePips.Length)
        {
            InactiveChargePips = new GameObject[ChargePips.Length];
        }
        for (int i = 0; i < ChargePips.Length; ++i)
        {
            // Pips beyond chargeMax are hidden, and the inactive overlay covers pips from
            // chargeLevel upward. For example, level 2 of 4 shows pips 0–1 filled and 2–3 empty.
            ChargePips[i].SetVisible(i < chargeMax);

            if (InactiveChargePips[i] == null)
            {
                InactiveChargePips[i] = FindChildImage(ChargePips[i]).gameObject;
            }
            InactiveChargePips[i].SetVisible(i >= chargeLevel);
        }
    }

    /// <summary>
    /// Returns the first Image among the descendants, inactive ones included, that is not on the
    /// object itself, or null if there is none.
    /// </summary>
    private Image FindChildImage(GameObject inThis)
    {
        Image[] allImagesInChildren = inThis.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < allImagesInChildren.Length; ++i)
        {
            if (allImagesInChildren[i].gameObject != inThis)
            {
                return allImagesInChildren[i];
            }
        }
        return null;
    }

    private void OnNameLocalised()
    {
        if (m_currentSkill == null)
        {
            return;
        }

        // Appends the translated level string after the localised name, inside a rich-text colour
        // tag chosen by IsPassive.
        string skillLevelString = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Level_" + m_currentSkill.Level);
        string levelColorString = m_currentSkill.IsPassive ? "06547DFF" : "7D3E06FF";
        SkillName.OverrideText = string.Format("{0} <color=#{1}>{2}</color>", SkillName.LocalisedText, levelColorString, skillLevelString);
    }

    private void OnDescriptionLocalised()
    {
        if (m_currentSkill == null)
        {
            return;
        }

        string skillPowerString = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Power_" + m_currentSkill.Level);
        // The localised description is a format string whose {0}, {1} and {2} take the power
        // string, EffectAmount and DurationLength.
        SkillDescription.OverrideText = string.Format(SkillDescription.LocalisedText, skillPowerString, m_currentSkill.EffectAmount, m_currentSkill.DurationLength);
    }
}
