/*
 * Runs one American-football match as a state machine on a Unity MonoBehaviour, turning each
 * resolved play into field movement, clock countdown, downs, scores, quarters and the post-match
 * reporting. Each frame, Update computes a pausable animation delta and calls TickState. TickState
 * either promotes the single queued state, once callouts, the field tween and intro transitions
 * have finished, or polls the current state. SetState runs the entry work for a state and usually
 * queues the next one, so most transitions are spread across frames. Field position is a signed
 * yard value with 0 at centre and ±50 at the goal lines; m_currentDirection (+1 user, -1 opponent)
 * gives which way the team in possession attacks. Play outcomes are read from the selection
 * sub-manager's most recent resolution.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;
using CF.Db;
using CF.AI.DarkAI;
using CF;

/////////////////////////////////////////

public class MatchFlowManager : MonoBehaviour
{
	//	Public classes

	public enum SquadronState
	{
		UserOnOffense=0,
		UserKicking,
		OpponentOnOffense,
		OpponentKicking,

		MAX
	}

	/// <summary>
	/// NONE is the "nothing queued" marker for m_queuedMatchStateIfAny. Values are explicit, but no
	/// code in this class compares them by order.
	/// </summary>
	public enum MatchState
	{
		Initial=0,
		StartOfGame=1,
		StartOfHalf=2,
		Kickoff=3,
		KickReceived=4,
		ResolveTouchback=5,
		ZeroDownRun=6,
		InterceptOrFumble=7,
		FirstDown=8,
		DoEndOfQuarter=9,
		Debrief=10,
		StartOfQuarter=11,
		ChoosePlay=12,
		ResolvePlay=13,
		ChooseConversionPlay=14,
		ResolveConversionPlay=15,
		TouchdownScored=16,
		SafetyScored=17,
		FieldGoalScored=18,
		OnePointConversionScored=19,
		TwoPointConversionScored=20,
		PointsScoredNewKickoff=21,
		PostPlayDownsCheck=22,
		Punt=23,
		HandoverOnFourth=24,
		NONSTATE_forNuf=25,
		OvertimeStartQuarter=26,
		HalfTimeSwipe=27,
		EndOfGameSwipe=28,

		NONE
	}

	/// <summary>
	/// Chooses how a field tween is drawn: ScrimmageLine moves the scrimmage line along with the
	/// field, KickedBall also flies the ball in an arc and only sets the line when it lands, and
	/// JustField moves the field view alone.
	/// </summary>
	public enum FieldAnimType
	{
		ScrimmageLine=0,
		KickedBall,
		JustField,

		MAX
	}
	
	/// <summary>
	/// Chosen on StartOfGame as ±1 and kept for the whole match: the first half kicks off in this
	/// direction and the second half in the opposite one (see StartOfHalf). Zero means not chosen
	/// yet, which triggers the random pick.
	/// </summary>
	private int InitialKickoffDirection;	//	+1 = user kicks
	/// <summary>
	/// Per-frame delta for this class's own animations. It is zero while NUF or a popup pauses
	/// time, and otherwise capped at 0.07 × MatchTimeScale so one long frame can't jump a tween far
	/// ahead.
	/// </summary>
	private static float ms_animDeltaTime;
	/// <summary>
	/// Set on entering Debrief; TickState then waits for the last announcement to finish, runs the
	/// post-match updates once and clears the flag.
	/// </summary>
	private bool m_debriefPushPending;

	// Object refs
	public PlaySelectionSubManager SelectionManager;
	public MatchUiElements MatchElements;
	/// <summary>
	/// Index 0 is the user, index 1 the opponent; both arrays are allocated in Initialise.
	/// </summary>
	[HideInInspector] public MatchTeamPlayCollection[] TeamPlaybooks;
	[HideInInspector] public MatchTeam[] TheTeams;

	public FieldObject TheField;
	public IntroOutroRevealer MatchIntro;
	public UiChangeSceneButton ChangeSceneButton;
	public Animation ScreenShake3dObject;
	//		Config
	public float NumRealTimeSeconds = 60.0f;
	/// <summary>
	/// Match-clock length of the whole game. Start derives QuarterDurationMatchTime as a quarter of
	/// it, and MatchTimeToRealTime scales by NumRealTimeSeconds / NumMatchTimeSeconds; with the
	/// defaults, a 900 s quarter of match time plays in 15 real seconds.
	/// </summary>
	public float NumMatchTimeSeconds = 3600.0f;
	[HideInInspector] public float QuarterDurationMatchTime = 900.0f;
	/// <summary>
	/// AddYardsAndAnimate also treats this as the fixed part of a play's match time that is not
	/// scaled down when a gain is clipped at the field edge.
	/// </summary>
	public float PlayDurationMatchTimeBase = 10.0f;	// Cost of all plays, including kick, punt, field goal
	public float PlayDurationMatchTimePerYard_InsideRun = 3.0f;
	public float PlayDurationMatchTimePerYard_OutsideRun = 3.0f;
	public float PlayDurationMatchTimePerYard_ShortPass = 1.9f;
	public float PlayDurationMatchTimePerYard_LongPass = 1.7f;
	public float PlayDurationMatchTimePerYard_Punt = 1.7f;
	public float PlayDurationMatchTimePerYard_FieldGoal = 2.0f;
	public float PlayDurationMatchTimePerPlay_Kneel = 45.0f;

	/// <summary>
	/// Real-time counterpart of PlayDurationMatchTimeBase; AddYardsAndAnimate keeps this part
	/// unscaled when clipping a gain.
	/// </summary>
	public float PlayDurationRealTimeBase = 0.5f;
	public float PlayDurationRealTimePerYard_Run = 0.01f;
	public float PlayDurationRealTimePerYard_Pass = 0.005f;
	public float PlayDurationRealTimePerYard_Kick = 0.002f;
	/// <summary>
	/// Start replaces the inspector value with the database percentage × 0.01.
	/// </summary>
	public float ChanceOfSackOnFailedPassingPlay = 0.2f;
	public float KickoffRealTime = 0.8f;

	/// <summary>
	/// Kept equal to Time.timeScale by RecheckMatchTimeScale, which sets both.
	/// </summary>
	[HideInInspector] public float MatchTimeScale = 1.0f;

	/// <summary>
	/// Stays MAX until the first ChangeToSpecialTeamsPlay. ChooseConversionPlay resets it to MAX so
	/// the next ChangeToSpecialTeamsPlay always reports a change and re-snaps the ball for the
	/// conversion.
	/// </summary>
	private SquadronState m_currentSquadronState = SquadronState.MAX;
	//		State variables
	
	bool m_autoPlayRestOfMatch;	//	Useful not just for convenience but because it represents one of the 2 conditions
								//	by which a play should be treated as an automatic success. (Plus critical failure.)
	float m_userDiceAverage;	//	Base value, adjusted by prestige
	/// <summary>
	/// Like m_userDiceAverage, a percentage set on StartOfGame and moved 2.5 points in the
	/// opponent's disfavour at the start of each overtime period after the first.
	/// </summary>
	float m_opponentDiceAverage;

	/// <summary>
	/// Stays Initial until the intro has revealed the screen and Initialise has run.
	/// </summary>
	MatchState m_currentMatchState;
	/// <summary>
	/// NONE when empty. Only one state can wait here: QueueState replaces whatever was queued.
	/// TickState promotes it on the first frame with no callout, field tween or intro transition
	/// running and both wait flags cleared.
	/// </summary>
	MatchState m_queuedMatchStateIfAny;		//	Purpose is to 'pause' at the end of a state while animations etc finish and UI goes off screen.
	/// <summary>
	/// TickState applies this just before SetState of the queued state, so that state's entry code
	/// already sees the new possession direction.
	/// </summary>
	int m_queuedDirectionChangeIfAny;		//	Change will happen simultaneously to the match state change. Value is -m_currentDirection or zero.
	/// <summary>
	/// Set by HideFormationsAndQueueMorale. TickState consumes it before any queued state and
	/// spends that whole frame on SelectionManager.DoMoraleUpdate. It is cleared after
	/// CheckResetMorale at half time and at the first overtime quarter, so an update queued before
	/// the reset does not run afterwards.
	/// </summary>
	bool m_moraleUpdateQueued;
	/// <summary>
	/// Set when a play or conversion resolves; TickState clears it once
	/// SelectionManager.IsOffscreen reports true and holds the queued state until then.
	/// </summary>
	bool m_waitForSelectionManagerToGoOffscreenBeforeNextStateChange;

	bool m_forfeitMatchQueued;					//	This isn't a 'state' because we need to deal with it both during ChoosePlay and DoEndOfQuarter.

	bool m_highlightSequenceActive;				//	Purpose is to 'pause' at the end of a state, wait for the Highlight Clip Manager, but don't
	bool m_waitForHighlightSequenceToCompleteBeforeNextStateChange;	//	coupple the match flow into clips directly
	/// <summary>
	/// Index 0 user, 1 opponent, created in Start. A forfeit writes -1 into index 0, which
	/// DoesForfeitSuppressNuf reads as the forfeit marker.
	/// </summary>
	int[] m_teamScores;

		//		Play iterations
	MatchState m_mostRecentPointsScoredState;	//	Just to catch possible double-calls

	//		Field position

	int m_currentDirection;					//	1 or -1.
	/// <summary>
	/// Signed yards from centre. The team moving with direction +1 attacks the +50 goal line.
	/// Values past ±50 are compressed by SetFieldPosition, so the stored value never exceeds ±60.
	/// </summary>
	float m_currentFieldPosition;
	float m_targetFieldPosition;			//	where we're going to put the ball when we do the animate.
	/// <summary>
	/// Set by ResetDownsCount 10 yards ahead of the ball and clamped to the goal line;
	/// PostPlayDownsCheck compares the ball against it.
	/// </summary>
	float m_firstDownLine;					//	Stored on first down, used to update dplayer hints.

	//		Downs mechanic
	int m_downsCount;						//	First = 1 as opposed to 0.
	float m_displayedDistanceToFirstDown;	//	<0 if not displayed.

	//		Match clock

	int m_quarterIndex;
	/// <summary>
	/// Overtime quarters set it to -1. There the countdown is skipped and ShouldEndQuarter ignores
	/// the clock.
	/// </summary>
	float m_matchTimeLeftInQuarter;			//	Bottoms at 0
	/// <summary>
	/// Picked at random when overtime quarter index 4 starts. Even overtime quarters give
	/// possession to this team and odd ones to the other.
	/// </summary>
	int m_overtimeFirstPossessionTeam;		// 0 == user, 1 == opponent (with usual caveat on human convention of team index)
	/// <summary>
	/// Both are reset to -1 on KickReceived, which makes WasPreviousPlayTurnover false and
	/// IsFirstPlayOfPossession true for the next chosen play.
	/// </summary>
	int m_currentChoosingTeam;				//	These lines of code work only because only one person ever chooses a play at a time
	int m_previousChoosingTeam;				//	(And they're calculated as late as possible)

	//		Field visual state variables
	float m_fieldAnimStartPos;
	/// <summary>
	/// With m_fieldAnimStartPos, these describe the running tween: total yard change, elapsed and
	/// total real seconds, the quarter clock at the start, and how much match time the whole tween
	/// removes from it.
	/// </summary>
	float m_fieldAnimDifference;
	float m_fieldAnimRealTimer;
	float m_fieldAnimRealPeriod;
	float m_fieldAnimMatchTimeStart;
	float m_fieldAnimMatchTimeSubtract;
	bool m_fieldAnimActive;

	/// <summary>
	/// Read by SetFieldPosition and UpdateFieldAnimPosition to decide whether the scrimmage line or
	/// a flying ball follows the tween.
	/// </summary>
	FieldAnimType m_fieldAnimType;

	/// <summary>
	/// Set when the animation type becomes KickedBall and consumed on the first active kicked-ball
	/// frame, so the kick effect shows once per kick.
	/// </summary>
	bool KickEffectPending;

	/// <summary>
	/// Assigned in Awake; if several instances exist, the last one to wake is returned by Instance.
	/// </summary>
	private static MatchFlowManager ms_instance;

	///////////////////////////////////////////////////////////////////


	public static MatchFlowManager Instance { get { return ms_instance; } }
	/// <summary>
	/// True from the frame the intro reveal triggers Initialise and the move to StartOfGame.
	/// </summary>
	public bool IsInitialised { get { return m_currentMatchState != MatchState.Initial; } }
	
	public static float AnimDeltaTime { get { return ms_animDeltaTime; } }
	/// <summary>
	/// A queued forfeit counts as autoplay too, so RecheckMatchTimeScale speeds the match up and
	/// CanShowHighlights refuses highlights while it is pending.
	/// </summary>
	public bool AutoPlayRestOfMatch { get { return m_autoPlayRestOfMatch || m_forfeitMatchQueued; } }
	public float UserDiceAverage { get { return m_userDiceAverage; } }
	public float OpponentDiceAverage { get { return m_opponentDiceAverage; } }

	public MatchState CurrentMatchState { get { return m_currentMatchState; } }
	public int[] TeamScores { get { return m_teamScores; } }	//	Don't directly modify these
	public MatchState MostRecentPointsScoredState { get { return m_mostRecentPointsScoredState; } }	//	For debug display

	//	Fields position
	public bool UserInPossession { get { return m_currentDirection > 0; } }	//	Useful for other object which need to check position/direction to show exactly the right thing.
	/// <summary>
	/// Direction as a float, used to turn yard gains into signed field movement.
	/// </summary>
	private float m_currentDirectionFloat { get { return m_currentDirection; } }
	public float DisplayedDistanceToFirstDown { get { return m_displayedDistanceToFirstDown; } }

	public int DownsCount { get { return m_downsCount; } }

	//	Match clock
	public SquadronState CurrentSquadronState{ get { return m_currentSquadronState; } }

	public int QuarterIndex { get { return m_quarterIndex; } }// 4 = 1st OT. 5 = 2nd OT, etc.
	/// <summary>
	/// Quarter indices 0–3 are regulation; 4 and above are overtime quarters.
	/// </summary>
	public bool IsOvertime { get { return m_quarterIndex >= 4; } }

	/// <summary>
	/// Set from outside through SetTimePausedForNuf; while true, Update zeroes the animation delta
	/// and TickState returns at once.
	/// </summary>
	bool m_pauseTimeForNuf;
	/// <summary>
	/// Counter maintained by PopupStopsTime. Each call with true needs a matching call with false,
	/// otherwise time stays paused.
	/// </summary>
	int m_numActivePopups;
	public bool PauseTimeForNuf { get { return m_pauseTimeForNuf; } }
	public bool PauseTimeForPopups { get { return m_numActivePopups > 0; } }
	public bool UserEverLosing { get { return m_userEverLosing; } }
	/// <summary>
	/// Set in AwardPoints whenever the opponent leads after a score, and never cleared.
	/// LaunchPostMatchFlow passes it to RecordEndMatch.
	/// </summary>
	bool m_userEverLosing;


	///////////////////////////////////////////////////////////////////
	//	Unity 'pipeline'

	void Awake()	//	Called 'when the script instance is being loaded' so before (any) Start()
	{
		// Done in Awake so that other scripts' Start methods can already use Instance.
		ms_instance = this;

		// The intro revealer must be active because TickState's Initial case polls it to decide
		// when to Initialise.
		this.MatchIntro.gameObject.SetActive( true );
	}
	void Start()
	{
		// Must be set before the first TickState: the field's default value is Initial, not NONE,
		// so it would otherwise look like a queued state.
		m_queuedMatchStateIfAny = MatchState.NONE;
		// With the default 3600 s match this gives 900 s per quarter.
		this.QuarterDurationMatchTime = this.NumMatchTimeSeconds * 0.25f;
		ChanceOfSackOnFailedPassingPlay = AppManager.DatabaseManager.MatchParams.ChanceOfPassFailureBeingSackPct * 0.01f;
		
		//
		m_teamScores = new int[2];
		ShowScore( 0, false );
		ShowScore( 1, false );
	}
	
	void OnDestroy()
	{
		// Time.timeScale is global, so leaving the scene at 2× or 3× would speed up whatever runs
		// next; reset it to 1.
		Time.timeScale = 1.0f;

		DarkinatorManager.Cleanup();
		MatchSkillManager.Cleanup();
	}

	void OnApplicationFocus( bool focus )
	{
		// The focus value is ignored, so gaining focus turns skip-rest-of-match off as well as
		// losing it.
		SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
	}

	void OnApplicationPause( bool pauseStatus )
	{
		// Any pause or resume cancels the skip-rest-of-match mode.
		SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
	}

	// Moving to internal version as have overridden UnityEngine.Time.deltaTime
	void Update()
	{
		// Time.deltaTime is already scaled by Time.timeScale, so the cap grows with it: at
		// MatchTimeScale 2, a frame contributes at most 0.14 s.
		ms_animDeltaTime = m_pauseTimeForNuf || m_numActivePopups > 0 ? 0f : Mathf.Min( UnityEngine.Time.deltaTime, 0.07f*MatchTimeScale );

		// Runs before the field tween update, so a tween that ends this frame releases the queued
		// state on the next frame.
		TickState();

		//	Note that animations etc continue to play out.
		if( m_fieldAnimActive ) {
			// Still called after TickState returned early for a pause. Because the delta is zero
			// then, the tween holds its position.
			UpdateFieldAnimPosition( ms_animDeltaTime );
		}
	}

	/// <summary>
	/// For the choosing states the string adds the selection manager's own state and the queued
	/// state; otherwise it is just the current state name.
	/// </summary>
	public string GetDebugStateString()
	{
		if( (this.CurrentMatchState == MatchState.ChoosePlay) || (CurrentMatchState == MatchState.ChooseConversionPlay) )
		{
			string s = (this.CurrentMatchState == MatchState.ChoosePlay) ? "RegPlay" : "ConvPlay";
			return s + ":" + this.SelectionManager.GetDebugStateString() + "\n " + this.m_queuedMatchStateIfAny.ToString();
		}
		else
		{
			return CurrentMatchState.ToString() + "\n\n";
		}
	}

	/// <summary>
	/// Picks the speed by priority: popups, NUF control, Debrief, the athlete detail popup and
	/// EndOfGameSwipe force 1; a highlight gives 1.2 with quick animations, else 1; autoplay or a
	/// pending forfeit gives 3; quick animations alone give 2; otherwise 1. Example: autoplay with
	/// quick animations on runs at 3, but drops to 1.2 while a highlight plays.
	/// </summary>
	public void RecheckMatchTimeScale()
	{
		if( m_numActivePopups > 0 || NufManagerMatch.IsInControl() || m_currentMatchState == MatchState.Debrief || MatchElements.IsAthleteDetailActive() || m_currentMatchState == MatchState.EndOfGameSwipe )
			MatchTimeScale = 1f;
		else if( m_highlightSequenceActive )
		{
			MatchTimeScale = MatchSettingsSingleton.Instance.UsingQuickAnimations ? 1.2f : 1f;
		}
		else if( this.AutoPlayRestOfMatch )
		{
			MatchTimeScale = 3f;
		}
		else if( MatchSettingsSingleton.Instance.UsingQuickAnimations )
			MatchTimeScale = 2f;
		else
			MatchTimeScale = 1f;

		// Unity's global scale is written only when it differs, and each change is logged.
		if( Time.timeScale != MatchTimeScale )
		{
			Log.Debug( "MatchTimeScale changes from " + Time.timeScale + " to " + MatchTimeScale );
			UnityEngine.Time.timeScale = MatchTimeScale;
		}
	}
	
	/// <summary>
	/// Runs once, from the Initial state after the intro reveals the screen. It builds both match
	/// teams from AppManager data (0 user, 1 opponent), applies alliance boosts and playbooks,
	/// sorts skills, and sets the time scale before recording the match start for achievements.
	/// </summary>
	void Initialise()
	{
		this.TeamPlaybooks = new MatchTeamPlayCollection[ 2 ];

		this.TheTeams = new MatchTeam[ 2 ];

		for( int i=0; i<2; i++ )
		{
			this.TheTeams[ i ] = new MatchTeam();
		}

		this.TheTeams[ 0 ].InitialiseTeam( AppManager.User.Team, 0 );
		this.TheTeams[ 1 ].InitialiseTeam( AppManager.CurrentMatchMeta.Opponent.Team, 1 );

		for( int i=0; i<2; i++ )
		{
			var boost = default( AllianceBoostDefinition );
			int lv = 0;

			// The user, and a friendly opponent, take the boost from the session's previous
			// treasury event. Campaign and scheduled opponents use the boost stored on the
			// opponent.
			if( i == 0 || AppManager.CurrentMatchMeta.IsFriendlyOpponent )
			{
				//	User or friendly - take previous result in this session
				AllianceTreasuryEvent boostEvent = AppManager.AllianceTreasuryManager.PreviousEvent;
				if( null != boostEvent )
				{
					boost = boostEvent.Boost;
					lv = boostEvent.BoostLevel;
				}
			}
			else
			{
				//	Campaign or scheduled match - check opponent
				boost = AppManager.CurrentMatchMeta.Opponent.AllianceBoost;
				lv = AppManager.CurrentMatchMeta.Opponent.AllianceBoostLevel;
			}

			// A boost level of zero or below clears the definition, so SetAllianceBoost never
			// receives a boost without a positive level.
			if( 0 >= lv )
				boost = default( AllianceBoostDefinition );

			this.TheTeams[ i ].SetAllianceBoost( boost, lv );
		}

		this.TheTeams[ 0 ].InitialisePlaybook( AppManager.User.PlayBook );

		this.TheTeams[ 1 ].InitialisePlaybook( AppManager.CurrentMatchMeta.Opponent.PlayBook );

		// Called after both teams and playbooks are set up.
		MatchSkillManager.Instance.SortSkills();

		SetTeamToSquadron( 0, false, true );
		SetTeamToSquadron( 1, false, true );

		// Applies the user's quick-animation setting to the time scale from the first frame of
		// play.
		RecheckMatchTimeScale();

		AppManager.AchievementManager.RecordBeginMatch();
	}

	/// <summary>
	/// Read by Update and TickState; while true, both the animation delta and state progression
	/// stop.
	/// </summary>
	public void SetTimePausedForNuf( bool isPaused )
	{
		this.m_pauseTimeForNuf = isPaused;
	}

	/// <summary>
	/// Counts nested popups so that time resumes only after the last one closes;
	/// RecheckMatchTimeScale then restores the speed.
	/// </summary>
	public void PopupStopsTime( bool doStopTime )
	{
		if( doStopTime )
			m_numActivePopups++;
		else
			m_numActivePopups--;

		RecheckMatchTimeScale();
	}

	/// <summary>
	/// Per-frame driver. It returns at once while paused. When nothing is animating, it handles at
	/// most one of the following, in priority order, and then returns: a queued morale update, a
	/// queued forfeit (only during ChoosePlay with clickable cards), or promotion of the queued
	/// state once its wait flags clear. Otherwise it falls through to polling the current state,
	/// which is also the path while animations are still running.
	/// </summary>
	private void TickState()
	{
		// we have split up animations to mostly use internal versions that respond to game pause, which is triggered
		// by popups, NUF in control, match announcements

		if( PauseTimeForNuf || PauseTimeForPopups )
			return;

		// Callouts, the field tween and intro transitions all block state changes, so every
		// state's visuals finish before the next state starts.
		if(	!MatchCallout.IsAnimating() && !m_fieldAnimActive && !this.MatchIntro.IsInTransition )
		{
			if( m_moraleUpdateQueued )
			{
				m_moraleUpdateQueued = false;

				// Returning here gives the morale update its own frame; the queued state waits at
				// least one more frame.
				SelectionManager.DoMoraleUpdate();
				return;
			}
			else if( m_forfeitMatchQueued && CurrentMatchState == MatchState.ChoosePlay && SelectionManager.CanClickPlayCards() )
			{
				m_forfeitMatchQueued = false;
				
				// Applied only when the user could act on cards, so the forfeit never interrupts a
				// play mid-resolution.
				ForfeitMatchPrivate();
				return;
			}
			else if( m_queuedMatchStateIfAny != MatchState.NONE )	//	The queued state is generally a standard state but with parameters set up for it ahead of time.
			{
				//	Do we want to wait on the generic UI before moving from e.g. ChoosePlay to Resolve, while the UI
				//	slides off screen? (EG because the 'to' state changes the camera.)
				if( m_waitForSelectionManagerToGoOffscreenBeforeNextStateChange )
				{
					// Keeps the queued state waiting until the play-card UI has fully left the
					// screen.
					if( SelectionManager.IsOffscreen() == false ) {
						return;
					} else {
						m_waitForSelectionManagerToGoOffscreenBeforeNextStateChange = false;
					}
				}
				if( m_waitForHighlightSequenceToCompleteBeforeNextStateChange )
				{
					// Once the highlight clip ends, the sequence is stopped and the time scale
					// rechecked before the state changes.
					if( this.IsHighlightSequenceComplete() ) {
						m_waitForHighlightSequenceToCompleteBeforeNextStateChange = false;
						FinishHighlightSequence();
					} else {
						return;
					}
				}

				// The queue is emptied before SetState so the new state's entry code can queue its
				// own successor.
				MatchState newState = m_queuedMatchStateIfAny;
				m_queuedMatchStateIfAny = MatchState.NONE;
				if( m_queuedDirectionChangeIfAny != 0 )
					SetDirection( m_queuedDirectionChangeIfAny );
				MatchDebugMenu.PushDebug( "Changing to queued state: " + newState.ToString() );
				SetState( newState );
				return;
			}
		}

		switch( m_currentMatchState )
		{
			case MatchState.Initial:
			// Called on every frame until the intro reports the screen revealed.
			this.SelectionManager.FirstFrameSetup();
			if( this.MatchIntro.PollToRevealScreen() )
			{
				Initialise();
				SetState( MatchState.StartOfGame );
			}
			break;

			case MatchState.StartOfGame:
			break;

			case MatchState.StartOfHalf:
			break;

			case MatchState.Kickoff:
			break;

			case MatchState.KickReceived:
			break;

			case MatchState.ResolveTouchback:
			break;

			case MatchState.ZeroDownRun:
			break;

			case MatchState.InterceptOrFumble:
			break;

			case MatchState.FirstDown:
			break;

			case MatchState.DoEndOfQuarter:
			break;

			case MatchState.Debrief:
			// Debrief does its work here rather than on entry, because it has to wait across
			// frames for the final announcement.
			if( m_debriefPushPending )
			{
				// wait for the final announcement to finish before moving on
				bool showDebrief = MatchSoundManager.Instance.IsFinished( false, true, true );

				if( showDebrief )
				{
					MatchDebugMenu.PushDebug( "Debrief ready to proceed" );
					m_debriefPushPending = false;
					// Restores the sleep setting that SkipRestOfMatch changed.
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
					RecheckMatchTimeScale();
					// The team update with the final score runs between the before and after
					// dream-completion updates, in this order.
					AppManager.User.AthleteCollection.UpdateBeforeMatchDreamCompletion();
					this.TheTeams[ 0 ].PostMatchTeamUpdate( m_teamScores[ 0 ], m_teamScores[ 1 ] );
					AppManager.User.AthleteCollection.UpdateAfterMatchDreamCompletion();

					// Runs as a coroutine because the post-match flow waits on network requests.
					StartCoroutine( LaunchPostMatchFlow() );
				}
			}
			break;

			case MatchState.StartOfQuarter:
			break;

			case MatchState.ChoosePlay:
			// Polls the selection manager each frame. When the choice is complete, the UI is sent
			// offscreen and ResolvePlay is entered directly; ResolvePlay then sets the flag that
			// holds the next state until the UI is gone.
			this.SelectionManager.UpdateLogic();
			if( this.SelectionManager.IsSelectionComplete )
			{
				SelectionManager.GoOffscreen();
				SetState( MatchState.ResolvePlay );
			}
			break;

			case MatchState.ResolvePlay:
			break;

			case MatchState.ChooseConversionPlay:
			// The conversion attempt is chosen the same way as a regular play.
			this.SelectionManager.UpdateLogic();
			if( this.SelectionManager.IsSelectionComplete )
			{
				SelectionManager.GoOffscreen();
				SetState( MatchState.ResolveConversionPlay );
			}
			break;

			case MatchState.ResolveConversionPlay:
			break;

			case MatchState.TouchdownScored:
			break;

			case MatchState.SafetyScored:
			break;

			case MatchState.FieldGoalScored:
			break;

			case MatchState.OnePointConversionScored:
			break;

			case MatchState.TwoPointConversionScored:
			break;

			case MatchState.PointsScoredNewKickoff:
			break;

			case MatchState.PostPlayDownsCheck:
			break;

			case MatchState.Punt:
			break;

			case MatchState.HandoverOnFourth:
			break;

			case MatchState.OvertimeStartQuarter:
			break;

			case MatchState.HalfTimeSwipe:
			break;

			case MatchState.EndOfGameSwipe:
			// Waits for the game-over callout, then covers the screen and queues Debrief.
			// TickState promotes Debrief only after the intro cover transition has finished.
			if( !MatchCallout.IsAnimating() )
			{
				MatchIntro.CoverScreen();
				QueueState( MatchState.Debrief );
			}
			break;
		}
	}

	void QueueMoraleUpdate()
	{
		// Only sets the flag; TickState runs the morale update when nothing is animating.
		m_moraleUpdateQueued = true;
	}

	void WaitSelectionManagerToGoOffscreenBeforeNextStateChange()
	{
		// Only sets the flag; TickState clears it once the selection manager is offscreen.
		m_waitForSelectionManagerToGoOffscreenBeforeNextStateChange = true;
	}

	void WaitForHighlightSequenceToFinishBeforeNextStateChange()
	{
		// Only sets the flag; TickState clears it and stops the clip once HighlightManager is no
		// longer playing.
		m_waitForHighlightSequenceToCompleteBeforeNextStateChange = true;
	}

	/// <summary>
	/// PushStatsToTeams uses this to defer recording a play until the scoring state has run
	/// AwardPoints, so the record includes NumPointsScored.
	/// </summary>
	bool IsScoringPlayQueued()
	{
		switch( m_queuedMatchStateIfAny )
		{
			case MatchState.TouchdownScored:
			case MatchState.SafetyScored:
			case MatchState.FieldGoalScored:
			case MatchState.OnePointConversionScored:
			case MatchState.TwoPointConversionScored:
			{
			return true;
			}
		}

		return false;
	}

	void QueueState( MatchState stateToQueue )
	{
		// Queues without changing possession.
		QueueState( stateToQueue, false );
	}

	void QueueState( MatchState stateToQueue, bool queueDirectionChange )
	{
		// Only one state can be queued: if one is already waiting, a warning is logged and the new
		// state replaces it.
		MatchDebugMenu.PushDebug( "QueueState: " + stateToQueue.ToString() + " while in " + this.m_currentMatchState.ToString() );
		if( this.m_queuedMatchStateIfAny != MatchState.NONE )
			MatchDebugMenu.PushDebug( "  !!QueueState failed: m_queuedMatchStateIfAny already = " + this.m_queuedMatchStateIfAny.ToString() );

		// The flip is computed now from the current direction; for example, a current direction of
		// +1 queues -1. Zero means no change.
		m_queuedDirectionChangeIfAny = queueDirectionChange ? -m_currentDirection : 0;
		
		this.m_queuedMatchStateIfAny = stateToQueue;
	}

	private void SetState( MatchState newState )
	{
		SetState( newState, true );
	}

	/// <summary>
	/// Does nothing when the state is unchanged. The new state is recorded before the switch so
	/// nested SetState calls inside entry code see it. Most states queue a successor, but
	/// PostPlayDownsCheck, Punt and QueueEndOfQuarter call SetState directly, so several entry
	/// actions can run in one frame. Each real change ends with a NUF trigger check, nested changes
	/// included.
	/// </summary>
	private void SetState( MatchState newState, bool ignoreIfAlreadyInThisState )
	{
		if( m_currentMatchState == newState )
			return;

		MatchDebugMenu.PushDebug( "Change: " + m_currentMatchState + " to " + newState );
		
		m_currentMatchState = newState;

		switch( newState )
		{
			case MatchState.StartOfGame:
			// A NUF script with minutes left starts the match mid-game; otherwise the game starts
			// from a kickoff.
			var nufMatch = NufManagerMatch.Instance != null ? NufManagerMatch.Instance.CurrentScript : null;
			if( nufMatch != null && nufMatch.MinutesLeftInMatch > 0 )
			{
				// In this branch, script team 0 means the user has the ball, so direction is +1.
				SetDirection( nufMatch.InitialPossessionTeam == 0 ? 1 : -1 );
				InitialKickoffDirection = m_currentDirection;
				m_teamScores[0] = nufMatch.StartScoreUser;
				m_teamScores[1] = nufMatch.StartScoreOpponent;

				float timeLeftSeconds = nufMatch.MinutesLeftInMatch * 60f;
				// Example with 900 s quarters: 5 minutes left gives 300 s, (3600 − 300) / 900 =
				// 3.67, so index 3 (fourth quarter). With 20 minutes left, 1200 s gives 2400 / 900
				// = 2.67, so index 2.
				m_quarterIndex = Mathf.FloorToInt( (NumMatchTimeSeconds - timeLeftSeconds) / QuarterDurationMatchTime );
				this.MatchElements.SetQuarterIndex( m_quarterIndex + 1 );

				// Removes the full quarters still to come. For 1200 s at index 2, 1200 − 900 = 300
				// s remain in this quarter; at index 3 nothing is removed.
				timeLeftSeconds -= (3 - m_quarterIndex) * QuarterDurationMatchTime;

				SetQuarterMatchTimeRemaining( timeLeftSeconds );

				this.TheField.SetScrimmageLineVisible( true );
				// The script's position is relative to centre and multiplied by direction, so
				// positive values are toward the goal the possessing team attacks.
				SnapFieldPosition( m_currentDirectionFloat * nufMatch.StartFieldPositionRelativeToCentre );
				ChangeToSpecialTeamsPlay( false );
				QueueState( MatchState.FirstDown );
			}
			else
			{
				// Set to -1 so StartOfHalf's DoStartQuarter(m_quarterIndex + 1) starts quarter 0.
				m_quarterIndex = -1;

				// hack - if script specifies initial possession direction, it's overridden by
				// ... InitialKickoffDirection, otherwise, random
				if( null != nufMatch && nufMatch.InitialPossessionTeam >= 0 )
				{
					// Here the value is the kicking direction. The kick flips possession to the
					// receiver, so script team 0 (the user) receiving means the opponent kicks,
					// giving -1.
					InitialKickoffDirection = nufMatch.InitialPossessionTeam == 0 ? -1 : 1;
					SetDirection( InitialKickoffDirection );
				}
				else
				{
					if( InitialKickoffDirection == 0 )
					{
						// A 50/50 choice of which side kicks first.
						InitialKickoffDirection = (UnityEngine.Random.value > 0.5f) ? -1 : 1;
					}

					SetDirection( InitialKickoffDirection );
				}

				QueueState( MatchState.StartOfHalf );
				ChangeToSpecialTeamsPlay( true );
			}

			AppManager.CurrentMatchMeta.StartMatch();
			AppManager.TrackingManager.Storage.IncrementInt( "a:ls", 1 );
			AppManager.TrackingManager.SendLevelStart();
			
			// Base percentages for both sides, before the prestige adjustment below.
			m_userDiceAverage = AppManager.DatabaseManager.MatchParams.UserBaseAverageDiceRollPct;
			m_opponentDiceAverage = AppManager.DatabaseManager.MatchParams.OpponentBaseAverageDiceRollPct;

			// cap of 5 prestige for bonus, to get 5% either way
			float prestigeBonus = 5f - AppManager.User.PrestigeLevel;
			if( prestigeBonus > 0f )
			{
				float diceDelta = AppManager.DatabaseManager.MatchParams.DiceRollBonusUpTo5Prestige * prestigeBonus / 5f;
				m_userDiceAverage += diceDelta;
				m_opponentDiceAverage -= diceDelta;
			}
			Log.Debug( "At prestige " + AppManager.User.PrestigeLevel + ", dice average is " + m_userDiceAverage
				+ ", opponent = " + m_opponentDiceAverage );

			if( null != nufMatch && nufMatch.OverrideDiceRollAdvantage )
			{
				// The script's advantage moves both sides 10 points per unit from 50; an advantage
				// of 1 gives 60 against 40. This replaces the prestige adjustment.
				this.m_userDiceAverage = 50f + nufMatch.DiceRollAdvantage * 10f;
				this.m_opponentDiceAverage = 50f - nufMatch.DiceRollAdvantage * 10f;
				Log.Debug( "dice average overridden to " + m_userDiceAverage + ", opponent = " + m_opponentDiceAverage );
			}

			ShowScore( 0, false );
			ShowScore( 1, false );
			MatchUiElements.Instance.SetTimeAndPointsState( MatchUiElements.TimeAndPointsPosition.Normal, false );

			if( AppManager.User.NufStep==8 )	//	Always display this
			{
				CF.Online.AdvanceNufRequest request = new CF.Online.AdvanceNufRequest();
				StartCoroutine(request.Run(new object[]{true}));
			}
			break;

			case MatchState.StartOfHalf:
			// Morale is reset at each half, and any morale update queued before the reset is
			// dropped.
			SelectionManager.CheckResetMorale();	//	Half time only
			this.m_moraleUpdateQueued = false;

			DoStartQuarter( m_quarterIndex + 1 /*can be 0 if had just started */);	//	This _must_ come before any call to SetKickOffState() and thereby SelectionManager.Reset( ), because the latter initialises the correct element for formations and playcalls.
			this.TheField.HideFirstDownLine();
			// Quarter 0 kicks off in the initial direction and the second half in the opposite
			// direction; SetUpForKickoff also places the ball.
			SetUpForKickoff( m_quarterIndex == 0 ? InitialKickoffDirection : -InitialKickoffDirection );	//	Sets kickoff dir and field position based on m_quarterIndex
			QueueState( MatchState.Kickoff );
			
			//	some match scripts may set half after end of their respective game
			if( m_quarterIndex < 4 )
				MatchCallout.PlayCallout( m_quarterIndex < 2 ? "Match_Callout_GameStart" : "Match_Callout_SecondHalf", false, MatchCallout.AutoColor.AlwaysUser );
			break;

			case MatchState.Kickoff:
			// The kick is started here; KickReceived is queued with a possession flip, so the
			// receiving team owns the ball once the kick tween has landed.
			ChangeToSpecialTeamsPlay( true );
			DoKickoff( m_currentDirection );
			QueueState( MatchState.KickReceived, true );
			break;
			
			case MatchState.KickReceived:
			// Unknown choosing teams mark the next play as the first of a new possession.
			this.m_previousChoosingTeam = -1;
			this.m_currentChoosingTeam = -1;
			// In overtime a change of possession ends the quarter instead of continuing the drive.
			if( CheckOvertimePossessionChange() )
				break;
			
			// A kick landing at or past a goal line becomes a touchback; anything shorter gives a
			// return run from the landing point.
			if( Mathf.Abs( m_currentFieldPosition ) >= 50.0f )
				QueueState( MatchState.ResolveTouchback );
			else
				QueueState( MatchState.ZeroDownRun );	//				(To same place)
			break;

			case MatchState.ResolveTouchback:
			this.TheField.HideBall();
			SetFieldAnimType( FieldAnimType.ScrimmageLine );
			// Direction has already flipped to the receiver, whose own goal line is at -50 ×
			// direction. With direction +1, a non-punt touchback goes to -25, 25 yards out, and a
			// punt to -30, 20 yards out.
			if( SelectionManager.MostRecentPlayResolution.PlayStyle == AthleteStyle.Punt )
				AnimateToFieldPosition( 30f * -m_currentDirectionFloat, 0f, 0.5f );	//	Punt gets churned by wind or bouyed out at 30
			else
				AnimateToFieldPosition( 25.0f * -m_currentDirectionFloat, 0f, 0.5f );
			MatchCallout.PlayCallout( "Match_Callout_Touchback", true, MatchCallout.AutoColor.AlwaysUser );
			QueueState( MatchState.FirstDown );
			break;

			case MatchState.ZeroDownRun:	//		Aka perform run after interception.
			this.TheField.HideBall();
			SetFieldAnimType( FieldAnimType.ScrimmageLine );
			m_downsCount = 0;
			// The return is 12–18 yards, clamped at 49 so it can never reach the end zone, and it
			// uses match time.
			AddRandomYardageAndTime( 12f, 18f, 49f, AthleteStyle.LongPass, true );
			QueueState( MatchState.FirstDown );
			break;

			case MatchState.InterceptOrFumble:
			// A passing play with a positive gain is shown as an interception; anything else as a
			// fumble.
			if( SelectionManager.GetCurrentMatchPlayInstance().MyPlayInstance.Definition.IsPassingPlay() && SelectionManager.MostRecentPlayResolution.Yardage > 0f )
				this.PlayPrefabCalloutUnlessHighlightShown( MatchCallout.PrefabCallouts.Interception );
			else
				this.PlayPrefabCalloutUnlessHighlightShown( MatchCallout.PrefabCallouts.Fumbled );
			// Direction has already flipped, so the drums are positive when the user now has the
			// ball.
			DrumLineAuto( m_currentDirection > 0, false );
			TheField.HideFirstDownLine();
			if( CheckOvertimePossessionChange() )
				break;
			QueueState( MatchState.ZeroDownRun );
			break;

			case MatchState.FirstDown:
			// A new set of downs starts at the current ball position.
			ResetDownsCount();
			bool playFirstDownSound = true;

			// In overtime ShouldEndQuarter is false, so overtime drives always continue to
			// ChoosePlay here.
			if( ShouldEndQuarter() )
			{
				QueueEndOfQuarter();
				// At quarter index 1 (end of half) and index 3 or later (end of game or overtime)
				// the first-down callout is suppressed in favour of the end-of-period callouts.
				if( m_quarterIndex >= 3 || m_quarterIndex == 1 )
					playFirstDownSound = false;
			}
			else
				QueueState( MatchState.ChoosePlay );
			
			if( playFirstDownSound )
			{
				MatchCallout.PlayPrefabCallout( MatchCallout.PrefabCallouts.FirstDown, true );
				MatchSoundManager.PlaySound( MatchSoundManager.MatchSound.FirstDownCallout, false, 1f, 1f, true );
			}

			break;

			case MatchState.DoEndOfQuarter:
			
			// Overtime quarters keep their clock at -1.
			if( m_quarterIndex < 4 )
				SetQuarterMatchTimeRemaining( 0 );

			// Quarter 1 leads to half time. Quarter 3 and odd overtime quarters end the game
			// unless the score is tied. Even overtime quarters go on to the second half of the
			// period. Quarters 0 and 2 go to StartOfQuarter. Example: a tie after index 3 starts
			// index 4; index 4 always continues to index 5; a tie after index 5 starts index 6.
			if( m_quarterIndex==1 )//	End of H1
			{
				QueueState( MatchState.HalfTimeSwipe );
				MatchCallout.PlayCallout( "Match_Callout_EndFirstHalf", true, MatchCallout.AutoColor.AlwaysUser );
				DrumLineAuto( TeamScores[0] >= TeamScores[1], true );
			}
			else if( m_quarterIndex >= 3 )	//	End of last or overtime quarter
			{
				MelriLor.Core.Log.Debug( "Ending Q" + m_quarterIndex );
				if( m_quarterIndex % 2 == 1 )
				{
					if(	m_teamScores[ 0 ] == m_teamScores[ 1 ] )	//	No winner this period...
					{
						QueueState( MatchState.OvertimeStartQuarter );	//	...continue by looping round to the 1st OT quarter again.
						MatchCallout.PlayCallout( "Match_Callout_ScoresTied" );
					}
					else
					{
						QueueState( MatchState.EndOfGameSwipe );
						MatchSoundManager.Instance.FadeOutAudio();
					}
				}
				else
					QueueState( MatchState.OvertimeStartQuarter );
			}
			else
				QueueState( MatchState.StartOfQuarter );
			break;

			case MatchState.Debrief:
			// Only sets the flag; TickState waits for audio and then launches the post-match flow.
			m_debriefPushPending = true;
			break;

			case MatchState.StartOfQuarter:
			// Only reached from quarters 0 and 2, so the new index is 1 or 3, which picks the
			// second- or fourth-quarter callout.
			DoStartQuarter( m_quarterIndex + 1 );
			QueueState( MatchState.ChoosePlay );
			MatchCallout.PlayCallout( m_quarterIndex == 1 ? "Match_Callout_SecondQuarter" : "Match_Callout_FourthQuarter" );
			break;

			case MatchState.ChoosePlay:
			NufManagerMatch.Instance.ContextualNufNewPlayBegins();
			this.TheField.HideBall();
			// The previous team comes from the last resolution and the current one from the
			// direction, so a change between them marks a turnover.
			m_previousChoosingTeam = SelectionManager.MostRecentPlayResolution.PossessionTeam;
			m_currentChoosingTeam = GetPossessionTeamIndex();

			MatchSkillManager.Instance.ResetAllSkillActivations();

			float distanceToFirstDown = GetDistanceToFirstDown();
			float distanceToGoal = this.GetDistanceToGoal();

			// During autoplay, the user's AI profile can stop it on a turnover or a fourth down,
			// before any cards are shown.
			if( this.m_autoPlayRestOfMatch )
			{
				var profile = AppManager.User.MyAiControlValues;

				// if remaining autoplaying of this match should disabled on turnover...
				if( WasPreviousPlayTurnover() && profile.DisableAutoplayOnTurnover )
				{
					SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
				}

				if( m_downsCount >= 4 && profile.DisableAutoplayOn4thDown )
				{
					SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
				}
			}

			m_displayedDistanceToFirstDown = distanceToFirstDown; //raw float - input to selecton logic;
			// When the first-down distance rounds to the goal distance, -1 is shown and the
			// first-down line is disabled. Example: direction +1 at +45 with the line clamped to
			// 50 gives 5 and 5.
			int iDistance = Mathf.RoundToInt(distanceToFirstDown);
			if(iDistance == Mathf.RoundToInt(distanceToGoal))
			{
				this.MatchElements.SetDownsInfo(m_downsCount, -1);
				m_displayedDistanceToFirstDown = -1; // to disable first down line
			}
			else
				this.MatchElements.SetDownsInfo(m_downsCount, iDistance);

			this.SelectionManager.SetVisible( true );
			// The selection UI switches mode depending on whether the user has the ball.
			this.SelectionManager.SetSelectionMode( m_currentDirection > 0 );

			if( m_currentDirection > 0 )
				SelectionManager.Reset( m_currentDirection, false );
			else
				SelectionManager.Reset( m_currentDirection, false );
			break;

			case MatchState.ResolvePlay:
			// On entry, the resolved play is counted, the downs display is cleared and formations
			// are hidden, with a morale update queued for later.
			AppManager.CurrentMatchMeta.IncrementPlayCounter();
			this.MatchElements.ClearDownsInfo();

			HideFormationsAndQueueMorale();

			// A kicking play with negative yardage is animated along the ground like a scrimmage
			// play instead of as a kicked ball.
			bool kickingResult = CFUtilities.IsKickingPlay( SelectionManager.MostRecentPlayResolution.PlayStyle );
			if( kickingResult && SelectionManager.MostRecentPlayResolution.Yardage < 0f )
				kickingResult = false;
			SetFieldAnimType( kickingResult ? FieldAnimType.KickedBall : FieldAnimType.ScrimmageLine );
			
			float timeTaken = SelectionManager.MostRecentPlayResolution.TimeTaken;
			// Kicks may travel to ±70 before the clamp, other plays to ±53; SetFieldPosition later
			// compresses anything past the goal line.
			AddYardsAndAnimate( SelectionManager.MostRecentPlayResolution.Yardage, timeTaken, SelectionManager.MostRecentPlayResolution.RealTimeTaken, kickingResult ? 70f : 53f );
			SelectionManager.TriggerAudioForFieldMovement();

			// True when the target lies on the half the possessing team attacks; used below to
			// split end-zone critical failures.
			bool kickingPlay = m_targetFieldPosition > 0 == m_currentDirection > 0;

			// Both waits are set before queuing, so the next state starts only after the UI is
			// offscreen and any highlight has ended.
			WaitSelectionManagerToGoOffscreenBeforeNextStateChange();

			if( m_highlightSequenceActive )
				WaitForHighlightSequenceToFinishBeforeNextStateChange();

			// Branches in order: punt, field goal or one-point kick, critical failure, reaching
			// either end zone, then a normal downs check.
			if( SelectionManager.GetCurrentMatchPlayInstance().MyPlayInstance.Definition.Category == AthleteStyle.Punt )
			{
				QueueState( MatchState.Punt, true );
				MatchCallout.PlayCallout( "Match_Callout_Punt", true, MatchCallout.AutoColor.AlwaysUser );
			}
			else if( this.SelectionManager.GetCurrentMatchPlayInstance().IsFieldGoalOrOnePointKick() )
			{
				if( this.SelectionManager.WasMostRecentResolutionAnyKindOfSuccess() )
				{
					QueueState( MatchState.FieldGoalScored );
				}
				else
				{
					// same as standard/interception sequence
					if( CheckOvertimePossessionChange() )
						break;
					
					// A missed field goal gives the ball to the other side with a fresh set of
					// downs.
					QueueState( MatchState.FirstDown, true );
				}
			}
			else if( this.SelectionManager.MostRecentPlayResolution.TheResult == PlayResult.CriticalFailure )
			{
				if( CheckOvertimePossessionChange() )
					break;
				
				// A critical failure ending past a goal line is a touchback with a flip if it is
				// the end zone being attacked, and a safety otherwise.
				if( Mathf.Abs( m_targetFieldPosition ) >= 50.0f )
				{
					if( kickingPlay == true )
					{
						QueueState( MatchState.ResolveTouchback, true );
					}
					else
					{
						//	If a critical failure is not a kickoff yet ends up in the very back end zone, then it's a safety.
						QueueState( MatchState.SafetyScored );
					}
				}
				else
				{
					// Any other critical failure is a turnover, shown as an interception or
					// fumble.
					QueueState( MatchState.InterceptOrFumble, true );
				}
			}
			else if( Mathf.Abs( this.m_targetFieldPosition ) >= 50.0f )
			{
				//	Note that a regular play leading to a new kickoff case is handled in DoKickOff.
				if( m_targetFieldPosition > 0 == m_currentDirection > 0 )
					QueueState( MatchState.TouchdownScored );
				else
					QueueState( MatchState.SafetyScored );
			}
			else
				this.QueueState( MatchState.PostPlayDownsCheck );

			PushStatsToTeams(); //in case our context has changed ( ex: OT )

			break;

			case MatchState.ChooseConversionPlay:
			NufManagerMatch.Instance.ContextualNufNewPlayBegins();
			// The conversion snaps the ball to ±47, so 3 yards is the distance to cover.
			this.m_displayedDistanceToFirstDown = 3;
			SetUpForConversion( false );
			MatchSkillManager.Instance.ResetAllSkillActivations();
			// Leaves the squadron unset so the next ChangeToSpecialTeamsPlay counts as a change
			// and calls SetUpForConversion.
			this.m_currentSquadronState = SquadronState.MAX;	//	Not the ideal place to put this, but this bit of the code triggers for both user and opponent scoring.
			this.SelectionManager.SetVisible( true );
			this.SelectionManager.SetSelectionMode( m_currentDirection > 0 );
			this.SelectionManager.Reset( m_currentDirection, true );

			this.MatchElements.ExtraPointDownsInfo();

			break;

			case MatchState.ResolveConversionPlay:
			this.MatchElements.ClearDownsInfo();

			HideFormationsAndQueueMorale();

			bool kickingResultConv = CFUtilities.IsKickingPlay( SelectionManager.MostRecentPlayResolution.PlayStyle );
			if( kickingResultConv && SelectionManager.MostRecentPlayResolution.Yardage < 0f )
				kickingResultConv = false;
			SetFieldAnimType( kickingResultConv ? FieldAnimType.KickedBall : FieldAnimType.ScrimmageLine );
			AddYardsAndAnimate( SelectionManager.MostRecentPlayResolution.Yardage, SelectionManager.MostRecentPlayResolution.TimeTaken, SelectionManager.MostRecentPlayResolution.RealTimeTaken, kickingResultConv ? 70f : 53f );
			SelectionManager.TriggerAudioForFieldMovement();

			WaitSelectionManagerToGoOffscreenBeforeNextStateChange();
			if( m_highlightSequenceActive )
				WaitForHighlightSequenceToFinishBeforeNextStateChange();
			
			// Three yards takes the ball from the 47 snap to the goal line.
			if( this.SelectionManager.WasMostRecentResolutionAnyKindOfSuccess() && this.SelectionManager.MostRecentPlayResolution.Yardage >= 3 )	//	Play can also result in a turnover on downs etc.
			{
				if( this.SelectionManager.GetCurrentMatchPlayInstance().IsFieldGoalOrOnePointKick() )
				{
					QueueState( MatchState.OnePointConversionScored );
				}
				else
				{
					QueueState( MatchState.TwoPointConversionScored );
				}
			}
			else
			{
				// The drums are positive when the opponent had the ball, that is, when the user's
				// defence stopped the conversion.
				DrumLineAuto( m_currentDirection < 0, true );
				MatchCallout.PlayCallout( "Match_Callout_FailedConversion", true, MatchCallout.AutoColor.DefenseTeam );
				this.QueueKickoffUnlessEndOfHalf();
			}

			PushStatsToTeams(); //in case our context has changed ( ex: OT )
			break;

			case MatchState.TouchdownScored:
			// The next state is queued before AwardPoints so that PushStatsToTeams inside
			// AwardPoints does not find a scoring state queued and records the play.
			if( NufManagerMatch.Instance.ShouldEndMatchOnPointsScored() )
				QueueState( MatchState.DoEndOfQuarter );
			else
				QueueState( MatchState.ChooseConversionPlay );
			AwardPoints( 6 );
			DrumLineAuto( m_currentDirection > 0, true );
			this.PlayPrefabCalloutUnlessHighlightShown( MatchCallout.PrefabCallouts.Touchdown );

			if( AppManager.User.MyAiControlValues.DisableAutoplayOnTouchdown )
			{
				SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
			}
			break;

			case MatchState.SafetyScored:
			// The points go to the team without possession, and the play is recorded with 0 points
			// for the offense.
			AwardPoints( 2, true );	//	'Having' the ball on the endzone actually goes towards the opponent.
			DrumLineAuto( m_currentDirection < 0, true );
			MatchCallout.PlayCallout( "Match_Callout_Safety", false, MatchCallout.AutoColor.DefenseTeam );
			
			QueueKickoffUnlessEndOfHalf();
			break;

			case MatchState.FieldGoalScored:
			AwardPoints( 3 );
			DrumLineAuto( m_currentDirection > 0, true );
			this.PlayPrefabCalloutUnlessHighlightShown( MatchCallout.PrefabCallouts.FieldGoal );
			
			QueueKickoffUnlessEndOfHalf();
			break;

			case MatchState.OnePointConversionScored:
			AwardPoints( 1 );
			DrumLineAuto( m_currentDirection > 0, true );
			MatchCallout.PlayCallout( "Match_Callout_OnePoint", false, MatchCallout.AutoColor.OffenseTeam );
			
			QueueKickoffUnlessEndOfHalf();
			break;

			case MatchState.TwoPointConversionScored:
			AwardPoints( 2 );
			DrumLineAuto( m_currentDirection > 0, true );
			MatchCallout.PlayCallout( "Match_Callout_TwoPoints", false, MatchCallout.AutoColor.OffenseTeam );
			
			QueueKickoffUnlessEndOfHalf();
			break;

			case MatchState.PointsScoredNewKickoff:
			// The team still holding possession kicks off in its current direction: the scorer
			// after points, or the conceding team after a safety.
			QueueState( MatchState.Kickoff );
			SetUpForKickoff( m_currentDirection );
			MatchCallout.PlayCallout( "Match_Callout_NewKickoff", true, MatchCallout.AutoColor.OffenseTeam );
			break;

			case MatchState.PostPlayDownsCheck:	//	This calculates whether it's a regular turnover or not.
			if( m_currentFieldPosition > this.m_firstDownLine == m_currentDirection > 0 )	//	Firstdown
			{
				DrumLineAuto( m_currentDirection > 0, false );
				SetState( MatchState.FirstDown );
			}
			else
			{
				// Failing on fourth down hands the ball over; otherwise the down increases, and
				// either the quarter ends or the next play is chosen, both in this same frame.
				if( m_downsCount == 4 )	//	Turnover on downs
					SetState( MatchState.HandoverOnFourth );
				else
				{
					m_downsCount++;
					SetState( ShouldEndQuarter() ? MatchState.DoEndOfQuarter : MatchState.ChoosePlay );
				}
			}
			break;

			case MatchState.Punt:
			// Punt was queued with a flip, so the receiving team already has possession when
			// KickReceived runs.
			SetState( MatchState.KickReceived );
			break;

			case MatchState.HandoverOnFourth:
			DrumLineAuto( m_currentDirection < 0, false );
			// Direction has not flipped yet, so the drums are positive when the opponent was the
			// team that failed.
			MatchCallout.PlayCallout( "Match_Callout_Handover", false, MatchCallout.AutoColor.OffenseTeam );
			
			if( CheckOvertimePossessionChange() )
				break;
			
			// The flip is queued with FirstDown so the new offense gets a fresh set of downs at
			// the current spot.
			QueueState( MatchState.FirstDown, true );

			break;

			case MatchState.OvertimeStartQuarter:
			// Each overtime quarter starts on first down.
			this.m_downsCount = 1;
			DoStartOvertimeQuarter( m_quarterIndex + 1 );
			QueueState( MatchState.ChoosePlay );

			// An even index starts a new overtime period. The first period resets morale; later
			// periods move 2.5 dice points toward the user and reset dice pools. Example: base 50
			// and 50 become 52.5 and 47.5 at index 6.
			if( m_quarterIndex % 2 == 0 )
			{
				if( m_quarterIndex==4 )
				{
					SelectionManager.CheckResetMorale();	//	Overtime (start of first overtime quarter) only
					this.m_moraleUpdateQueued = false;
				}
				else
				{
					this.m_userDiceAverage += 2.5f;
					this.m_opponentDiceAverage -= 2.5f;
					SelectionManager.ResetDicePools( 6 );
				}

				MatchCallout.PlayCalloutRaw( AppManager.DatabaseManager.LanguageDatabase.Translate("Match_Callout_OvertimePeriod") + " " + GetOvertimePeriod() );
			}
			break;

			case MatchState.HalfTimeSwipe:
			// The cover transition blocks TickState, so StartOfHalf runs only after the swipe
			// finishes.
			this.MatchIntro.CoverThenUncover();
			QueueState( MatchState.StartOfHalf );
			break;

			case MatchState.EndOfGameSwipe:
			// EndOfGameSwipe is one of the states that force a time scale of 1.
			RecheckMatchTimeScale();
			DrumLineAuto( TeamScores[0] >= TeamScores[1], true );
			MatchCallout.PlayCallout( "Match_Callout_GameOver" );
			break;
		}

		// Runs after every real state change, so entry actions and nested changes can each trigger
		// NUF content.
		NufManagerMatch.Instance.CheckNufTrigger();
	}

	private void ResetDownsCount()
	{
		m_downsCount = 1;
		this.m_firstDownLine = this.m_currentFieldPosition + this.m_currentDirectionFloat * 10;
		if( Mathf.Abs( this.m_firstDownLine ) < 50f )
			this.TheField.SetFirstDownLine( this.m_firstDownLine );
		else
		{
			m_firstDownLine = this.m_currentDirectionFloat * 50f;
			this.TheField.HideFirstDownLine();
		}
	}

	void PlayCalloutUnlessHighlightShown( string calloutKey, bool suppressIfAutoPlay=false )
	{
		// When the play has its own highlight clip, the callout is skipped.
		if( null == SelectionManager.MostRecentPlayResolution.HighlightSequence )
			MatchCallout.PlayCallout( calloutKey, suppressIfAutoPlay, MatchCallout.AutoColor.AlwaysUser );
	}

	void PlayPrefabCalloutUnlessHighlightShown( MatchCallout.PrefabCallouts whichOne, bool suppressIfAutoPlay=false )
	{
		// Same rule as PlayCalloutUnlessHighlightShown, for prefab callouts.
		if( null == SelectionManager.MostRecentPlayResolution.HighlightSequence )
			MatchCallout.PlayPrefabCallout( whichOne, suppressIfAutoPlay );
	}

	private void SetFieldAnimType( FieldAnimType theType )
	{
		m_fieldAnimType = theType;
		// Each switch to KickedBall arms the one-time kick effect for the next tween.
		if( theType == FieldAnimType.KickedBall )
			KickEffectPending = true;
	}
	
	/// <summary>
	/// In overtime a change of possession ends the quarter at once; callers stop their own handling
	/// when this returns true.
	/// </summary>
	bool CheckOvertimePossessionChange()
	{
		if( m_quarterIndex >= 4 )
		{
			//	Skip first down flow - set up for kickoff
			QueueEndOfQuarter();
			return true;
		}
		return false;
	}

	//	End flow generally, but before that if a point has been scored we kick off
	void QueueKickoffUnlessEndOfHalf()
	{
		// In overtime the quarter always ends after points are scored.
		if( m_quarterIndex >= 4 )
		{
			//	Skip first down flow - set up for kickoff
			QueueEndOfQuarter();
			return;
		}
		else if( ShouldEndQuarter() && m_quarterIndex % 2 == 1 )
		{
			//	Skip first down flow - set up for kickoff
			QueueEndOfQuarter();
			return;
		}
		else
		{
			// Special-teams UI is turned on before the new kickoff state is queued.
			MatchElements.SetSpecialTeamsActive( true );
			QueueState( MatchState.PointsScoredNewKickoff );
		}
	}

	void QueueEndOfQuarter()
	{
		// Quarters 1, 3 and overtime enter DoEndOfQuarter in the same frame. Quarters 0 and 2
		// queue it, so it waits for animations.
		if( m_quarterIndex % 2 == 1 || m_quarterIndex >= 4 )
		{
			SetState( MatchState.DoEndOfQuarter );
		}
		else
		{
			QueueState( MatchState.DoEndOfQuarter );
		}
	}

	public void HideFormationsAndQueueMorale()
	{
		this.SelectionManager.HideFormations();
		// The morale update runs on a later frame, from TickState.
		QueueMoraleUpdate();
	}

	/// <summary>
	/// Setting the flag also makes ResolvePlay wait for the clip before its next state. The field
	/// view is used only while the user is on offense.
	/// </summary>
	public void StartHighlightSequence()
	{
		Log.Debug( "Start Highlight Sequence" );
		m_highlightSequenceActive = true;
		RecheckMatchTimeScale();

		HighlightSequenceDefinition sequenceDef = SelectionManager.MostRecentPlayResolution.HighlightSequence;
		bool useFieldView = m_currentSquadronState == SquadronState.UserOnOffense;
		HighlightManager.Instance.PlaySequence( sequenceDef, useFieldView );
		MatchSoundManager.PlaySound( MatchSoundManager.MatchSound.StartOfHighlight );
	}

	void FinishHighlightSequence()
	{
		Log.Debug( "Finish Highlight Sequence" );
		// Time scale is rechecked after clearing the flag, so the highlight speed no longer
		// applies.
		m_highlightSequenceActive = false;
		RecheckMatchTimeScale();
		HighlightManager.Instance.StopSequence();
	}

	/// <summary>
	/// True when no sequence is active, otherwise true once HighlightManager stops playing.
	/// </summary>
	bool IsHighlightSequenceComplete(){ return m_highlightSequenceActive ? !HighlightManager.Instance.IsPlaying : true; }

	public bool IsUserTeam( int teamIndex ) { return teamIndex == 0; }

	public bool WasPreviousPlayTurnover()
	{
		// An unknown team on either side, such as after a kickoff, counts as no turnover.
		if( m_currentChoosingTeam < 0 || m_previousChoosingTeam < 0 )
			return false;
		return m_currentChoosingTeam != m_previousChoosingTeam;
	}
	
	public bool IsFirstPlayOfPossession()
	{
		// An unknown team on either side counts as a fresh possession.
		if( m_currentChoosingTeam < 0 || m_previousChoosingTeam < 0 )
			return true;
		return m_currentChoosingTeam != m_previousChoosingTeam;
	}

	public bool IsUserAllowedToOpenAthleteDetailsPopup()
	{
		// Also refused while the selection manager is not at rest, and in any state other than the
		// two choosing states.
		if( !PlaySelectionSubManager.Instance.IsAtRest() )
			return false;

		if( CurrentMatchState==MatchState.ChoosePlay || CurrentMatchState == MatchState.ChooseConversionPlay )
			return SelectionManager.IsUserAllowedToOpenAthleteDetailsPopup();

		return false;
	}

	public int GetPossessionTeamIndex()
	{
		// Returns -1 while direction is still 0, before StartOfGame sets it.
		if( m_currentDirection > 0 )
			return 0;
		else if( m_currentDirection < 0 )
			return 1;
		return -1;
	}

	public int GetOffensiveTeamIndex()
	{
		// Returns -1 while either side is kicking or no squadron is set.
		if( m_currentSquadronState == SquadronState.UserOnOffense )
			return 0;
		else if( m_currentSquadronState == SquadronState.OpponentOnOffense )
			return 1;
		return -1;
	}

	//	Match time and quarter.
	public float GetSecondsElapsed()
	{
		// Example: index 2 with 300 s left gives 900 × 2 + 600 = 2400 s.
		return this.QuarterDurationMatchTime * m_quarterIndex + (QuarterDurationMatchTime - m_matchTimeLeftInQuarter);
	}

	public float GetSecondsRemaining()
	{
		return this.NumMatchTimeSeconds - this.GetSecondsElapsed();
	}

	public float GetSecondsRemainingInHalf()
	{
		// Overtime has no half clock, so 0 is returned.
		if( m_quarterIndex > 3 )
			return 0;
		// 3 minutes left at q1, 12 minutes is left in half
		if( m_quarterIndex == 0 )
			return QuarterDurationMatchTime + m_matchTimeLeftInQuarter;
		// 2 minutes left at q2, 2 minutes is left in half
		// 3 minutes left at q3, 12 minutes is left in half
		if( m_quarterIndex == 2 )
			return QuarterDurationMatchTime + m_matchTimeLeftInQuarter;
		// 2 minutes left at q4, 2 minutes is left in half
		return m_matchTimeLeftInQuarter;
	}

	public MatchAthlete GetActiveMatchAthleteByPosition( AthletePosition thePosition )
	{
		// Offensive positions come from the team on offense and defensive ones from the other
		// team; during kicking formations there is no offense, so null is returned.
		bool position = CFUtilities.IsOffensivePosition( thePosition );
		int teamThatShouldHave = GetOffensiveTeamIndex();
		if( teamThatShouldHave < 0 )
			return null;

		int theTeam = position ? teamThatShouldHave : (1-teamThatShouldHave);

		return TheTeams[ theTeam ].GetMatchAthleteByPosition( thePosition );
	}

	//	Field position \ state.
	public float GetDistanceToUprights()
	{
		// Ten yards past the goal distance. Example: direction +1 at +30 gives 20 to the goal and
		// 30 to the uprights.
		float distanceFromEndzone = 50f - m_currentFieldPosition * m_currentDirectionFloat;
		return 10f + distanceFromEndzone;
	}

	public float GetDistanceToGoal()
	{
		return 50f - m_currentFieldPosition * m_currentDirectionFloat;
	}

	public float GetDistanceToFirstDown()
	{
		// Rounded to hundredths, so 3.456 becomes 3.46.
		float distanceToFirstDown = (this.m_firstDownLine - m_currentFieldPosition) * m_currentDirectionFloat;
		return Mathf.Round(distanceToFirstDown * 100f) * 0.01f;
	}

	public void ReduceCooldowns()
	{
		ReduceCooldowns( false );
	}

	public void ReduceCooldowns( bool toZero )
	{
		// Both teams are reduced, whichever side has the ball.
		TheTeams[0].ReduceCooldowns( toZero );
		TheTeams[1].ReduceCooldowns( toZero );
	}

	/// <summary>
	/// Picks the squadron from direction and whether this is a kicking play. A real change during
	/// ChooseConversionPlay also re-snaps the ball to the conversion spot.
	/// </summary>
	public void ChangeToSpecialTeamsPlay( bool isKickingPlay )
	{
		SquadronState state;
		if( isKickingPlay )
		{
			state = m_currentDirection > 0 ? SquadronState.UserKicking : SquadronState.OpponentKicking;
		}
		else
		{
			state = m_currentDirection > 0 ? SquadronState.UserOnOffense : SquadronState.OpponentOnOffense;
		}

		bool changed = SetSquadronState( state );

		if( changed && m_currentMatchState == MatchState.ChooseConversionPlay )
		{
			SetUpForConversion( isKickingPlay );
		}
	}

	private bool SetSquadronState( SquadronState newState )
	{
		// An unchanged state returns false, so the cards are not reassigned.
		if( m_currentSquadronState == newState )
			return false;

		m_currentSquadronState = newState;

		//	Assigns athletes to the card positions with left to right order according to the squadron.
		switch( m_currentSquadronState )
		{
			case SquadronState.UserKicking:
			SetTeamToSquadron( 0, true, true );	//	User kicking, offense
			SetTeamToSquadron( 1, false, true );//	Opponent defense
			break;

			case SquadronState.OpponentKicking:
			SetTeamToSquadron( 0, false, true );//	User defense
			SetTeamToSquadron( 1, true, true );	//	Opponent kicking, offense
			break;

			case SquadronState.UserOnOffense:
			SetTeamToSquadron( 0, true, false );	//	Yes possession, no kicking
			SetTeamToSquadron( 1, false, false );
			break;

			case SquadronState.OpponentOnOffense:
			SetTeamToSquadron( 0, false, false );
			SetTeamToSquadron( 1, true, false );
			break;
		}

		return true;
	}

	void SetTeamToSquadron( int teamIndex, bool hasPossession, bool isKicking )
	{
		// When isKicking is true, the five cards are left as they are.
		for( int xIndex = 0; xIndex < 5; xIndex++ )	//	xIndex represents positions from 0 to 4 aka from left to right width-wise
		{
			MatchAthleteCard card = this.MatchElements.GetMatchAthleteCard( teamIndex, xIndex );

			if( !isKicking ) {
				MatchAthlete selectedAthlete = TheTeams[teamIndex].GetMatchAthleteByPosition( GetPositionByHorizontalLayout( xIndex, hasPossession ) );
				card.SetToMatchAthlete( selectedAthlete );
			};
		}
	}

	AthletePosition GetPositionByHorizontalLayout( int layoutIndex, bool hasPossession )
	{
		// Slots 0–4 map left to right: QB/MLB, RB/OLB, WR/CB, TE/S, then C/DT for index 4 and
		// anything higher.
		switch( layoutIndex )
		{
			case 0:
			return hasPossession ? AthletePosition.QB : AthletePosition.MLB;
			case 1:
			return hasPossession ? AthletePosition.RB : AthletePosition.OLB;
			case 2:
			return hasPossession ? AthletePosition.WR : AthletePosition.CB;
			case 3:
			return hasPossession ? AthletePosition.TE : AthletePosition.S;
			default:
			return hasPossession ? AthletePosition.C : AthletePosition.DT;
		}
	}
	
	private float MatchTimeToRealTime( float matchTime )
	{
		// With the defaults, 900 match seconds become 15 real seconds.
		return matchTime / NumMatchTimeSeconds * NumRealTimeSeconds;
	}

	private float RealTimeToMatchTime( float realTime )
	{
		return realTime / NumRealTimeSeconds * NumMatchTimeSeconds;
	}

	private void DoStartQuarter( int quarterIndex )
	{
		m_quarterIndex = quarterIndex;
		// The UI shows quarters 1-based.
		MatchElements.SetQuarterIndex( m_quarterIndex + 1 );

		SetQuarterMatchTimeRemaining( QuarterDurationMatchTime );

		if( AppManager.User.MyAiControlValues.DisableAutoplayOnNewQuarter )
		{
			SkipRestOfMatchFunctionality.InstantTurnOffSkipRestOfMatchStatic();
		}
	}

	private void SetQuarterMatchTimeRemaining( float timeRemaining )
	{
		m_matchTimeLeftInQuarter = timeRemaining;
		MatchElements.SetSecondsRemaining( timeRemaining );

		// Only the last 60 seconds of each half flash; in overtime the index is 4 or more, so the
		// clock never flashes.
		if( (m_quarterIndex == 1 || m_quarterIndex == 3) && m_matchTimeLeftInQuarter < 60 )
		{
			this.MatchElements.SetTimeLeftFlashing( true );
		}
		else
			this.MatchElements.SetTimeLeftFlashing( false );
	}

	public int GetOvertimePeriod()
	{
		// Integer division pairs overtime quarters: indices 4 and 5 are period 1, and 6 and 7 are
		// period 2.
		return 1 + (QuarterIndex - 4) / 2;
	}

	private void DoStartOvertimeQuarter( int quarterIndex )
	{
		m_quarterIndex = quarterIndex;
		if( m_quarterIndex==4 )
			m_overtimeFirstPossessionTeam = UnityEngine.Random.Range(0,2);
		MatchElements.SetQuarterIndex( m_quarterIndex + 1 );
		MatchElements.SetOvertimePeriod( GetOvertimePeriod() );
		SetQuarterMatchTimeRemaining( -1 );
		// Possession alternates between the two quarters of a period.
		SetDirectionByTeamIndex( m_quarterIndex % 2==0 ? m_overtimeFirstPossessionTeam : 1-m_overtimeFirstPossessionTeam );

		// Each overtime possession starts 25 yards from the goal it attacks.
		SnapFieldPosition( 25.0f * m_currentDirectionFloat );
		ResetDownsCount();
	}
	
	private void SnapFieldPosition( float newPosition )
	{
		// Any running tween is stopped, and start and target both become the new position.
		m_fieldAnimActive = false;
		SetFieldPosition( newPosition );
		m_targetFieldPosition = newPosition;
	}

	private void SetFieldPosition( float newPosition )
	{
		if( Mathf.Abs( newPosition ) > 50.0f )
		{
			// Positions past a goal line are compressed so the view never goes beyond ±60.
			// Example: 65 is 15 past, proportion 0.5, giving 0.5 × 10 + 0.5 × 15 = 12.5, so 62.5;
			// at 80 or more the result is 60.
			float vestCoord = Mathf.Abs( newPosition ) - 50f;	//	Distance past the goal line.
			float proportionPastEndzone = Mathf.Min( vestCoord / 30f, 1.0f );
			float proportionInEndzone = 1.0f - proportionPastEndzone;

			float positionOfCoordBeingOverTheEndzoneProportionPastEndzone = proportionPastEndzone * 10.0f + proportionInEndzone * vestCoord;
			m_currentFieldPosition = Mathf.Sign( newPosition ) * ( 50 + positionOfCoordBeingOverTheEndzoneProportionPastEndzone );
		}
		else
		{
			m_currentFieldPosition = newPosition;
		}

		TheField.SetFieldPosition( m_currentFieldPosition );
		// Only scrimmage-line tweens drag the line along; kicked balls set it on landing.
		if( m_fieldAnimType == FieldAnimType.ScrimmageLine )
		{
			TheField.SetScrimmageLine( m_currentFieldPosition );
		}
	}

	private void AnimateToFieldPosition( float newPosition, float matchTime )
	{
		// Real duration is derived from match time at the configured ratio.
		AnimateToFieldPosition( newPosition, matchTime, MatchTimeToRealTime( matchTime ) );
	}

	private void AnimateToFieldPosition( float newPosition, float matchTime, float realTime )
	{
		// Records where the tween and the clock start; UpdateFieldAnimPosition counts the clock
		// down in proportion to tween progress.
		m_fieldAnimStartPos = m_currentFieldPosition;
		m_targetFieldPosition = newPosition;
		m_fieldAnimDifference = newPosition - m_currentFieldPosition;
		m_fieldAnimRealTimer = 0f;
		m_fieldAnimRealPeriod = realTime;
		m_fieldAnimActive = true;
		m_fieldAnimMatchTimeSubtract = matchTime;
		m_fieldAnimMatchTimeStart = m_matchTimeLeftInQuarter;

		if( CurrentMatchState != MatchState.ResolveTouchback )
		{
			// The gleam appears only for scrimmage moves of 5 yards or more that are not critical
			// failures and not touchbacks.
			if( Mathf.Abs( m_fieldAnimDifference ) >= 5f && m_fieldAnimType == FieldAnimType.ScrimmageLine && SelectionManager.MostRecentPlayResolution.TheResult != PlayResult.CriticalFailure )
			{
				this.TheField.SetGleamActive( true );
			}
		}
	}

	private void UpdateFieldAnimPosition( float deltaRealTime )
	{
		// Advances the tween with the pausable delta; reaching the period ends it and fires the
		// NUF field-movement event once.
		m_fieldAnimRealTimer += deltaRealTime;
		float proportion = m_fieldAnimRealTimer / m_fieldAnimRealPeriod;
		if( proportion >= 1f )
		{
			proportion = 1f;
			m_fieldAnimActive = false;

			NufManagerMatch.Instance.CheckNufTrigger( NufScriptMatch.MatchNufSpecialEvent.FieldMovementComplete );
		}

		//	(Factor of 0.5 is because we only care about the descending side of a 2Pi period.)
		//	(Adding Pi is because we want it to start going descending.)
		//	(Note that we want the final position based on the argument 2Pi - which equals Pi when we have added Pi.)
		//	(Finally, the +1 and *0.5 are to shift/scale the output of the cos function to fit into the range 0..1.)
		float tweenValue = (Mathf.Cos( 1 * Mathf.PI + Mathf.PI * proportion ) + 1f) * 0.5f;

		//	This is the difference where the value gets tweened up towards m_fieldAnimDifference.
		float difference = this.m_fieldAnimDifference * tweenValue;
		// The clock falls linearly while the position eases: with 300 s left and 40 s to remove,
		// half way the clock shows 280. Overtime clocks are left alone.
		float newPosition = this.m_fieldAnimStartPos + difference;

		// Countdown
		if( m_fieldAnimMatchTimeSubtract != 0 && !IsOvertime )
			SetQuarterMatchTimeRemaining( Mathf.Max( 0f, m_fieldAnimMatchTimeStart - proportion * m_fieldAnimMatchTimeSubtract ) );

		SetFieldPosition( newPosition );

		if( CurrentMatchState != MatchState.ResolveTouchback )
		{
			//	Show the yards on the right - it's an abs value because e.g. if you 'gain -2' yards, you've gained 2 yards.
			int absYardage = Mathf.RoundToInt( Mathf.Abs( difference ) );
			// Yardage text appears only for scrimmage moves of at least a yard. It counts up while
			// moving and gets a label at the end.
			if( Mathf.Abs( this.m_fieldAnimDifference ) >= 1 && m_fieldAnimType == FieldAnimType.ScrimmageLine )
			{
				if( this.m_fieldAnimActive )
				{
					this.TheField.YardageText.SetValue( absYardage, string.Empty );
				}
				else
				{
					TheField.SetGleamActive( false );
					// A move in the possession direction is a gain and the other way a loss.
					// Returns get their own label; critical failures, special teams and scoring
					// plays show only the number.
					string s = Mathf.Sign( m_fieldAnimDifference ) == m_currentDirection ? "Match_Yards_Gain" : "Match_Yards_Loss";
					if( this.CurrentMatchState == MatchState.ZeroDownRun || this.CurrentMatchState == MatchState.KickReceived ) {
						// pull and run or kickoff return
						s = "Match_Yards_Return";
					} else if( SelectionManager.MostRecentPlayResolution.TheResult == PlayResult.CriticalFailure || MatchElements.SpecialTeamsActive || SelectionManager.CurrentPlayResultsInPoints )
						s = string.Empty;
					
					if( !string.IsNullOrEmpty( s ) )
						s = AppManager.DatabaseManager.LanguageDatabase.Translate( s ).ToUpper();
					this.TheField.YardageText.SetValue( absYardage, s );
				}
			}
		}

		if( m_fieldAnimType == FieldAnimType.KickedBall )
		{
			if( m_fieldAnimActive )
			{
				float backAdvanceFactor;
				// A kickoff's ball follows the field position. Other kicks start 7 yards behind
				// and close that gap over the tween. Example: start 20, direction +1, difference
				// 40 gives 13 at the start and 60 at the end.
				if( m_currentMatchState == MatchState.Kickoff )
					backAdvanceFactor = newPosition;
				else
					backAdvanceFactor = m_fieldAnimStartPos - 7.0f*m_currentDirectionFloat + ( m_fieldAnimDifference + 7.0f*m_currentDirectionFloat ) * tweenValue;
				// Height is 0 at both ends and 1 half way.
				float height = Mathf.Sin( Mathf.PI * proportion );
				float rotationHorizontalMovement = Mathf.Atan2( PlaySelectionSubManager.Instance.KickHorizontalShiftAtApogee, m_fieldAnimDifference ) * Mathf.Rad2Deg;
				TheField.SetBallPosition( backAdvanceFactor, height, proportion, rotationHorizontalMovement );

				if( KickEffectPending )
				{
					KickEffectPending = false;
					TheField.ShowBallKickEffect();
				}
			}
			else
			{
				// On landing, a missed field goal tweens back to the start in 0.6 real seconds
				// without using clock. Any other kick sets the scrimmage line at the landing spot
				// if it is within 60.
				TheField.ShowBallLandEffect();

				//	If missed field goal then do 'missed field goal'
				if( SelectionManager.MostRecentPlayResolution.PlayStyle == AthleteStyle.FieldGoal && !SelectionManager.WasMostRecentResolutionAnyKindOfSuccess() )
				{
					MatchCallout.PlayCallout( "Match_Callout_MissedFieldGoal", true, MatchCallout.AutoColor.DefenseTeam );
					DrumLineAuto( m_currentDirection < 0, true );
					SetFieldAnimType( FieldAnimType.JustField );
					// Starting the return tween sets m_fieldAnimActive again, so TickState keeps
					// holding the queued state until it finishes.
					AnimateToFieldPosition( m_fieldAnimStartPos, 0f, 0.6f );
				}
				else if( Mathf.Abs( newPosition ) < 60 )
				{
					TheField.SetScrimmageLine( newPosition );
				}
			}
		}
	}

	private void AddYardsAndAnimate( float yardsToAdd, float matchTime, float realTime, float constrainToField )
	{
		// A positive constraint clamps the target and scales only the time above the base costs.
		// Example: at +40 with direction +1, 30 yards is clamped to 53, scale 13/30, so 40 s match
		// time becomes 10 + 30 × 0.433 = 23 s. A constraint of 0 disables clamping.
		float newPosition = m_currentFieldPosition + m_currentDirectionFloat * yardsToAdd;

		// Chop box, reduce time to match
		float finalMatchTime = matchTime;
		float finalRealTime = realTime;
		if( constrainToField > 0 && Mathf.Abs( newPosition ) > constrainToField )
		{
			newPosition = Mathf.Clamp( newPosition, -constrainToField, constrainToField );

			if( yardsToAdd != 0 )
			{
				float scale = Mathf.Abs( (newPosition - m_currentFieldPosition) / yardsToAdd );
				if( finalMatchTime >= PlayDurationMatchTimeBase )
					finalMatchTime = Mathf.Max( 0, this.PlayDurationMatchTimeBase + (finalMatchTime - PlayDurationMatchTimeBase) * scale );
				if( finalRealTime >= PlayDurationRealTimeBase )
					finalRealTime = Mathf.Max( 0, this.PlayDurationRealTimeBase + (finalRealTime - PlayDurationRealTimeBase) * scale );
			}
		}
		
		AnimateToFieldPosition( newPosition, finalMatchTime, finalRealTime );
	}

	void AddRandomYardageAndTime( float minYardage, float maxYardage, float constrainToField, AthleteStyle playCategory, bool consumeMatchTime )
	{
		// Get the base random value 0..1
		float random = UnityEngine.Random.value;
		// Uniform between min and max. Times come from the selection manager, and match time is
		// zero when consumeMatchTime is false.
		float yardage = minYardage + random * (maxYardage - minYardage);
		float time = consumeMatchTime ? this.SelectionManager.GetMatchTimeByStyleResultAndYardage( playCategory, yardage ) : 0f;
		float realTime = this.SelectionManager.GetRealTimeByStyleResultAndYardage( playCategory, yardage );
		AddYardsAndAnimate( yardage, time, realTime, constrainToField );
	}

	private void SetUpForKickoff( int kickDirection )
	{
		// Clears the last resolution so its result does not affect the kickoff.
		SelectionManager.ResetMostRecentPlayResolution();

		this.TheField.SetScrimmageLineVisible( true );
		this.TheField.HideFirstDownLine();
		
		this.SelectionManager.HideFormations();
		
		SetDirection( kickDirection);
		// The kicker starts 15 yards inside its own half.
		SnapFieldPosition( -15.0f * this.m_currentDirectionFloat );
		MatchElements.SetSpecialTeamsActive( true );
			
		this.TheField.YardageText.Hide();
	}

	private void DoKickoff( int kickDirection )
	{
		MatchSoundManager.PlaySound( MatchSoundManager.MatchSound.Kick );
		SelectionManager.RandomiseHorizontalShiftForKickoffOrPunt();

		SetFieldAnimType( FieldAnimType.KickedBall );
		// No clamp and no clock: from -15, a 45–74 yard kick lands between 30 and 59 yards ahead
		// in direction, so kicks of 65 yards or more go past the goal line and give a touchback.
		AddRandomYardageAndTime( 45f, 74f, 0, AthleteStyle.Punt, false );
	}

	private void SetDirectionByTeamIndex( int teamIndex )
	{
		// Team 0 attacks with +1 and team 1 with -1.
		SetDirection( teamIndex == 0 ? 1 : -1 );
	}

	private void SetDirection( int newDirection )
	{
		m_currentDirection = newDirection;
		// The field view is told about every direction change.
		TheField.SetPossessionDirection( m_currentDirection );
	}

	private string GetTeamName( bool theTeamWithPossession )
	{
		// Maps direction to a team, then to the other team when theTeamWithPossession is false.
		int directionInt = m_currentDirection > 0 ? 0 : 1;
		if( theTeamWithPossession == false )
			directionInt = 1 - directionInt;

		return directionInt == 0 ? "YOUR TEAM" : "OPPONENT";
	}
	
	private void AwardPoints( int numPoints )
	{
		AwardPoints( numPoints, false );
	}

	private void AwardPoints( int numPoints, bool awardToTeamWithoutPossession )
	{
		// Points go to the team in possession unless awardToTeamWithoutPossession flips it.
		// Example: direction -1 with the flag set gives index 0.
		int teamIndex = m_currentDirection > 0 ? 0 : 1;

		if( awardToTeamWithoutPossession )
			teamIndex = 1 - teamIndex;

		m_teamScores[ teamIndex ] += numPoints;

		Log.Debug( numPoints + " points awarded to " + teamIndex + " - total is now " + m_teamScores[teamIndex] );

		ShowScore( teamIndex, true );

		if( m_teamScores[1] > m_teamScores[0] )
			m_userEverLosing = true;

		// A safety records 0 for the offense's play, since the points went to the defence.
		SelectionManager.MostRecentPlayResolution.NumPointsScored = awardToTeamWithoutPossession ? 0 : numPoints;
		// Stored so a repeated scoring call can be spotted in debug display.
		m_mostRecentPointsScoredState = m_currentMatchState;
		
		// Pushing here means the scoring play is recorded with its points.
		PushStatsToTeams();
	}

	public void LetTeamsKnowPlayBegins()
	{
		// Both teams are told the play begins.
		TheTeams[0].PlayBegins();
		TheTeams[1].PlayBegins();
	}

	private void PushStatsToTeams()
	{
		// Defers while a scoring state is queued, and skips a resolution already recorded, so each
		// play is recorded once.
		if( IsScoringPlayQueued() )
			return;
		
		if( SelectionManager.MostRecentPlayResolution.HasBeenPushedToRecords )
			return;
		
		AppManager.AchievementManager.RecordMatchPlayRoll( SelectionManager.MostRecentPlayResolution.PlayStyle,
			SelectionManager.MostRecentPlayResolution.DefensiveStyle, 
			SelectionManager.MostRecentPlayResolution.PossessionTeam == 0, SelectionManager.MostRecentPlayResolution.TheResult,
			SelectionManager.MostRecentPlayResolution.FinalSuccessProp, SelectionManager.MostRecentPlayResolution.FinalCriticalProp, 
			SelectionManager.MostRecentPlayResolution.Yardage, SelectionManager.MostRecentPlayResolution.NumPointsScored, 
			m_downsCount );

		// Skill checks for dice and resolution run only for non-special-teams plays.
		if( !CFUtilities.IsSpecialTeamsPlay( SelectionManager.MostRecentPlayResolution.PlayStyle ) )
		{
			MatchSkillManager.Instance.CheckAndActivatePostPlaySkills( AthleteSkillConditionCheck.DiceRolled, 0 );
			MatchSkillManager.Instance.CheckAndActivatePostPlaySkills( AthleteSkillConditionCheck.PlayResolved, SelectionManager.MostRecentPlayResolution.NumPointsScored );
		}
		
		// Marked before the team updates, so a later call for the same resolution returns early.
		SelectionManager.MostRecentPlayResolution.HasBeenPushedToRecords = true;

		TheTeams[0].PostPlayUpdate();
		TheTeams[1].PostPlayUpdate();
	}

	private void ShowScore( int teamIndex, bool animate )
	{
		MatchElements.SetTeamScore( teamIndex, m_teamScores[ teamIndex ], animate );
	}

	private void SetUpForConversion( bool isKickingPlay )
	{
		this.TheField.SetScrimmageLineVisible( true );
		this.TheField.HideFirstDownLine();
		// The conversion spot is 3 yards from the attacked goal line.
		SnapFieldPosition( 47.0f * this.m_currentDirectionFloat );
	}

	private bool ShouldEndQuarter()
	{
		// The quarter ends only in regulation with the clock at zero or below.
		if( m_matchTimeLeftInQuarter > 0 )
			return false;
		if( m_quarterIndex >= 4 )		//	quarter index can be 4 = first OT, 5 = 2nd OT etc.
			return false;
		return true;
	}
	
	private System.Collections.IEnumerator LaunchPostMatchFlow()
	{
		// Scores and match end are recorded before any network request.
		AppManager.CurrentMatchMeta.SetScores( TeamScores[0], TeamScores[1] );
		AppManager.CurrentMatchMeta.EndMatch();
		AppManager.TrackingManager.Storage.IncrementInt( "a:le", 1 );
		AppManager.TrackingManager.SendLevelEnd();
		AppManager.InboxTipsManager.OnMatchEnded();
		AppManager.OffersManager.PostMatchUpdate();
		AppManager.AchievementManager.RecordEndMatch( m_quarterIndex >= 4, UserEverLosing );

		// In debug mode the scene changes immediately, without sending requests.
		if( !AppManager.Instance.DebugMode )
		{
			yield return StartCoroutine( SendDreamProgressRequests() );
			yield return StartCoroutine( SendResultRequest() );
		}
		else ChangeSceneButton.ButtonPressed();
	}

	private System.Collections.IEnumerator SendDreamProgressRequests()
	{
		MatchAthlete athlete;
		// Walks athletes until GetMatchAthlete returns null, sending each pending dream update one
		// after another.
		for( int i = 0; ( athlete = this.TheTeams[ 0 ].GetMatchAthlete( i ) ) != null; i++ )
		{
			if( athlete.DreamProgressionToPush > 0 )
			{
				CF.Online.AthleteUpdateDreamRequest request = new CF.Online.AthleteUpdateDreamRequest();
				yield return StartCoroutine( request.Run( new object[]{ athlete.MyAthleteInstance.Definition.Id, athlete.MyAthleteInstance.DreamProgressProportion } ) );
			}
		}
	}

	private System.Collections.IEnumerator SendResultRequest()
	{
		// Friendly matches post the score to chat and go straight to results without a server
		// submission.
		if( AppManager.CurrentMatchMeta.IsFriendlyOpponent )
		{
			// done locally for real time updates
			MatchMeta cmm = AppManager.CurrentMatchMeta;
			string score = string.Format( "{0} - {1}", cmm.UserScore, cmm.OpponentScore );
			AppManager.ChatManager.AddFriendlyMatchMessageToSelectedChannel( score, cmm.Opponent );
			StartCoroutine( GotoResultsScreen() );

			yield break;
		}

		CF.Online.AutoRetryRequestHandler request;
		switch( AppManager.CurrentMatchMeta.MatchType )
		{
			case MatchType.Knockout:
			request = new CF.Online.AutoRetryRequestHandler( new CF.Online.SubmitDailyBracketResultRequest() );
			break;
		case MatchType.Tournament:
			request = new CF.Online.AutoRetryRequestHandler( new CF.Online.SubmitTournamentMatchResultRequest() );
			break;
		default:
			request = new CF.Online.AutoRetryRequestHandler( new CF.Online.SubmitCampaignMatchResultRequest() );
			break;
		}
		// The results screen opens only when the request ends successfully.
		request.Configure( retryOnClientError: true, retryOnServerError: true, cancelOnClientError: true, cancelOnServerError: true,
			errorContext: ErrorContext.CreateRetryNoCancelError( "ErrorPopup_ResultPostError" ) );

		yield return StartCoroutine( request.Run() );
		if( request.IsSuccessful )
		{
			StartCoroutine( GotoResultsScreen() );
		}
	}

	private System.Collections.IEnumerator GotoResultsScreen()
	{
		// NUF step 2 advances NUF; otherwise a contextual update is pushed if one changed. Either
		// way the scene then changes.
		if( AppManager.User.NufStep == 2 )
		{
			CF.Online.AdvanceNufRequest request = new CF.Online.AdvanceNufRequest();
			yield return StartCoroutine(request.Run(new object[]{true}));
		}
		else if( NufManagerMatch.Instance.ContextualNufWasUpdated )
		{
			CF.Online.PushContextualNufRequest request = new CF.Online.PushContextualNufRequest();
			yield return StartCoroutine(request.Run());
		}
		
		ChangeSceneButton.ButtonPressed();
	}
	
	public bool DoesForfeitSuppressNuf()
	{
		// A negative user score is the forfeit marker written by ForfeitMatchPrivate.
		if( m_forfeitMatchQueued || TeamScores[0] < 0 )
			return true;
		return false;
	}

	public void ForfeitMatch()
	{
		// Only queues; TickState applies it during ChoosePlay once cards can be clicked.
		m_forfeitMatchQueued = true;
	}

	private void ForfeitMatchPrivate()
	{
		// Sets the forfeit scores, then jumps straight to the end swipe.
		TeamScores[0] = -1;
		TeamScores[1] = 0;
		SetState( MatchState.EndOfGameSwipe );
	}

	public void EndMatchDebug()
	{
		// Debug shortcut that ends the game at once with the current scores.
		SetState( MatchState.EndOfGameSwipe );
	}

	public void WinMatchDebug( int score=50 )
	{
		// Sets a win by the given score, then ends the game.
		TeamScores[0] = score;
		TeamScores[1] = 0;
		EndMatchDebug();
	}

	public void LoseMatchDebug()
	{
		// Sets a 0–50 loss, then ends the game.
		TeamScores[0] = 0;
		TeamScores[1] = 50;
		EndMatchDebug();
	}

	public void SkipRestOfMatch()
	{
		// Keeps the device awake while autoplaying; Debrief and CancelSkipRestOfMatch restore the
		// system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		m_autoPlayRestOfMatch = true;
		RecheckMatchTimeScale();
	}

	public void CancelSkipRestOfMatch()
	{
		// Only acts when autoplay is on, so the sleep setting is not reset otherwise.
		if( m_autoPlayRestOfMatch )
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			m_autoPlayRestOfMatch = false;
			RecheckMatchTimeScale();
		}
	}

	/// <summary>
	/// Highlights are refused during autoplay or a pending forfeit.
	/// </summary>
	public bool CanShowHighlights() { return !AutoPlayRestOfMatch; }

	public bool CanCardClickBeResolved()
	{
		// A click while the athlete popup is open closes it and is consumed.
		if( MatchUiElements.Instance.IsAthleteDetailActive() )
		{
			Log.Debug( "CanCardClickBeResolved returns false - athlete detail active" );

			MatchUiElements.Instance.AthleteDetailPopup.VisuallyClosePopup();
			return false;
		}

		if( CurrentMatchState != MatchState.ChoosePlay && CurrentMatchState != MatchState.ChooseConversionPlay )
		{
			Log.Debug( "CanCardClickBeResolved returns false - CurrentMatchState = " + CurrentMatchState );
			return false;
		}
		// In the choosing states, the selection manager decides.
		return SelectionManager.CanClickPlayCards();
	}

	public void ShakeScreen()
	{
		// Shakes the 3D camera and the UI canvas together.
		ScreenShake3dObject.Play( "Camera_Shake" );
		CanvasShakeManager.Instance.DoShake( 0.2f, 5f );
	}

	public void DrumLineAuto( bool isPositive, bool allowHorns )
	{
		// Callers pass true when the outcome favours the user team; allowHorns picks the horn
		// version over drums only.
		if( isPositive )
			MatchSoundManager.Instance.QueueDrumLine( allowHorns ? MatchSoundManager.DrumLine.PositiveHorns : MatchSoundManager.DrumLine.PositiveDrums );
		else
			MatchSoundManager.Instance.QueueDrumLine( allowHorns ? MatchSoundManager.DrumLine.NegativeHorns : MatchSoundManager.DrumLine.NegativeDrums );
	}
}
