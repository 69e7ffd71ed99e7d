/*
 * Shows a timed placeholder panel with a label and a progress bar. StartAnimation resets the
 * timer, sets the label and shows the canvas. Each frame Update then advances the timer by
 * MatchFlowManager.AnimDeltaTime and fills the scrollbar until the time exceeds the duration, when
 * it hides the panel. Init stores the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaceholderAnimationSystem : VisuallyToggleableCanvasObject
{	
	public Text MyText;
	public Scrollbar MyScrollbar;
	
	private static PlaceholderAnimationSystem ms_instance;
	
	// Can be blocking or not		
	private bool m_isActive;	
	private float m_timerCurrent;
	private float m_timerPeriod;
	
	public bool IsRunning
	{
		get { return m_isActive; }
	}
	
	public static PlaceholderAnimationSystem Instance
	{
		get { return ms_instance; }
	}	
	
	protected override void Init()
	{
		ms_instance = this;
		base.Init();
	}
	
	private void Update()
	{
		if (!m_isActive) {
			return;
		}
		
		m_timerCurrent += MatchFlowManager.AnimDeltaTime;
		if (m_timerCurrent > m_timerPeriod) {
			StopAnimation();
		} else {
			SetBar();
		}
	}
	
	public void StartAnimation(string AnimName)
	{
		StartAnimation(AnimName, 1.0f);
	}
	
	public void StartAnimation(string AnimName, float AnimDuration)
	{
		// When the match auto-plays, nothing starts, so IsRunning stays false and the panel stays
		// hidden.
		if (MatchFlowManager.Instance.AutoPlayRestOfMatch) {
			return;
		}
		m_timerCurrent = 0.0f;
		m_timerPeriod = AnimDuration;
		
		m_isActive = true;
		
		SetVisible(true);
		MyText.text = AnimName;
		SetBar();	
	}
	
	public void StopAnimation()
	{
		m_isActive = false;
		
		SetVisible(false);	
	}
	
	private void SetBar()
	{
		// The fill is the elapsed fraction: 0.5 seconds into a 2-second run gives 0.25.
		MyScrollbar.value = m_timerCurrent / m_timerPeriod;
	}
}
