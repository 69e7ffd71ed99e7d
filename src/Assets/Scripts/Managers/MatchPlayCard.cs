/*
 * Drives one play card in the match UI: it shows a play's name, style, cooldown pips, pie chart
 * and either yardage or points. It also routes clicks to playbook selection or to an info popout.
 * A card is filled either from a match play instance through SetToMatchPlayInstance, which Refresh
 * re-applies with animation, or from a bare play instance through SetPlayInstance. The
 * m_unitIsYards and m_unitIsPoints flags record which unit the yardage text shows. Start must run
 * before the unit label can be relabelled.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class MatchPlayCard : MonoBehaviour
{
    public Text PlayNameText;
    /// <summary>
    /// Animated number display that shows either yards or, through a text override, a point count.
    /// </summary>
    public ValueTickerText YardageText;
    public Text PlayStyleText;
    public UiPieChart PieChart;
    public GameObject PlayDisabledOverlay;
    public GameObject SelectedPlayHighlight;
    public GameObject PieChartSpinner;
    public MatchPlayCardChargePip LeftPip;
    /// <summary>
    /// Pips between LeftPip and RightPip, enabled up to maximum cooldown minus two.
    /// </summary>
    public MatchPlayCardChargePip[] MiddlePips;
    public MatchPlayCardChargePip RightPip;
    /// <summary>
    /// Playbook entries select the play when clicked; other cards toggle their popout instead.
    /// </summary>
    public bool IsPlaybookEntry;
    public MatchPlayCardPopout InfoPopout;
    public GameObject ClashWonGlow;
    public Text AverageGainText;

    private Button m_buttonComponent;
    private int m_playbookIndex;
    private string m_playName;
    private PlayInstance m_instance;
    private MatchPlayInstance m_matchPlayInstance;
    private bool m_spinnerActive;
    /// <summary>
    /// Unit label beside the yardage number, relabelled between yards and points.
    /// </summary>
    private LocaliseText m_yardageUnitText;

    /// <summary>
    /// Success yardage before and after modifiers, stored by SetYardageValues for later display or
    /// animation.
    /// </summary>
    private float m_baseYardage;
    private float m_modifiedYardage;
    /// <summary>
    /// Points shown instead of yardage: 3 for a field goal, 1 for other scoring special-teams
    /// plays, 0 otherwise.
    /// </summary>
    private int m_scoreToShow;

    private bool m_unitIsYards;
    private bool m_unitIsPoints;

    public int PlaybookIndex
    {
        get
        {
            return m_playbookIndex;
        }
    }

    public MatchPlayInstance MyMatchPlayInstance
    {
        get
        {
            return m_matchPlayInstance;
        }
    }
    
    private void Start()
    {
        if (PieChartSpinner != null)
        {
            PieChartSpinner.SetActive(false);
        }
        GetYardageUnitText();
    }

    /// <summary>
    /// GetComponentsInChildren also returns a component on YardageText's own object, so that object
    /// is skipped. The first other LocaliseText found becomes the unit label. If there is none, the
    /// label stays null and unit changes are ignored.
    /// </summary>
    private void GetYardageUnitText()
    {
        LocaliseText[] allLocalisedObjs = YardageText.gameObject.GetComponentsInChildren<LocaliseText>();
        for (int i = 0; i < allLocalisedObjs.Length; i++)
        {
            if (allLocalisedObjs[i].gameObject != YardageText.gameObject)
            {
                m_yardageUnitText = allLocalisedObjs[i];
                break;
            }
        }
    }

    public void SetGlowVisible(bool isVisible)
    {
        ClashWonGlow.SetActive(isVisible);
    }

    public void SetVisible(bool makeVisible)
    {
        gameObject.SetActive(makeVisible);
    }

    public void SetEnabled(bool isEnabled)
    {
        if (PlayDisabledOverlay != null)
        {
            PlayDisabledOverlay.SetActive(!isEnabled);
        }
    }

    /// <summary>
    /// A negative angle hides the spinner; zero or more shows it and rotates it clockwise by that
    /// many degrees. SetActive runs only when visibility actually changes, tracked by
    /// m_spinnerActive.
    /// </summary>
    public void SetSpinnerAngle(float theAngle)
    {
        if (PieChartSpinner == null)
        {
            return;
        }
        if (theAngle >= 0.0f != m_spinnerActive)
        {
            m_spinnerActive = !m_spinnerActive;
            PieChartSpinner.SetActive(m_spinnerActive);
        }
        if (theAngle >= 0.0f)
        {
            PieChartSpinner.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -theAngle);
        }
    }

    public void MarkSelected(bool isSelected)
    {
        if (SelectedPlayHighlight != null)
        {
            SelectedPlayHighlight.SetActive(isSelected);
        }  
    }

    public void SetName(int playbookIndex, string playName)
    {
        m_playbookIndex = playbookIndex;
        m_playName = playName;

        PlayNameText.text = m_playName.ToUpper();
    }

    public void SetYardageValues(float initialYardage, float afterModifiers)
    {
        m_baseYardage = initialYardage;
        m_modifiedYardage = afterModifiers;
    }

    /// <summary>
    /// Returns early if yards are already the unit, so the label key and average-gain text are set
    /// once until SetPoints switches the unit away.
    /// </summary>
    private void SetUnitIsYards()
    {
        if (m_unitIsYards)
        {
            return;
        }
        m_unitIsYards = true;
        m_unitIsPoints = false;
        if (AverageGainText != null)
        {
            AverageGainText.gameObject.SetActive(true);
        }
        if (m_yardageUnitText != null)
        {
            m_yardageUnitText.Key = "Play_Yards";
        }
    }

    public void LerpYardage()
    {
        YardageText.AnimateToValue(m_modifiedYardage);
        SetUnitIsYards();
    }

    public void SetYardage(float yards)
    {
        if (MyMatchPlayInstance != null && YardageText != null)
        {
            YardageText.SnapValue(yards, true);
            SetUnitIsYards();
        }
    }

    /// <summary>
    /// For example, 3 selects "Play_Points" and 1 selects "Play_Point". Any value of 1 or less
    /// takes the singular key.
    /// </summary>
    public void SetPoints( int points)
    {
        if (MyMatchPlayInstance != null && YardageText != null)
        {
            YardageText.SetTextOverride(points.ToString());

            if (m_yardageUnitText != null)
            {
                m_yardageUnitText.Key = points > 1 ? "Play_Points" : "Play_Point";
            }            

            m_unitIsPoints = true;
            m_unitIsYards = false;
            if (AverageGainText != null)
            {
                AverageGainText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The pips show how far the cooldown has drained. Example: maximum 4, current 1 gives 2 middle
    /// pips and darkPoint 3, so the left and both middle pips are charged. The right pip charges
    /// only when current reaches 0. With maximum 0 or less, the whole pip row is hidden.
    /// </summary>
    public void SetCooldown(int current,int maximum)
    {
        if (LeftPip == null)
        {
            return;
        }
        LeftPip.transform.parent.gameObject.SetActive(maximum > 0);
        if (maximum <= 0)
        {
            return;
        }
        int numMiddlePips = maximum - 2;
        int darkPoint = maximum - current;

        LeftPip.ShowCharge(darkPoint > 0);
        for (int i = 0; i < MiddlePips.Length; i++)
        {
            if (i < numMiddlePips)
            {
                MiddlePips[i].gameObject.SetActive(true);
                MiddlePips[i].ShowCharge(darkPoint > i + 1);
            }
            else
            {
                MiddlePips[i].gameObject.SetActive(false);
            }            
        }
        RightPip.ShowCharge(current == 0);
    }

    public void SetPieChart(params float[] proportions)
    {
        PieChart.SetProportions(proportions);
    }

    private Image PieImage(int index, bool userHasPossession)
    {
        if (userHasPossession)
        {
            return PieChart.CirclesWorstToBest[index];
        }

        return PieChart.CirclesWorstToBest[3 - index];
    }

    private Color ScaleColor( Color inColor , float maxRegister)
    {
        float maximum = Mathf.Max(inColor.r, inColor.g, inColor.b);

        if (maximum == 0.0f)
        {
            return new Color(maxRegister, maxRegister, maxRegister);
        }

        float multiplier = maxRegister / maximum;
        return new Color(inColor.r * multiplier, inColor.g * multiplier, inColor.b * multiplier);
    }

    private Color GetGrey( float greyValue)
    {
        return new Color(greyValue, greyValue, greyValue);
    }

    public void LerpPieChart(float lerpDuration, params float[] proportions)
    {
        PieChart.LerpToProportions(lerpDuration, proportions);
    }

    public bool IsPieChartAnimating()
    {
        return PieChart.gameObject.activeInHierarchy && PieChart.ProportionsAnimating;
    }

    /// <summary>
    /// Clicks are ignored while the match flow cannot resolve them, and on the AI's card. A
    /// playbook entry whose play is disabled also returns here, before any button press is
    /// reported. Every other path ends by reporting the press for the child Button, which is looked
    /// up once and cached.
    /// </summary>
    public void PlayClicked()
    {
        if (!MatchFlowManager.Instance.CanCardClickBeResolved())
        {
            Log.Debug("Can't click play at this point");
            return;
        }

        else if (this == PlaySelectionSubManager.Instance.AiPlayCard)
        {
            return;
        }

        else if (IsPlaybookEntry)
        {
            if (m_matchPlayInstance.CurrentlyDisabled)
            {
                return;
            }
            PlaySelectionSubManager.Instance.SetPlayFromPlaybook(m_playbookIndex);            
        }

        else if (InfoPopout != null)
        {
            InfoPopout.Toggle();
        }
        
        if (m_buttonComponent == null)
        {
            m_buttonComponent = gameObject.GetComponentInChildren<Button>();
        }

        if (m_buttonComponent != null)
        {
            NufManagerMatch.ButtonPressed(m_buttonComponent.gameObject);
        }
    }

    public void SetPopoutAllowedToBeDeployed(bool allowed)
    {
        if (InfoPopout != null)
        {
            InfoPopout.SetAllowedToBeDeployed(allowed);
        }
    }

    public void Refresh()
    {
        if (m_matchPlayInstance != null)
        {
            InitialiseFromMatchPlayInstance(true);
        }
    }

    public void SetToMatchPlayInstance(MatchPlayInstance theInstance)
    {
        m_matchPlayInstance = theInstance;
        InitialiseFromMatchPlayInstance(false);
    }

    /// <summary>
    /// Punts and kneels hide the pie chart and show yardage. Field goals and other scoring
    /// special-teams plays show points, so they skip yardage entirely. lerpToFinal animates to
    /// modified values (used by Refresh); otherwise the base values are snapped (used by
    /// SetToMatchPlayInstance).
    /// </summary>
    private void InitialiseFromMatchPlayInstance(bool lerpToFinal)
    {
        if (m_matchPlayInstance == null)
        {
            return;
        }

        PlayDefinition def = m_matchPlayInstance.MyPlayInstance.Definition;

        bool showPieChart = true;
        m_scoreToShow = 0;
        if (CFUtilities.IsSpecialTeamsPlay( def.Category))
        {
            if (def.Category == AthleteStyle.Punt || def.Category == AthleteStyle.Kneel)
            {
                showPieChart = false;
            }
            else
            {
                m_scoreToShow = def.Category == AthleteStyle.FieldGoal ? 3 : 1;
            }   
        }

        PieChart.gameObject.SetActive(showPieChart);
        SetName(m_matchPlayInstance.PlaybookIndex, def.Name);
        // Cooldown remaining is the current count and the definition's cooldown is the maximum;
        // see SetCooldown.
        SetCooldown(m_matchPlayInstance.CooldownTimeRemaining, def.Cooldown);

        if( m_scoreToShow > 0 )
        { 
            SetPoints(m_scoreToShow);
        }
        else
        {
            float baseYardage = m_matchPlayInstance.GetAverageYardageForResultUnmodified(PlayResult.Success);
            float modifiedYardage = m_matchPlayInstance.GetAverageYardageForResult(PlayResult.Success);

            SetYardageValues(baseYardage, modifiedYardage);
        }

        PlayStyleText.text = CFUtilities.GetShortStyleString(def.Category,true).ToUpper();
        if (showPieChart)
        {
            if (lerpToFinal)
            {
                LerpToFinalValues();
            }
            else
            {
                ShowBasePieChart();
            }
        }
        else if( m_scoreToShow == 0 )
        {
            if( lerpToFinal )
            {
                LerpYardage();
            }
            else
            {
                SetYardage(m_baseYardage);
            }
        }

    }

    /// <summary>
    /// Special-teams plays use the full proportions even for the base view; other plays use their
    /// base proportions.
    /// </summary>
    public void ShowBasePieChart()
    {
        if (CFUtilities.IsSpecialTeamsPlay(m_matchPlayInstance.MyPlayInstance.Definition.Category))
        {
            SetPieChart(m_matchPlayInstance.GetPieChartProps());
        }
        else
        {
            SetPieChart(m_matchPlayInstance.GetPieChartPropsForBase());
        }

        if (m_scoreToShow == 0)
        {
            SetYardage(m_baseYardage);
        }
    }

    public void LerpToFinalValues()
    {
        LerpToFinalValues(0.5f);
    }

    public void LerpToFinalValues(float lerpDuration)
    {
        // Guaranteed plays keep the base chart and yardage instead of animating.
        if (MyMatchPlayInstance.MyPlayInstance.Definition.IsGuaranteedPlay())
        {
            return;
        }
        LerpPieChart(lerpDuration, m_matchPlayInstance.GetPieChartProps());
        if (m_scoreToShow == 0)
        {
            LerpYardage();
        }
    }

    public void SetPlayInstance(PlayInstance instance)
    {
        // The playbook index is looked up from the user's playbook for this instance.
        int playBookId = AppManager.User.PlayBook.GetPlayBookIdForInstance(instance);
        SetPlayInstance(instance, playBookId);
    }

    public void SetPlayInstance(PlayInstance instance, int playBookIndex)
    {
        m_instance = instance;

        if (m_instance != null)
        {
            InitialiseFromInstance(playBookIndex);            
        }
    }

    public PlayInstance GetPlayInstance()
    {
        return m_instance;
    }

    /// <summary>
    /// Passing the definition's cooldown as both current and maximum makes darkPoint 0, so every
    /// pip shows uncharged.
    /// </summary>
    public void InitialiseFromInstance(int playBookIndex)
    {
        if (m_instance != null)
        {
            SetName(playBookIndex, m_instance.Definition.Name);
            SetCooldown(m_instance.Definition.Cooldown, m_instance.Definition.Cooldown);
            PlayStyleText.text = CFUtilities.GetShortStyleString(m_instance.Definition.Category, true).ToUpper();
        }
    }
}
