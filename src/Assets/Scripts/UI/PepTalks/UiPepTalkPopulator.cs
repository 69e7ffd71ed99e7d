/*
 * Drives one pep-talk card in a match popup. Populate reads a coach skill, the manager's count of
 * used skills, ball possession and the user's prestige and wallet, then switches the background,
 * buttons, tag, animation and particles to show a locked, active, usable or unavailable state. The
 * first Populate call wraps the skill in a MatchAthleteSkill and registers it with
 * MatchSkillManager. OnPepTalkUsed hands the card back to its manager, and PostPlayUpdate advances
 * that wrapped skill's play-based duration, so both depend on Populate having run first.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiPepTalkPopulator : MonoBehaviour 
{
    private const string PremiumCurrencyFormat = "<img=gold/> {0:N0}";

	public Image Background;
	public Image Icon;
	public LocaliseText TalkTitle;
	public LocaliseText TalkDescription;
	public GameObject ActiveObject;
    public GameObject LockedObject;
    public GameObject ParticlesObject;
    Animation m_myAnimation;

    public GameObject AvailableTag;
    public Text AvailableText;
	public Button UseButton;
	public GameObject DisabledButton;
	public MelriLor.UI.SmartText DisabledCostText;

    public Sprite LockedBg;
    public Sprite GlobalBg;
    public Sprite OffenseBg;
    public Sprite DefenseBg;

	public Sprite[] SkillIcons;

	private CoachSkill m_coachSkill;
	private MatchAthleteSkill m_myMatchSkill;
	private PepTalksPopupManager m_manager;
    /// <summary>
    /// Remembers whether the active look was shown last time, so the off animation and particle
    /// shutdown run once, on the change from active to inactive.
    /// </summary>
    bool m_currentlyActive = false;

    public Animation MyAnimation
    {
        get
        {
            // Looks up the Animation component on first access and caches it for later calls.
            if(m_myAnimation == null)
            {
                m_myAnimation = gameObject.GetComponent<Animation>();
            }
            return m_myAnimation;
        }
    }

	// Properties
	public CoachSkill CoachSkill { get { return m_coachSkill; } }
	public MatchAthleteSkill MyMatchSkill { get { return m_myMatchSkill; } }

	// Methods
    public void Populate(PepTalksPopupManager manager, CoachSkill skill, bool playerHasPossesion, bool used)
	{
		m_manager = manager;
		// The wrapper is built and registered only once per card. Later calls reuse it even if a
		// different skill is passed.
		if(m_myMatchSkill == null)
		{			
			m_myMatchSkill = new MatchAthleteSkill(null, skill);
			MatchSkillManager.Instance.AddSkill(m_myMatchSkill);
		}

		m_coachSkill = skill;
		if(m_coachSkill == null)
        {
            return;
        }

		int skillId = m_coachSkill.Id;

        // A card may be attached while fewer than 3 talks are used, or when its own skill is
        // already active. For example, with 3 used and this skill inactive, it is not attachable.
        bool availableForAttachment = manager.NumUsedSkills < 3 || m_myMatchSkill.IsCurrentlyActive;

		//special bg placements
		if(m_coachSkill.Category == AthleteSkillCategory.CoachGlobal)
		{
			if(Background != null)
			{
                Background.sprite = availableForAttachment ? GlobalBg : LockedBg;
            }
		}
        else if (m_coachSkill.Category == AthleteSkillCategory.CoachOffense)
        {
            // Offense talks also require the player to have possession.
            availableForAttachment &= playerHasPossesion;

            if (Background != null)
            {
                Background.sprite = availableForAttachment ? OffenseBg : LockedBg;
            }
        }
        else
        {
            // Every category other than global and offense requires the player not to have
            // possession.
            availableForAttachment &= !playerHasPossesion;

            if (Background != null)
            {
                Background.sprite = availableForAttachment ? DefenseBg : LockedBg;
            }
        }

        // The prestige lock overrides all other states and shows the required prestige in place of
        // a cost.
        if (AppManager.User.PrestigeLevel < m_coachSkill.RequiredPrestige) 
        {
            this.UseButton.Hide();
            this.DisabledButton.Show();
            this.TalkDescription.Hide();
            this.Icon.Hide();
            this.LockedObject.Show();
            this.AvailableTag.Hide();

            TalkTitle.SetKey("PepTalks_Locked");
            DisabledCostText.SetText(string.Format("<img=prestige/> {0:N0}", m_coachSkill.RequiredPrestige));
        }
        else
        {
    		TalkTitle.SetKey(m_coachSkill.NameStringKey);
            TalkDescription.SetKey(m_coachSkill.DescriptionStringKey);

    		// Icons are indexed by skill id. An id past the end of the array leaves the current
    		// sprite in place.
    		if(Icon != null && (int)skillId < SkillIcons.Length)
    		{
    			Icon.sprite = SkillIcons[(int)skillId];
    		}

            this.TalkDescription.Show();
            this.Icon.Show();

    		if(m_myMatchSkill.IsCurrentlyActive)
    		{
                m_currentlyActive = true;

    			this.UseButton.Hide();
                this.DisabledButton.Hide();
                this.ActiveObject.Show();

                MyAnimation.Play("Selected_Talk_Loop");
                ParticlesObject.SetActive(true);

                this.AvailableTag.Hide();
    		}
    		else
    		{
                this.AvailableTag.Show();

                // Runs only when the card was active on the previous Populate.
                if (m_currentlyActive)
                {
                    ParticlesObject.SetActive(false);
                    MyAnimation.Play("Selected_Talk_Off");
                    m_currentlyActive = false;
                }

                this.ActiveObject.Hide();

    			int numRemaining = AppManager.User.Wallet.PepTalks((int)skillId);
                LanguageDatabase ldb = AppManager.DatabaseManager.LanguageDatabase;

                AvailableText.SetText( ldb.TranslateWithParameters( "PepTalks_NumAvailable" , new object[]{numRemaining} ) );

                // Use is offered only with at least one talk left in the wallet and the card
                // attachable. Otherwise the disabled button shows the upper-cased activate label.
                if(numRemaining > 0 && availableForAttachment)
                {
                	this.UseButton.Show();
                	this.DisabledButton.Hide();
                	this.UseButton.SetInputEnabled(availableForAttachment);
                }
    			else 
                {
                    this.UseButton.Hide();
                    this.DisabledButton.Show();    
                    DisabledCostText.SetText( ldb.Translate("Match_Popup_Activate").ToUpper() );
                }
    		}
        }
	}

	public void OnPepTalkUsed()
	{
		// Guards against a click before Populate has set the manager.
		if(m_manager == null) 
        {
            return;
        }

		m_manager.UsePepTalk(this);
	}

	public void PostPlayUpdate()
	{
		Log.Debug("PostPlayUpdate " + m_myMatchSkill.MyAthleteSkill.Name);
		// Counts one play toward the wrapped skill's duration.
		m_myMatchSkill.NotifySkillDurationIncrement(AthleteSkillDuration.Plays);
	}
}
