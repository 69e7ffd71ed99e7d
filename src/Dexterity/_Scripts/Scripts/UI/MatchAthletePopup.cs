/*
 * Shows a detail popup for one athlete card during a match. SetToAthleteCard fills it from the
 * card's MatchAthlete: names, level, position, rarity background, dream text, legend bonus,
 * per-style stats and two skill boxes. It also renders the athlete model into a reused render
 * texture and slides a pointer arrow toward the card. Clicking the card already shown hides the
 * popup instead. Every show and hide goes through SetActivePrivate, which animates the popup,
 * toggles the match overlay and time/points layout, and asks MatchFlowManager to recheck time
 * scale. Start binds the skill boxes back to this popup so their activate buttons reach
 * SkillActivatedByUser.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class MatchAthletePopup : MonoBehaviour
{
    public bool DEBUG_FakeDreamComplete = false;

    public Text SmallNameField;
    public Text NameField;
    public Text PositionField;
    public Text LevelField;
    public RawImage AthleteImage;

    public Vector2 ImageDimensions = new Vector2(-1, -1);
    /// <summary>
    /// Created on the first SetToAthleteCard that has an AthleteImage, then reused for every later
    /// athlete image.
    /// </summary>
    private RenderTexture m_renderTexture;
    /// <summary>
    /// Config from the last TakeAthleteImage request; its Athlete is cleared before a new config
    /// replaces it.
    /// </summary>
    private AthleteFactory.AthleteImageConfig m_imageConfig;

    /// <summary>
    /// Indexed by the athlete's Rarity cast to int; only the matching entry is shown and null
    /// entries are skipped.
    /// </summary>
    public GameObject[] Backgrounds = new GameObject[5];

    public LocaliseText DreamDescription;
    public LocaliseText DreamProgressText;

    public GameObject CompleteDreamFrame;
    public LocaliseText CompleteDreamHeading;
    public LocaliseText CompleteDreamQuote;
    public LocaliseText CompleteDreamEffect;

    public Text PositionLegendBonus;

    /// <summary>
    /// Box i shows AthleteStyle i, so the array order must follow the enum order.
    /// </summary>
    public MatchAthletePopupStatBox[] StatBoxes;

    public GameObject SkillSection;
    /// <summary>
    /// Only slots 0 and 1 are initialised and filled, so at least two boxes must be assigned.
    /// </summary>
    public MatchAthletePopupSkillBox[] SkillBoxes;

    public GameObject TopArrow;
    public GameObject BottomArrow;
    public Color StatIncreasedColor;
    public Color StatDecreasedColor;
    public Color StatRegularColor;

    public UiAthleteStarPopulator StarPopulator;

    private float m_arrowHorizontalExtent = 0;
    public float ArrowHorizontalExtent
    {
        get
        {
            // Zero means not read yet, so the first read captures TopArrow's x before
            // SetToAthleteCard moves any arrow. If that x is zero, it is re-read on every call.
            if (m_arrowHorizontalExtent == 0)
            {
                m_arrowHorizontalExtent = Mathf.Abs(TopArrow.transform.localPosition.x);
            }
            return m_arrowHorizontalExtent;
        }
    }

    /// <summary>
    /// Card last passed to SetToAthleteCard; SetActivePrivate reads it to choose the animation, so
    /// it is set before the first show.
    /// </summary>
    private MatchAthleteCard m_currentAthleteCard;

    private bool m_activePrivate = false;
    public bool CurrentlyActive { get { return m_activePrivate; } }

    // Use this for initialization
    void Start()
    {
        // Tells each skill box its slot index so its button can report back to this popup.
        for (int i = 0; i < 2; i++)
        {
            SkillBoxes[i].InitSkillbox(this, i);
        }

        // Starts hidden, which matches m_activePrivate being false.
        this.gameObject.SetActive(false);
    }

    public void SetToAthleteCard(MatchAthleteCard theAthleteCard)
    {
        // if clicking the currently visible athlete card, just hide the popup
        if (m_activePrivate && m_currentAthleteCard == theAthleteCard)
        {
            VisuallyClosePopup();
            return;
        }

        m_currentAthleteCard = theAthleteCard;
        // Does nothing if the popup is already open on another card, so switching cards refreshes
        // the content without replaying the animation.
        SetActivePrivate(true);

        MatchAthlete matchAthlete = theAthleteCard.CurrentMatchAthlete;

        NameField.text = matchAthlete.MyAthleteInstance.Definition.Name.LastName.ToUpper();
        SmallNameField.text = matchAthlete.MyAthleteInstance.Definition.Name.FirstNameAndSuffix.ToUpper();
        LevelField.text = matchAthlete.MyAthleteInstance.Level.ToString();

        PositionField.text = CFUtilities.GetPositionStringLong(matchAthlete.MyAthleteInstance.Definition.Position, true).ToUpper();

        // Athlete Model
        if (AthleteImage != null)
        {
            // Texture is made once and kept on the RawImage; later calls only request a new image
            // into it.
            if (m_renderTexture == null)
            {
                m_renderTexture = AppManager.AthleteFactory.CreateAthleteTextureForImage(AthleteImage);
                AthleteImage.texture = m_renderTexture;
            }

            // Make sure we've not got the athlete instance in the old config
            // Can cause nullref if this athlete is same and we've changed team
            if (m_imageConfig != null)
            {
                m_imageConfig.Athlete = null;
            }

            m_imageConfig = new AthleteFactory.AthleteImageConfig();
            m_imageConfig.Athlete = matchAthlete.MyAthleteInstance;
            m_imageConfig.Pose = AthleteModel.ModelPoseMap.Card;
            // Team index 1 is treated as the opponent here and again when choosing the arrow.
            m_imageConfig.IsOpponent = matchAthlete.TeamIndex == 1;
            m_imageConfig.ShowHelmet = false;
            m_imageConfig.Texture = m_renderTexture;
            AppManager.AthleteFactory.TakeAthleteImage(m_imageConfig);

            AthleteImage.Show();
        }

        for (int i = 0; i < Backgrounds.Length; ++i)
        {
            if (Backgrounds[i] != null)
            {
                Backgrounds[i].SetActive(i == (int)matchAthlete.MyAthleteInstance.Definition.Rarity);
            }
        }

        AthleteDream matchAthleteDream = matchAthlete.MyAthleteInstance.GetDream();
        // Switches between the complete and in-progress dream widgets before only the visible set
        // is filled.
        SetDreamAssetVisibility(matchAthlete.DreamComplete);
        if (matchAthlete.DreamComplete == true)
        {
            CompleteDreamQuote.Key = matchAthleteDream.QuoteStringKey;
        }
        else
        {
            DreamDescription.Key = matchAthleteDream.QuoteStringKey;
            // If it's the player, show the current progress against the dream target
            if (m_currentAthleteCard.CurrentMatchAthlete.TeamIndex == 0)
            {
                // The summed progress is truncated to an int, so a sum of 4.6 against a target of
                // 10 reads "4/10" followed by the translated units.
                DreamProgressText.OverrideText = string.Format("{0}/{1} {2}",
                    (int)(matchAthlete.MyAthleteInstance.DreamProgressActual + matchAthlete.DreamProgressionToPush),
                    matchAthleteDream.EventAmount,
                    AppManager.DatabaseManager.LanguageDatabase.Translate(matchAthleteDream.UnitsStringKey));
            }
            else
            {
                // Inspecting an opponent, don't show stats
                DreamProgressText.OverrideText = string.Empty;
            }
        }

        int positionBonus = matchAthlete.MyAthleteInstance.PercentageBoostFromLegendBonus;
        // Shown only for a positive bonus, e.g. 15 gives the position name, the upper-cased
        // translated label, then ": +15%".
        if (positionBonus > 0)
        {
            PositionLegendBonus.gameObject.SetActive(true);
            PositionLegendBonus.text = matchAthlete.MyAthleteInstance.Definition.Position.ToString() + " "
                + AppManager.DatabaseManager.LanguageDatabase.Translate("Manage_LegendBonus").ToUpper()
                + ": +" + positionBonus + "%";
        }
        else
        {
            PositionLegendBonus.gameObject.SetActive(false);
        }

        for (int i = 0; i < StatBoxes.Length; ++i)
        {
            AthleteStyle theStyle = (AthleteStyle)i;
            StatBoxes[i].StatShortName.text = CFUtilities.GetShortStyleString(theStyle, true).ToUpper();

            // The box shows the clash stat. The arrows compare it with the base stat: base 50 and
            // clash 55 shows 55 with the up arrow, and equal values show neither arrow.
            int theBaseStat = matchAthlete.GetBaseStat(theStyle);
            int thePotentialStat = matchAthlete.GetClashStat(theStyle);

            string strStatValue = thePotentialStat.ToString();

            StatBoxes[i].ArrowUp.SetVisible(thePotentialStat > theBaseStat);
            StatBoxes[i].ArrowDown.SetVisible(thePotentialStat < theBaseStat);

            StatBoxes[i].StatValue.text = strStatValue;
        }

        for (int i = 0; i < 2; ++i)
        {
            MatchAthleteSkill skillToReport = matchAthlete.GetSkill(i);
            if (skillToReport != null)
            {
                SkillBoxes[i].gameObject.SetActive(true);
                SkillBoxes[i].CurrentSkill = skillToReport.MyAthleteSkill;

                // User-activated skills are shown as active first, then ready (only for the user's
                // team), otherwise charging. For example, 2/5 is ChargedFilling and 0/5 is
                // ChargedEmpty, both with the "level/threshold" text.
                if (skillToReport.UserActivatedSkill)
                {
                    if (skillToReport.IsCurrentlyActive)
                    {
                        SkillBoxes[i].SetState(MatchAthletePopupSkillBox.SkillState.ChargedActive, string.Empty);
                    }
                    // If the user is inspecting a non-player team, we should NOT display if the skill's ready to be fired
                    else if (skillToReport.AreAllConditionsMet() && MatchFlowManager.Instance.IsUserTeam(matchAthlete.TeamIndex))
                    {
                        SkillBoxes[i].SetState(MatchAthletePopupSkillBox.SkillState.ChargedFull, string.Empty);
                    }
                    else
                    {
                        string displayReason = skillToReport.SkillChargeLevel.ToString() + "/" + skillToReport.SkillChargeThreshold.ToString() + " "
                            + AppManager.DatabaseManager.LanguageDatabase.Translate("Match_Popup_Clashes");
                        SkillBoxes[i].SetState((skillToReport.SkillChargeLevel > 0) ? MatchAthletePopupSkillBox.SkillState.ChargedFilling :
                            MatchAthletePopupSkillBox.SkillState.ChargedEmpty, displayReason);
                        SkillBoxes[i].SetSkillCharge(skillToReport.SkillChargeLevel, skillToReport.SkillChargeThreshold);
                    }
                }
                else
                {
                    if (skillToReport.IsCurrentlyActive)
                    {
                        SkillBoxes[i].SetState(MatchAthletePopupSkillBox.SkillState.AutomaticActive, string.Empty);
                    }
                    else
                    {
                        SkillBoxes[i].SetState(MatchAthletePopupSkillBox.SkillState.AutomaticInactive, string.Empty);
                    }
                }
            }
            else
            {
                SkillBoxes[i].CurrentSkill = null;
                // An empty slot shows Locked when the definition has a skill for this slot at max
                // evolution (non-negative), otherwise None, which hides the box.
                MatchAthletePopupSkillBox.SkillState currentState = matchAthlete.MyAthleteInstance.Definition.GetSkillForMaxEvo(i) >= 0 ?
                    MatchAthletePopupSkillBox.SkillState.Locked :
                    MatchAthletePopupSkillBox.SkillState.None;
                SkillBoxes[i].SetState(currentState, string.Empty);
            }

            // Whether the whole skill section shows depends only on slot 0 having a skill.
            if (i == 0)
            {
                SkillSection.SetActive(skillToReport != null);
            }
        }

        StarPopulator.AthleteInstance = matchAthlete.MyAthleteInstance;

        bool isOpposition = matchAthlete.TeamIndex == 1;
        TopArrow.SetActive(isOpposition);
        BottomArrow.SetActive(!isOpposition);

        GameObject arrowToMove = isOpposition ? TopArrow : BottomArrow;

        // Centres the arrow on team index 2: with an extent of 300, index 0 gives -300, index 1
        // gives -150, index 2 gives 0 and index 4 gives 300.
        float newArrowX = (theAthleteCard.CurrentAthleteIndexWithinTeam - 2) / 2.0f * ArrowHorizontalExtent;
        Vector3 tempVector = arrowToMove.transform.localPosition;
        tempVector.x = newArrowX;
        arrowToMove.transform.localPosition = tempVector;
    }

    /// <summary>
    /// The complete set and the in-progress set are always shown exclusively of each other.
    /// </summary>
    private void SetDreamAssetVisibility(bool isComplete)
    {
        CompleteDreamFrame.gameObject.SetActive(isComplete);
        CompleteDreamHeading.gameObject.SetActive(isComplete);
        CompleteDreamQuote.gameObject.SetActive(isComplete);
        CompleteDreamEffect.gameObject.SetActive(isComplete);
        DreamDescription.gameObject.SetActive(!isComplete);
        DreamProgressText.gameObject.SetActive(!isComplete);
    }

    public void VisuallyClosePopup()
    {
        SetActivePrivate(false);
    }

    private void SetActivePrivate(bool isActive)
    {
        // No change, ignore
        if (m_activePrivate == isActive)
        {
            return;
        }

        // The hidden pose depends on the card's team; opening animates from that pose to "*", and
        // closing animates back to it.
        string visibleAnim = (m_currentAthleteCard.IsUserTeam) ? "DetPopupHiddenLow" : "DetPopupHiddenHigh";
        string inAnim = isActive ? visibleAnim : "*";
        string outAnim = isActive ? "*" : visibleAnim;

        CodeAnimationStandardCurves.AnimateMoveableBasic(this.gameObject, inAnim, outAnim, 0.2f);
        m_activePrivate = isActive;

        // Without MatchUiElements the popup still animates, but no overlay or time/points change
        // happens.
        if (MatchUiElements.Instance != null)
        {
            MatchUiElements.Instance.AthleteDetailDarkinator.SetShouldBeActive(isActive);
            MatchUiElements.Instance.SetTimeAndPointsState(m_activePrivate ? MatchUiElements.TimeAndPointsPosition.BehindBackground : MatchUiElements.TimeAndPointsPosition.StandardHigh);
        }

        // Runs after m_activePrivate is stored, so CurrentlyActive already reports the new state.
        MatchFlowManager.Instance.RecheckMatchTimeScale();
    }

    public void SkillActivatedByUser(int skillIndex)
    {
        // Uses the card last shown; skillIndex comes from the pressed skill box.
        MatchAthleteSkill activeSkill = m_currentAthleteCard.CurrentMatchAthlete.GetSkill(skillIndex);
        Log.Debug("SkillActivatedByUser " + skillIndex + " : " + activeSkill.MyAthleteSkill.Name);
        activeSkill.ActivateUserSkill();
        MatchFlowManager.Instance.SelectionManager.UserSkillActivated();
    }
}
