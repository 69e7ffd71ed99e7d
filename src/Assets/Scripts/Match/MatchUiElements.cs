using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen furniture of the match that the match flow drives: the two rows of athlete cards (user below,
/// opponent above) and how they are arranged for the clashes of a play, the athlete detail popup, the time
/// and points panel (quarter, clock, downs, scores), the morale bars, the special teams banner and the
/// alliance boost icons.
/// </summary>
public class MatchUiElements : MonoBehaviour
{
    public const int NumTeams = 2;
    public const int NumCardsPerTeam = 5;

    /// <summary>How the athlete cards are laid out; NONE is "no arrangement asked for yet".</summary>
    public enum AthleteArrangementStates
    {
        NONE,
        CardsAtRest,
        ShowClashes
    }

    /// <summary>Where the time and points panel sits; each place but Normal is an anchor "TimeAndPoints_" + name.</summary>
    public enum TimeAndPointsPosition
    {
        Normal,
        StandardHigh,
        HighPosition,
        HighPositionWithPlaybookDeployed,
        BehindBackground
    }

    private const string TimeAndPointsAnchorPrefix = "TimeAndPoints_";
    private const float TimeAndPointsMoveDuration = 0.3f;
    private const float CardStaggerDelay = 0.1f;
    private const float MoraleAnimPeriod = 0.5f;

    private static MatchUiElements s_instance;

    [Header("Athlete cards, left to right")]
    public MatchAthleteCard[] UserAthleteCards = new MatchAthleteCard[NumCardsPerTeam];
    public MatchAthleteCard[] OpponentAthleteCards = new MatchAthleteCard[NumCardsPerTeam];

    [Header("Popups and darkinators")]
    public MatchAthletePopup AthleteDetailPopup;
    public DarkinatorInstance AthleteDetailDarkinator;
    public DarkinatorInstance TimeAndPointsDarkinator;

    [Header("Time and points")]
    public GameObject TimeAndPointsPanel;
    public Text QuarterText;
    public Text ClockText;
    public GameObject TimeLeftWarning;
    public Text DownsText;
    public ValueTickerText[] TeamScores = new ValueTickerText[NumTeams];

    [Header("Other")]
    public MoraleBar[] MoraleBars = new MoraleBar[NumTeams];
    public GameObject SpecialTeamsBanner;
    public UiAllianceBoostIconPopulator[] AllianceBoostIcons = new UiAllianceBoostIconPopulator[NumTeams];
    public CanvasGroup[] HiddenDuringHighlight;

    private AthleteArrangementStates m_currentAthleteArrangement = AthleteArrangementStates.NONE;
    private TimeAndPointsPosition m_timeAndPointsPosition = TimeAndPointsPosition.Normal;
    private bool m_specialTeamsActive;
    private int m_quarterNumber;
    private int m_overtimePeriod;
    private float[] m_moraleLevels = { -1f, -1f };
    private bool[] m_allianceBoostIconPopulated = new bool[NumTeams];
    private bool[] m_allianceBoostIconDeployed = new bool[NumTeams];

    public static MatchUiElements Instance { get { return s_instance; } }

    public AthleteArrangementStates CurrentAthleteArrangement { get { return m_currentAthleteArrangement; } }
    public TimeAndPointsPosition CurrentTimeAndPointsPosition { get { return m_timeAndPointsPosition; } }
    public bool SpecialTeamsActive { get { return m_specialTeamsActive; } }

    #region Unity

    private void Awake()
    {
        s_instance = this;
    }

    private void Start()
    {
        for (int team = 0; team < NumTeams; team++)
        {
            for (int x = 0; x < NumCardsPerTeam; x++)
            {
                MatchAthleteCard card = GetMatchAthleteCard(team, x);
                if (card != null)
                {
                    card.InitialiseCard(team == 0, x);
                }
            }
        }

        for (int team = 0; team < NumTeams; team++)
        {
            if (AllianceBoostIcons[team] != null)
            {
                AllianceBoostIcons[team].gameObject.SetActive(false);
            }
        }

        SetSpecialTeamsBannerVisible(false);
        if (TimeLeftWarning != null)
        {
            TimeLeftWarning.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        // the detail popup is put away once its closing move is over
        if (AthleteDetailPopup != null && AthleteDetailPopup.gameObject.activeSelf && !AthleteDetailPopup.CurrentlyActive
            && !CodeAnimationStandardCurves.IsObjectAnimating(AthleteDetailPopup.gameObject))
        {
            AthleteDetailPopup.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Athlete cards

    /// <summary>The card of a team (0 user, 1 opponent) at a place from the left (0 to 4).</summary>
    public MatchAthleteCard GetMatchAthleteCard(int teamIndex, int xIndex)
    {
        MatchAthleteCard[] cards = teamIndex == 0 ? UserAthleteCards : OpponentAthleteCards;
        if (cards == null || xIndex < 0 || xIndex >= cards.Length)
        {
            return null;
        }
        return cards[xIndex];
    }

    /// <summary>
    /// Brings the cards on screen: at rest they all stand in their places; showing the clashes, the athletes
    /// in a clash light up and the others darken.
    /// </summary>
    public void SetAthleteArrangement(AthleteArrangementStates newArrangement)
    {
        m_currentAthleteArrangement = newArrangement;
        if (newArrangement == AthleteArrangementStates.NONE)
        {
            return;
        }

        for (int team = 0; team < NumTeams; team++)
        {
            for (int x = 0; x < NumCardsPerTeam; x++)
            {
                MatchAthleteCard card = GetMatchAthleteCard(team, x);
                if (card == null || card.CurrentMatchAthlete == null)
                {
                    continue;
                }

                float delay = CardStaggerDelay * card.CurrentAthleteIndexWithinTeam;
                if (newArrangement == AthleteArrangementStates.CardsAtRest)
                {
                    card.SetTargetAnimState(MatchAthleteCard.MatchAthleteAnimState.OnscreenRegular, delay);
                }
                else if (card.CurrentMatchAthlete.HasClashOpponent)
                {
                    card.SetTargetAnimState(MatchAthleteCard.MatchAthleteAnimState.OnscreenInClash, delay);
                }
                else
                {
                    card.SetTargetAnimState(MatchAthleteCard.MatchAthleteAnimState.OnscreenDarkened, delay);
                }
            }
        }
    }

    /// <summary>
    /// Moves the opponent's cards so that each opponent athlete in a clash stands opposite the user's athlete it
    /// clashes with; the other opponent cards take the places left, in their order.
    /// </summary>
    public void AssignAiAthleteCardsRestPositionsToMatchClashes()
    {
        int[] slotOfCard = new int[NumCardsPerTeam];
        bool[] slotTaken = new bool[NumCardsPerTeam];

        for (int x = 0; x < NumCardsPerTeam; x++)
        {
            slotOfCard[x] = -1;
            MatchAthleteCard card = GetMatchAthleteCard(1, x);
            if (card == null || card.CurrentMatchAthlete == null || !card.CurrentMatchAthlete.HasClashOpponent)
            {
                continue;
            }

            MatchAthleteCard partnerCard = card.CurrentMatchAthlete.GetClashOpponent().GetCurrentAthleteCard();
            if (partnerCard == null)
            {
                continue;
            }

            int slot = partnerCard.AthleteIndexWithinTeam;
            if (slot >= 0 && slot < NumCardsPerTeam && !slotTaken[slot])
            {
                slotOfCard[x] = slot;
                slotTaken[slot] = true;
            }
        }

        int nextFreeSlot = 0;
        for (int x = 0; x < NumCardsPerTeam; x++)
        {
            if (slotOfCard[x] >= 0)
            {
                continue;
            }
            while (nextFreeSlot < NumCardsPerTeam && slotTaken[nextFreeSlot])
            {
                nextFreeSlot++;
            }
            if (nextFreeSlot < NumCardsPerTeam)
            {
                slotOfCard[x] = nextFreeSlot;
                slotTaken[nextFreeSlot] = true;
            }
        }

        for (int x = 0; x < NumCardsPerTeam; x++)
        {
            MatchAthleteCard card = GetMatchAthleteCard(1, x);
            if (card == null || slotOfCard[x] < 0)
            {
                continue;
            }
            card.CurrentAthleteIndexWithinTeam = slotOfCard[x];
            card.OverrideHomePosition(GetMatchAthleteCard(1, slotOfCard[x]));
        }
    }

    /// <summary>A tap on an athlete card opens (or closes) the athlete's detail popup when the flow allows it.</summary>
    public void AthleteCardClicked(MatchAthleteCard theCard)
    {
        if (AthleteDetailPopup == null || MatchFlowManager.Instance == null)
        {
            return;
        }

        if (!MatchFlowManager.Instance.IsUserAllowedToOpenAthleteDetailsPopup())
        {
            if (AthleteDetailPopup.CurrentlyActive)
            {
                AthleteDetailPopup.VisuallyClosePopup();
            }
            return;
        }

        AthleteDetailPopup.gameObject.SetActive(true);
        AthleteDetailPopup.SetToAthleteCard(theCard);
    }

    public bool IsAthleteDetailActive()
    {
        return AthleteDetailPopup != null && AthleteDetailPopup.CurrentlyActive;
    }

    public void UpdateSkillIndicators()
    {
        for (int team = 0; team < NumTeams; team++)
        {
            for (int x = 0; x < NumCardsPerTeam; x++)
            {
                MatchAthleteCard card = GetMatchAthleteCard(team, x);
                if (card != null && card.CurrentMatchAthlete != null)
                {
                    card.UpdateSkillIndicators();
                }
            }
        }
    }

    #endregion

    #region Alliance boosts

    /// <summary>Shows the alliance boost icon of a team while its boost is active for the play.</summary>
    public void CheckAllianceBoostIcons()
    {
        if (MatchFlowManager.Instance == null || MatchFlowManager.Instance.TheTeams == null)
        {
            return;
        }

        for (int team = 0; team < NumTeams; team++)
        {
            UiAllianceBoostIconPopulator icon = AllianceBoostIcons[team];
            MatchTeam matchTeam = MatchFlowManager.Instance.TheTeams[team];
            if (icon == null || matchTeam == null)
            {
                continue;
            }

            if (!m_allianceBoostIconPopulated[team] && matchTeam.AllianceBoost != null)
            {
                icon.Populate(matchTeam.AllianceBoost, matchTeam.AllianceBoostLevel);
                m_allianceBoostIconPopulated[team] = true;
            }

            bool isActive = m_allianceBoostIconPopulated[team] && matchTeam.AllianceSkill != null && matchTeam.AllianceSkill.IsCurrentlyActive;
            icon.Active = isActive;
            if (isActive != m_allianceBoostIconDeployed[team])
            {
                m_allianceBoostIconDeployed[team] = isActive;
                icon.gameObject.SetActive(isActive);
            }
        }
    }

    /// <summary>Takes the alliance boost icons away (the play is about to be resolved).</summary>
    public void UndeployAllianceBoostIcons()
    {
        for (int team = 0; team < NumTeams; team++)
        {
            if (m_allianceBoostIconDeployed[team] && AllianceBoostIcons[team] != null)
            {
                AllianceBoostIcons[team].gameObject.SetActive(false);
            }
            m_allianceBoostIconDeployed[team] = false;
        }
    }

    #endregion

    #region Highlights and special teams

    /// <summary>Fades out the match furniture while a highlight plays.</summary>
    public void NotifyHighlightActive(bool isActive)
    {
        if (HiddenDuringHighlight == null)
        {
            return;
        }
        for (int i = 0; i < HiddenDuringHighlight.Length; i++)
        {
            if (HiddenDuringHighlight[i] != null)
            {
                HiddenDuringHighlight[i].alpha = isActive ? 0f : 1f;
                HiddenDuringHighlight[i].blocksRaycasts = !isActive;
            }
        }
    }

    public void SetSpecialTeamsActive(bool isActive)
    {
        m_specialTeamsActive = isActive;
        SetSpecialTeamsBannerVisible(isActive);
    }

    private void SetSpecialTeamsBannerVisible(bool isVisible)
    {
        if (SpecialTeamsBanner != null)
        {
            SpecialTeamsBanner.SetActive(isVisible);
        }
    }

    #endregion

    #region Time and points

    /// <summary>Moves the time and points panel to one of its places, at once or with a short move.</summary>
    public void SetTimeAndPointsState(TimeAndPointsPosition newPosition, bool animate = true)
    {
        if (m_timeAndPointsPosition == newPosition)
        {
            return;
        }
        m_timeAndPointsPosition = newPosition;

        if (TimeAndPointsPanel == null)
        {
            return;
        }

        string anchorName = newPosition == TimeAndPointsPosition.Normal ? CodeAnimationStandardCurves.HomeAnchorName : TimeAndPointsAnchorPrefix + newPosition.ToString();
        if (animate)
        {
            CodeAnimationStandardCurves.AnimateMoveableBasic(TimeAndPointsPanel, string.Empty, anchorName, TimeAndPointsMoveDuration);
        }
        else
        {
            CodeAnimationStandardCurves.SnapToAnchor(TimeAndPointsPanel, anchorName);
        }
    }

    /// <summary>The quarter shown, counted from 1; past the fourth it is overtime.</summary>
    public void SetQuarterIndex(int quarterNumber)
    {
        m_quarterNumber = quarterNumber;
        if (quarterNumber <= 4)
        {
            m_overtimePeriod = 0;
        }
        RefreshQuarterText();
    }

    public void SetOvertimePeriod(int overtimePeriod)
    {
        m_overtimePeriod = overtimePeriod;
        RefreshQuarterText();
    }

    private void RefreshQuarterText()
    {
        if (QuarterText == null)
        {
            return;
        }
        if (m_quarterNumber <= 4)
        {
            QuarterText.text = "Q" + Mathf.Max(1, m_quarterNumber);
        }
        else
        {
            QuarterText.text = m_overtimePeriod > 1 ? "OT" + m_overtimePeriod : "OT";
        }
    }

    /// <summary>The match clock of the quarter; below zero there is no clock (overtime).</summary>
    public void SetSecondsRemaining(float secondsRemaining)
    {
        if (ClockText == null)
        {
            return;
        }
        if (secondsRemaining < 0f)
        {
            ClockText.text = "--:--";
            return;
        }
        int totalSeconds = Mathf.CeilToInt(secondsRemaining);
        ClockText.text = string.Format("{0}:{1:00}", totalSeconds / 60, totalSeconds % 60);
    }

    public void SetTimeLeftFlashing(bool isFlashing)
    {
        if (TimeLeftWarning != null && TimeLeftWarning.activeSelf != isFlashing)
        {
            TimeLeftWarning.SetActive(isFlashing);
        }
    }

    /// <summary>"1st &amp; 10": the down and the yards to go; a distance below zero means goal to go.</summary>
    public void SetDownsInfo(int downsCount, int distanceToFirstDown)
    {
        if (DownsText == null)
        {
            return;
        }
        LanguageDatabase language = AppManager.DatabaseManager.LanguageDatabase;
        string down = downsCount.ToString() + language.GetOrdinalTranslation(downsCount);
        string distance = distanceToFirstDown >= 0 ? distanceToFirstDown.ToString() : Localised("Match_Downs_Goal", "GOAL");
        DownsText.text = string.Format("{0} & {1}", down, distance).ToUpper();
        DownsText.gameObject.SetActive(true);
    }

    public void ExtraPointDownsInfo()
    {
        if (DownsText == null)
        {
            return;
        }
        DownsText.text = Localised("Match_Downs_ExtraPoint", "EXTRA POINT").ToUpper();
        DownsText.gameObject.SetActive(true);
    }

    public void ClearDownsInfo()
    {
        if (DownsText != null)
        {
            DownsText.text = string.Empty;
            DownsText.gameObject.SetActive(false);
        }
    }

    public void SetTeamScore(int teamIndex, int score, bool animate)
    {
        if (TeamScores == null || teamIndex < 0 || teamIndex >= TeamScores.Length || TeamScores[teamIndex] == null)
        {
            return;
        }
        if (animate)
        {
            TeamScores[teamIndex].AnimateToValue(score);
        }
        else
        {
            TeamScores[teamIndex].SnapValue(score, true);
        }
    }

    /// <summary>A team's morale, from 0 to 1.</summary>
    public void SetMoraleBarLevel(int teamIndex, float moraleProportion)
    {
        if (MoraleBars == null || teamIndex < 0 || teamIndex >= MoraleBars.Length || MoraleBars[teamIndex] == null)
        {
            return;
        }
        if (m_moraleLevels[teamIndex] < 0f)
        {
            MoraleBars[teamIndex].SnapFill(moraleProportion);
        }
        else if (!Mathf.Approximately(m_moraleLevels[teamIndex], moraleProportion))
        {
            MoraleBars[teamIndex].AnimateToFill(moraleProportion, MoraleAnimPeriod);
        }
        m_moraleLevels[teamIndex] = moraleProportion;
    }

    private static string Localised(string key, string fallback)
    {
        LanguageDatabase language = AppManager.DatabaseManager.LanguageDatabase;
        return language.HasKey(key) ? language.Translate(key) : fallback;
    }

    #endregion
}
