/*
 * Drives one on-screen athlete card in a match: it shows the athlete's name, one stat with an up
 * or down arrow, two skill slot indicators, a portrait rendered into a RenderTexture, and the
 * clash-result effects. Movement is a small state machine: callers set a target with
 * SetTargetAnimState, and Update waits until no code or classic animation is playing and any delay
 * has run out, then calls AdvanceAnimState to take one step and play that step's in, out, glow or
 * darken animation. Assigning a new athlete with SetToMatchAthlete while the card is showing sends
 * the card out and back in. The new athlete's data and portrait are drawn by UpdateVisibleAthlete
 * as the card re-enters from Offscreen. A clash result is stored by SetPendingClashResult and only
 * shown when the card steps into OnscreenInClash.
 */
using MelriLor.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MatchAthleteCard : MonoBehaviour
{
    /// <summary>
    /// GoOffscreenRefreshAndReturn is only ever a target. AdvanceAnimState turns it into an out
    /// animation to GoOffscreen_Common and retargets OnscreenRegular. GoOffscreen_Common is the
    /// sliding-out state, which settles to Offscreen on the next step.
    /// </summary>
    public enum MatchAthleteAnimState
    {
        Initial = 0,
        Offscreen,
        OnscreenRegular,
        OnscreenInClash,
        OnscreenDarkened,
        GoOffscreenRefreshAndReturn,
        GoOffscreen_Common,
        END
    };

    /// <summary>
    /// One value per skill slot; it is stored in m_currentSkillIndicatorStatus and passed to
    /// MatchAthleteCardSkill to choose which images show.
    /// </summary>
    public enum SkillIndicatorStatus
    {
        Initial = 0,
        NotAvailable,
        PassiveSkill_Inactive,
        PassiveSkill_Active,
        ActiveSkill_Charging,
        ActiveSkill_Charged,
        ActiveSkill_Active,
        END
    };

    const float IndentPeriodInverse = 5.0f;

    public GameObject[] Backgrounds = new GameObject[5];

    public Text NameText;
    public Text PositionText;
    public Text NumberText;
    public Text StatPositionText;
    public Image StatBackground;
    public GameObject StatArrow;
    /// <summary>
    /// Fetched from StatArrow the first time a nonzero plusOrMinus reaches SetStatText.
    /// </summary>
    Image m_statArrowImage;
    public GameObject CurrentStatHideShow;

    public GameObject WinnerImprovesPie;
    public GameObject WinnerWeakensPie;

    public GameObject WinningClashIndicator;

    public Image[] SkillFrames;
    public MatchAthleteCardSkill[] SkillBoxes;

    public RawImage[] AthleteImages;
    /// <summary>
    /// One texture per portrait slot. There are two when CacheAthleteImages is set (0 offensive, 1
    /// defensive), otherwise one. Each is created on first use in SetAthleteImage and destroyed in
    /// OnDestroy.
    /// </summary>
    RenderTexture[] m_renderTextures;
    /// <summary>
    /// The athlete last rendered into each slot, so SetAthleteImage can show that texture again
    /// without asking for a new render.
    /// </summary>
    MatchAthlete[] m_currentlyShownAthlete;
    /// <summary>
    /// The most recent render request; its Athlete is cleared before a new request replaces it.
    /// </summary>
    AthleteFactory.AthleteImageConfig m_imageConfig;
    bool m_cacheAthleteImages;
    public Vector2 ImageDimensions;
    public Vector3 PlayerOffset;

    public CodeAnimationClassic AnimChild;

    public GameObject ClashFxLocator;

    private Animator m_preClashAnimation;

    private bool m_isVisible = true;

    /// <summary>
    /// Update moves the current state one step at a time until it equals the target.
    /// </summary>
    MatchAthleteAnimState m_currentAnimState, m_targetAnimState;
    /// <summary>
    /// Counted down by MatchFlowManager.AnimDeltaTime, but only while no animation is playing.
    /// </summary>
    float m_changeAnimStateDelay;

    /// <summary>
    /// The assigned athlete and the athlete whose info and portrait are on screen. These differ
    /// while a swap waits for the card to go out and come back.
    /// </summary>
    MatchAthlete m_currentMatchAthlete, m_currentVisibleMatchAthlete;

    public MatchAthlete CurrentMatchAthlete
    {
        get { return m_currentMatchAthlete; }
    }

    /// <summary>
    /// Sign gives the outcome: above zero is a win, below zero a loss, zero a tie.
    /// </summary>
    int m_pendingClashResult;

    /// <summary>
    /// -1 when the card is not in a clash; index 0 on a user-team card plays the resolve sound.
    /// </summary>
    int m_clashIndex;

    public int ClashIndex
    {
        get { return m_clashIndex; }
    }

    bool m_isUserTeam;

    public bool IsUserTeam
    {
        get { return m_isUserTeam; }
    }

    int m_athleteIndexWithinTeam;

    public int AthleteIndexWithinTeam
    {
        get { return m_athleteIndexWithinTeam; }
    }

    /// <summary>
    /// InitialiseCard sets this only for user-team cards. SetToMatchAthlete uses it to stagger
    /// swaps by 0.1 seconds per index.
    /// </summary>
    [HideInInspector]
    public int CurrentAthleteIndexWithinTeam;

    /// <summary>
    /// Two skill slots, matching the two slots UpdateSkillIndicators fills.
    /// </summary>
    SkillIndicatorStatus[] m_currentSkillIndicatorStatus;

    CodeAnimationMoveable m_cachedMoveable;

    /// <summary>
    /// Sizes the image arrays from the CacheAthleteImages setting and blanks the text and clash
    /// indicators. It sets the current state to Offscreen without touching the target.
    /// </summary>
    void Start()
    {
        m_cacheAthleteImages = AppManager.DatabaseManager.MatchParams.CacheAthleteImages;

        m_renderTextures = new RenderTexture[m_cacheAthleteImages ? 2 : 1];
        m_currentlyShownAthlete = new MatchAthlete[(m_cacheAthleteImages ? 2 : 1)];
        m_currentSkillIndicatorStatus = new SkillIndicatorStatus[2];

        m_cachedMoveable = GetComponent<CodeAnimationMoveable>();

        NameText.text = "---";
        PositionText.text = String.Empty;

        m_currentAnimState = MatchAthleteAnimState.Offscreen;

        StatBackground.SetColor(Color.black);
        ClearStatText();
        ClearClashResultIndicator();

        // Only redraws if an athlete is already assigned and shown.
        RefreshCard();
    }

    /// <summary>
    /// Waits for any animation to finish, then for the delay, and makes at most one state step per
    /// frame.
    /// </summary>
    void Update()
    {
        if (m_targetAnimState != m_currentAnimState)
        {
            if (!IsAnimating())
            {
                if (m_changeAnimStateDelay > 0.0f)
                {
                    m_changeAnimStateDelay -= MatchFlowManager.AnimDeltaTime;
                }
                else
                {
                    AdvanceAnimState();
                }
            }
        }
    }

    public bool IsAtRest()
    {
        return (m_targetAnimState == m_currentAnimState && !IsAnimating());
    }

    public bool HasArrivedInState(MatchAthleteAnimState theState)
    {
        return (m_targetAnimState == m_currentAnimState && m_currentAnimState == theState && !IsAnimating());
    }

    /// <summary>
    /// Moves the effect parent to ClashFxLocator and keeps its first child Animator hidden until
    /// SetClashResultIndicator triggers it.
    /// </summary>
    public void SetPreClashAnimObject(GameObject animParent)
    {
        Animator animator = animParent.GetComponentInChildren<Animator>();
        animParent.transform.position = ClashFxLocator.transform.position;
        m_preClashAnimation = animator;
        m_preClashAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// The card counts as busy while either its own moveable animation or AnimChild's classic
    /// animation is running.
    /// </summary>
    public bool IsAnimating()
    {
        if (m_cachedMoveable != null && m_cachedMoveable.IsCodeAnimating)
        {
            return true;
        }

        if (AnimChild != null && AnimChild.IsRegularAnimating)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The object is re-activated because an inactive card gets no Update calls and so could never
    /// advance.
    /// </summary>
    public void SetTargetAnimState(MatchAthleteAnimState theState, float delayBeforeChange)
    {
        m_targetAnimState = theState;
        m_changeAnimStateDelay = delayBeforeChange;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Takes exactly one step toward the target. For example, going from Offscreen to
    /// OnscreenInClash first slides in to OnscreenRegular, then on a later idle frame glows into
    /// OnscreenInClash and shows the clash result. Going from OnscreenInClash to OnscreenDarkened
    /// passes back through OnscreenRegular.
    /// </summary>
    void AdvanceAnimState()
    {
        if (m_targetAnimState == m_currentAnimState)
        {
            return;
        }

        switch (m_currentAnimState)
        {
            case MatchAthleteAnimState.Initial:
            case MatchAthleteAnimState.Offscreen:
                {
                    // The visible athlete is updated before the in animation starts, so the new
                    // data is on the card as it slides in.
                    UpdateVisibleAthlete();
                    gameObject.SetActive(true);
                    SetVisible(true);
                    ChangeStateWithAnim(MatchAthleteAnimState.OnscreenRegular, "AthleteCard_UserTeam_In", "AthleteCard_OpponentTeam_In");
                }
                break;

            case MatchAthleteAnimState.OnscreenRegular:
                switch (m_targetAnimState)
                {
                    case MatchAthleteAnimState.OnscreenInClash:
                        ShowClashResult();
                        ChangeStateWithAnim(MatchAthleteAnimState.OnscreenInClash, "AthleteCard_Glow_In");
                        break;
                    case MatchAthleteAnimState.OnscreenDarkened:
                        ChangeStateWithAnim(MatchAthleteAnimState.OnscreenDarkened, "AthleteCard_Darkenator_In");
                        break;
                    case MatchAthleteAnimState.GoOffscreenRefreshAndReturn:
                        ChangeStateWithAnim(MatchAthleteAnimState.GoOffscreen_Common, "AthleteCard_UserTeam_Out", "AthleteCard_OpponentTeam_Out");
                        // Once the out animation ends, GoOffscreen_Common settles to Offscreen and
                        // the next step brings the card back in, which refreshes it.
                        m_targetAnimState = MatchAthleteAnimState.OnscreenRegular;
                        break;
                    case MatchAthleteAnimState.Offscreen:
                        ChangeStateWithAnim(MatchAthleteAnimState.GoOffscreen_Common, "AthleteCard_UserTeam_Out", "AthleteCard_OpponentTeam_Out");
                        break;
                }
                break;

            case MatchAthleteAnimState.OnscreenInClash:
                ChangeStateWithAnim(MatchAthleteAnimState.OnscreenRegular, "AthleteCard_Glow_Out");
                break;
            case MatchAthleteAnimState.OnscreenDarkened:
                ChangeStateWithAnim(MatchAthleteAnimState.OnscreenRegular, "AthleteCard_Darkenator_Out");
                break;

            case MatchAthleteAnimState.GoOffscreenRefreshAndReturn:
                Log.Error("Card should never actually be in GoOffscreenRefreshAndReturn state!");
                break;
            // No animation here; the card only deactivates if it is meant to stay offscreen.
            case MatchAthleteAnimState.GoOffscreen_Common:
                m_currentAnimState = MatchAthleteAnimState.Offscreen;

                if (m_targetAnimState == MatchAthleteAnimState.Offscreen)
                {
                    gameObject.SetActive(false);
                }
                break;
        }
    }

    void ChangeStateWithAnim(MatchAthleteAnimState newState, string animNameEither)
    {
        ChangeStateWithAnim(newState, animNameEither, animNameEither);
    }

    /// <summary>
    /// The user or opponent animation is picked by team. The state changes at once, and the started
    /// animation then holds off further steps through IsAnimating.
    /// </summary>
    void ChangeStateWithAnim(MatchAthleteAnimState newState, string animNameUser, string animNameAi)
    {
        CodeAnimationStandardCurves.ClassicAnimation(AnimChild.gameObject, m_isUserTeam ? animNameUser : animNameAi);
        m_currentAnimState = newState;
    }

    /// <summary>
    /// Sets the current state directly, without any animation and without changing the target.
    /// </summary>
    public void SetAnimState(MatchAthleteAnimState newState)
    {
        m_currentAnimState = newState;
    }

    /// <summary>
    /// AthleteStyle.END stands for "no stat" in SetStatText.
    /// </summary>
    public void ClearStatText()
    {
        SetStatText(AthleteStyle.END, (int)0, 0);
    }

    /// <summary>
    /// The sign of plusOrMinus sets the arrow. For example, (style, 7, 1) shows "7" with a green
    /// arrow rotated -90, and (style, 7, -1) shows a red arrow at 90. (style, 7, 0) shows "    7"
    /// padded with four spaces and no arrow. Arrow angle and colour change only when plusOrMinus is
    /// nonzero.
    /// </summary>
    public void SetStatText(AthleteStyle theStyle, int theValue, int plusOrMinus)
    {
        bool visible = false;

        if (theStyle == AthleteStyle.END)
        {
            NumberText.text = String.Empty;
            StatPositionText.text = String.Empty;
        }
        else
        {
            visible = true;
            NumberText.text = ((plusOrMinus == 0 ? "    " : String.Empty) + theValue.ToString());
            StatPositionText.text = CFUtilities.GetShortStyleString(theStyle, true).ToUpper();
        }

        StatArrow.SetActive(visible && plusOrMinus != 0);
        CurrentStatHideShow.SetActive(visible);

        if (plusOrMinus != 0)
        {
            if (m_statArrowImage == null)
            {
                m_statArrowImage = StatArrow.GetComponent<Image>();
            }

            StatArrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, (plusOrMinus > 0 ? -90.0f : 90.0f));
            m_statArrowImage.SetColor(plusOrMinus > 0 ? new Color(0.0f, 0.8f, 0.15f) : new Color(0.8f, 0.0f, 0.15f));
        }
    }

    /// <summary>
    /// Points this card's anchor at another card's anchor, or clears it when given null or itself.
    /// The card snaps there while Offscreen and otherwise moves over 0.3 seconds.
    /// </summary>
    public void OverrideHomePosition(MatchAthleteCard targetCardForPosition)
    {
        if (targetCardForPosition == null || targetCardForPosition == this)
        {
            GetComponent<CodeAnimationAnchor>().SetRedirectionAnchor(null);
        }
        else
        {
            GetComponent<CodeAnimationAnchor>().SetRedirectionAnchor(targetCardForPosition.GetComponent<CodeAnimationAnchor>());
        }

        if (m_currentAnimState == MatchAthleteAnimState.Offscreen)
        {
            CodeAnimationStandardCurves.SnapToAnchor(gameObject, "*");
        }
        else
        {
            CodeAnimationStandardCurves.AnimateMoveableBasic(gameObject, string.Empty, "*", 0.3f);
        }
    }

    /// <summary>
    /// Releases the portrait textures this card created.
    /// </summary>
    void OnDestroy()
    {
        if (m_renderTextures != null)
        {
            foreach (RenderTexture t in m_renderTextures)
            {
                if (t != null)
                {
                    Destroy(t);
                }
            }
        }
    }

    /// <summary>
    /// indicatorIndex must be 0 or 1, the size of the status array.
    /// </summary>
    public void SetIndicator(int indicatorIndex, float fillProportion, SkillIndicatorStatus indicatorStatus)
    {
        m_currentSkillIndicatorStatus[indicatorIndex] = indicatorStatus;
        SkillBoxes[indicatorIndex].SetIndicatorStatus(fillProportion, indicatorStatus);
    }

    public bool AnyActiveSkillsAvailable()
    {
        return AnySkillsAvailableInState(SkillIndicatorStatus.ActiveSkill_Charged);
    }

    public bool AnyPassiveSkillsAvailable()
    {
        return AnySkillsAvailableInState(SkillIndicatorStatus.PassiveSkill_Active);
    }

    /// <summary>
    /// Reads the statuses stored by the last UpdateSkillIndicators call, not the live skill data.
    /// </summary>
    bool AnySkillsAvailableInState(SkillIndicatorStatus testState)
    {
        for (int i = 0; i < m_currentSkillIndicatorStatus.Length; i++)
        {
            if (m_currentSkillIndicatorStatus[i] == testState)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fills slots 0 and 1. A missing skill is NotAvailable. A user-activated skill is Active, then
    /// Charged once its charge reaches the threshold, otherwise Charging with fill level/threshold,
    /// so 3 of 5 gives 0.6. A passive skill is Active or Inactive with full fill. All SkillFrames
    /// are hidden at the end.
    /// </summary>
    public void UpdateSkillIndicators()
    {
        // don't do this for an out-of-date athlete's card
        if (m_currentVisibleMatchAthlete != m_currentMatchAthlete)
        {
            return;
        }

        int numSkills = 0;
        for (int i=0; i < 2; i++)
        {
            MatchAthleteSkill skillForIndex = null;

            if (CurrentMatchAthlete != null)
            {
                if (CurrentMatchAthlete.NumSkills == 1)
                {
                    skillForIndex = CurrentMatchAthlete.GetSkill(i);
                }
                else
                {
                    skillForIndex = CurrentMatchAthlete.GetSkill(i);
                }
            }

            if (skillForIndex == null)
            {
                SetIndicator(i, 1.0f, SkillIndicatorStatus.NotAvailable);
            }
            else
            {
                numSkills++;

                if (skillForIndex.UserActivatedSkill)
                {
                    if (skillForIndex.IsCurrentlyActive)
                    {
                        SetIndicator(i, 1.0f, SkillIndicatorStatus.ActiveSkill_Active);
                    }
                    else if (skillForIndex.SkillChargeLevel >= skillForIndex.SkillChargeThreshold)
                    {
                        SetIndicator(i, 1.0f, SkillIndicatorStatus.ActiveSkill_Charged);
                    }
                    else
                    {
                        SetIndicator(i, ((float)skillForIndex.SkillChargeLevel/(float)skillForIndex.SkillChargeThreshold), SkillIndicatorStatus.ActiveSkill_Charging);
                    }
                }
                else
                {
                    SetIndicator(i, 1.0f, (skillForIndex.IsCurrentlyActive ? SkillIndicatorStatus.PassiveSkill_Active : SkillIndicatorStatus.PassiveSkill_Inactive));
                }
            }
        }

        for (int i=0; i < SkillFrames.Length; i++)
        {
            SkillFrames[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Presses are ignored until an athlete with an athlete instance is assigned.
    /// </summary>
    public void CardPressed()
    {
        if (CurrentMatchAthlete == null || CurrentMatchAthlete.MyAthleteInstance == null)
        {
            return;
        }

        MatchUiElements.Instance.AthleteCardClicked(this);
    }

    /// <summary>
    /// Hides the card through alpha and forces a step from OnscreenRegular toward Offscreen. The
    /// out animation plays, and the GoOffscreen_Common step then deactivates the card. Team-colour
    /// images are switched to opponent colours for the non-user team, and only those that differ
    /// are refreshed.
    /// </summary>
    public void InitialiseCard(bool isUserTeam, int athleteIndexWithinTeam)
    {
        m_isUserTeam = isUserTeam;
        m_athleteIndexWithinTeam = athleteIndexWithinTeam;

        if (m_isUserTeam)
        {
            CurrentAthleteIndexWithinTeam = athleteIndexWithinTeam;
        }

        SetVisible(false);

        m_currentAnimState = MatchAthleteAnimState.OnscreenRegular;
        m_targetAnimState = MatchAthleteAnimState.Offscreen;
        AdvanceAnimState();

        TeamColorUIImage[] allColorUis = gameObject.GetComponentsInChildren<TeamColorUIImage>(true);
        for (int i=0; i < allColorUis.Length; i++)
        {
            if (allColorUis[i].UseOpponentColor != !isUserTeam)
            {
                allColorUis[i].UseOpponentColor = !isUserTeam;
                allColorUis[i].RefreshColor();
            }
        }
    }

    /// <summary>
    /// Uses the CanvasGroup alpha; it does nothing when the value is unchanged or there is no
    /// CanvasGroup. The card becomes visible again on the Offscreen to OnscreenRegular step.
    /// </summary>
    void SetVisible(bool isVisible)
    {
        if (m_isVisible != isVisible)
        {
            m_isVisible = isVisible;

            CanvasGroup theGroup = gameObject.GetComponent<CanvasGroup>();
            if (theGroup != null)
            {
                theGroup.alpha = (isVisible ? 1.0f : 0.0f);
            }
        }
    }

    /// <summary>
    /// When the assigned athlete is not yet on screen, the pending swap will draw it instead.
    /// </summary>
    public void RefreshCard()
    {
        if (m_currentMatchAthlete != null && m_currentMatchAthlete == m_currentVisibleMatchAthlete)
        {
            UpdateVisibleAthlete();
        }
    }

    /// <summary>
    /// The old athlete's link to this card is cleared before the new one is linked. An inactive
    /// card is redrawn at once. A showing card slides out and back after 0.1 ×
    /// CurrentAthleteIndexWithinTeam seconds, so index 3 waits 0.3. A card already heading
    /// Offscreen shows the new athlete on its next entry.
    /// </summary>
    public void SetToMatchAthlete(MatchAthlete theAthlete)
    {
        if (m_currentMatchAthlete != theAthlete)
        {
            if (m_currentMatchAthlete != null)
            {
                m_currentMatchAthlete.SetToMatchAthleteCard(null);
            }

            m_currentMatchAthlete = theAthlete;
            m_currentMatchAthlete.SetToMatchAthleteCard(this);

            if (!gameObject.activeSelf)
            {
                UpdateVisibleAthlete();
            }
            else if (m_targetAnimState != MatchAthleteAnimState.Offscreen)
            {
                SetTargetAnimState(MatchAthleteAnimState.GoOffscreenRefreshAndReturn, 0.1f * CurrentAthleteIndexWithinTeam);
            }
        }
    }

    /// <summary>
    /// For the same athlete only the info and skill slots are refreshed; a new athlete also gets a
    /// new portrait. The visible athlete must be set before UpdateSkillIndicators, which returns
    /// early while the two differ.
    /// </summary>
    void UpdateVisibleAthlete()
    {
        if (m_currentMatchAthlete == m_currentVisibleMatchAthlete)
        {
            m_currentMatchAthlete.PushBasicInfoToCard();
            UpdateSkillIndicators();
            return;
        }

        m_currentMatchAthlete.PushBasicInfoToCard();
        m_currentVisibleMatchAthlete = m_currentMatchAthlete;

        SetUpImageAndConfigs();

        UpdateSkillIndicators();
    }

    /// <summary>
    /// Always 0 without caching. It is read from the current athlete, so TakeImageComplete shows
    /// the slot for whoever is assigned when the render finishes.
    /// </summary>
    int CurrentAthleteImageIndex
    {
        get
        {
            // 0 - offensive
            // 1 - defensive
            return (m_cacheAthleteImages ? (CFUtilities.IsOffensivePosition(m_currentMatchAthlete.MyAthleteInstance.Position) ? 0 : 1) : 0);
        }
    }

    /// <summary>
    /// With caching on, the slot not used by this athlete's position is hidden.
    /// </summary>
    void SetUpImageAndConfigs()
    {
        int imageIndex = CurrentAthleteImageIndex;

        if (m_cacheAthleteImages)
        {
            AthleteImages[1 - imageIndex].Hide();
        }

        SetAthleteImage(imageIndex, m_currentMatchAthlete);
    }

    /// <summary>
    /// A newly created texture is always rendered. An existing texture already holding this athlete
    /// is simply shown. Otherwise a new request is sent with the image hidden until
    /// TakeImageComplete runs.
    /// </summary>
    void SetAthleteImage(int imageIndex, MatchAthlete theAthlete)
    {
        if (m_renderTextures[imageIndex] == null)
        {
            m_renderTextures[imageIndex] = AppManager.AthleteFactory.CreateAthleteTextureForImage(AthleteImages[imageIndex], ImageDimensions);
            AthleteImages[imageIndex].texture = m_renderTextures[imageIndex];
        }
        else if (m_currentlyShownAthlete[imageIndex] == theAthlete)
        {
            AthleteImages[imageIndex].Show();
            return;
        }

        m_currentlyShownAthlete[imageIndex] = theAthlete;

        if (m_imageConfig != null)
        {
            m_imageConfig.Athlete = null;
        }

        m_imageConfig = new AthleteFactory.AthleteImageConfig();

        m_imageConfig.Athlete = theAthlete.MyAthleteInstance;
        m_imageConfig.Pose = AthleteModel.ModelPoseMap.Match;
        m_imageConfig.IsOpponent = (theAthlete.TeamIndex == 1);
        m_imageConfig.ShowHelmet = false;
        m_imageConfig.Texture = m_renderTextures[imageIndex];
        m_imageConfig.Offset = PlayerOffset;

        AthleteImages[imageIndex].Hide();

        m_imageConfig.CompletionCallback = TakeImageComplete;
        AppManager.AthleteFactory.TakeAthleteImage(m_imageConfig);
    }

    public void TakeImageComplete()
    {
        AthleteImages[CurrentAthleteImageIndex].Show();
    }

    /// <summary>
    /// With no athlete assigned, the card instead drops out of the clash.
    /// </summary>
    public void UpdateStatValue(AthleteStyle forStyle)
    {
        if (m_currentMatchAthlete != null)
        {
            m_currentMatchAthlete.UpdateStatValue(forStyle);
        }
        else
        {
            SetNotInvolvedInClash();
        }
    }

    /// <summary>
    /// -1 marks the card as not in a clash.
    /// </summary>
    public void SetNotInvolvedInClash()
    {
        m_clashIndex = -1;
        ClearClashResultIndicator();
        ClearStatText();
    }

    public void SetClashIndex(int clashIndex)
    {
        m_clashIndex = clashIndex;
    }

    /// <summary>
    /// Any earlier indicator is hidden until ShowClashResult runs on entering OnscreenInClash.
    /// </summary>
    public void SetPendingClashResult(int positiveOrNegativeOrZero, float indentDelay)
    {
        m_pendingClashResult = positiveOrNegativeOrZero;
        ClearClashResultIndicator();
    }

    /// <summary>
    /// Only the user-team card with clash index 0 plays the resolve sound, so each clash plays it
    /// once from that card. Result bars are shown only for user-team cards.
    /// </summary>
    public void ShowClashResult()
    {
        if (m_clashIndex == 0 && m_isUserTeam)
        {
            MatchSoundManager.PlayRandomSound(false, 1, 1, true, MatchSoundManager.MatchSound.ClashResolve1,
                                                                MatchSoundManager.MatchSound.ClashResolve2,
                                                                MatchSoundManager.MatchSound.ClashResolve3);
        }
        SetClashResultIndicator(m_pendingClashResult);

        if (m_isUserTeam)
        {
            ClashResultBars.ShowResult(m_athleteIndexWithinTeam, m_pendingClashResult);
        }
    }

    /// <summary>
    /// Triggers "PlayerWin", "OppositionWin" or "Tie" by sign. A win also shows
    /// WinningClashIndicator and sends a particle from ClashFxLocator to the active team's play
    /// card pie chart.
    /// </summary>
    void SetClashResultIndicator(int positiveOrNegativeOrZero)
    {
        if (m_preClashAnimation != null)
        {
            m_preClashAnimation.gameObject.SetActive(true);

            m_preClashAnimation.SetTrigger(positiveOrNegativeOrZero > 0 ? "PlayerWin" : (positiveOrNegativeOrZero < 0 ? "OppositionWin" : "Tie"));
        }

        WinningClashIndicator.SetActive((positiveOrNegativeOrZero > 0));

        if (positiveOrNegativeOrZero > 0)
        {
            MatchModifierParticleManager.Instance.LaunchParticle(ClashFxLocator.transform, PlaySelectionSubManager.Instance.ActiveTeamsPlayCard.PieChart.gameObject.transform, !m_isUserTeam, 0.6f, 0.5f);
        }
    }

    void ClearClashResultIndicator()
    {
        if (m_preClashAnimation != null)
        {
            m_preClashAnimation.gameObject.SetActive(false);
        }

        WinningClashIndicator.SetActive(false);
    }
}
