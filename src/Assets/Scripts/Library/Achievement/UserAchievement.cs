/*
 * Tracks one user's progress through an achievement's ordered tiers. AddTierDefinition places each
 * tier at its own index. CompleteTier or SyncWithServer then moves the current tier index, and
 * reaching the tier count marks the achievement complete. SetCompleted also parks the index one
 * past the last tier, so CurrentTier becomes null. The derived goal, reward, percentage and state
 * all read the tier at the current index, and fall back to zero, false or NONE when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserAchievement
{
	AchievementDefinition m_definition;
	int m_currentTierIndex;
	float m_currentProgress;
	bool m_complete;
	List<AchievementTierDefinition> m_tiers;	
		
	public UserAchievement(AchievementDefinition def)
	{
		m_definition = def;
		m_tiers = new List<AchievementTierDefinition>();
	}

	public int NumTiers { get { return m_tiers.Count; } }
	public int FinalTierIndex { get { return m_tiers.Count - 1; } }
	public AchievementDefinition Definition { get { return m_definition; } }
	/// <summary>
	/// Null once the index is past the last tier, and also for a slot that AddTierDefinition padded
	/// but never filled.
	/// </summary>
	public AchievementTierDefinition CurrentTier { get { return m_currentTierIndex < m_tiers.Count ? m_tiers[m_currentTierIndex] : null; } }
	public AchievementTierDefinition FinalTier { get { return m_tiers.Count > 0 ? m_tiers[FinalTierIndex] : null; } }
	public int ID { get { return m_definition.Id; } }

	public bool HasCurrentTier { get { return CurrentTier != null; } }
	public int CurrentTierIndex { get { return m_currentTierIndex; } }
	public float CurrentProgress { get { return m_currentProgress; } set { m_currentProgress = value; } }
	public int CurrentReward { get { return HasCurrentTier ? CurrentTier.Reward : 0; } }
	public float CurrentGoal { get { return HasCurrentTier ? CurrentTier.Goal : 0; } }
	public string SocialPlatformAchievementID { get { return m_definition.SocialPlatformAchievementID; } }
	public bool CurrentTierIsComplete { get { return HasCurrentTier ? m_currentProgress >= CurrentGoal : false; } }
	public bool IsComplete { get { return m_complete; } }

	public int SocialPlatformAchievementTier
	{
		get
		{
			// Caps the reported tier at 2. For example, five tiers give 2, two tiers give 1 and no
			// tiers give -1.
			if(m_tiers.Count >= 3)
				return 2;

			return FinalTierIndex;			
		}
	}

	public AchievementTierDefinition GetTier(int tier)
	{
		if(tier < 0 || tier >= m_tiers.Count)
			return null;

		return m_tiers[tier];
	}

	public float CurrentProcessPercentage
	{
		get
		{
			// Guards against a zero goal. Progress 30 against goal 20 clamps to 1.
			if(CurrentGoal > 0)
				return Mathf.Clamp01(m_currentProgress / CurrentGoal);
			return 0.0f;		
		}
	}

	public string FormattedInfo
	{
		get
		{
			if(string.IsNullOrEmpty(m_definition.Info))
				return string.Empty;
			else
				return AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters( m_definition.Info, new object[] { CurrentGoal } );
		}
	}

	public string FormattedDescription
	{
		get
		{
			// TierDescription is used as a format string with the tier index as argument, and the
			// result is translated as a key.
			if(HasCurrentTier && m_definition.HasUniqueTierDescriptions)
				return AppManager.DatabaseManager.LanguageDatabase.Translate( string.Format(m_definition.TierDescription, CurrentTierIndex));
			else
				return string.Empty;
		}
	}	

	public void AddTierDefinition(AchievementTierDefinition tier)
	{		
		if(tier.Tier < 0)
			return;		

		// Pads with nulls up to the tier's index, so adding tier 3 to an empty list leaves slots
		// 0–2 null. A repeated tier number replaces the earlier one.
		while(tier.Tier >= m_tiers.Count)
			m_tiers.Add(null);

		m_tiers[tier.Tier] = tier;
	}

	public void CompleteTier()
	{
		// Advances without checking that the goal was met.
		m_currentTierIndex++;

		if(m_currentTierIndex >= m_tiers.Count)
			SetCompleted();
	}

	public void SyncWithServer(int tier, float progress, bool allowBackwardsProgress=false)
	{		
		// Progress only rises unless backwards progress is allowed. A tier equal to the current
		// one leaves the completion flag untouched.
		if(m_currentProgress < progress || allowBackwardsProgress)
			m_currentProgress = progress;
		
		if(tier != m_currentTierIndex)
		{
			m_currentTierIndex = tier;

			if(m_currentTierIndex >= m_tiers.Count)
			{		
				SetCompleted();
			}
			else
			{
				m_complete = false;
			}
		}
	}

	public void SetCompleted()
	{
		// Raises progress to at least the final goal so the stored progress meets it, and moves
		// the index past the last tier.
		m_currentProgress = Mathf.Max(m_currentProgress, FinalTier.Goal);
		m_currentTierIndex = m_tiers.Count;	
		m_complete = true;
	}

	public static bool IsNullOrComplete(UserAchievement ach)
	{
		// Counts the final tier with its goal reached as complete, even before CompleteTier is
		// called.
		return ach == null || ach.IsComplete || (ach.CurrentTierIndex == ach.FinalTierIndex && ach.CurrentTierIsComplete);
	}

	public AchievementTierState CurrentState
	{
		get
		{
			// Checked first because completion leaves no current tier, which would otherwise
			// report NONE.
			if( IsComplete )
				return AchievementTierState.Complete;

			if ( !HasCurrentTier )
				return AchievementTierState.NONE; 
			
			if (CurrentTierIsComplete)
				return AchievementTierState.AwaitingCollection;

			return AchievementTierState.InProgress;
		}
	}
	
	public void CopyFrom(UserAchievement other)
	{
		m_currentProgress = other.m_currentProgress;
		m_currentTierIndex = other.m_currentTierIndex;
		m_complete = other.m_complete;
		m_definition = other.m_definition;
		// Builds a new list so later AddTierDefinition calls on either object don't affect the
		// other. The tier objects themselves are shared.
		m_tiers = new List<AchievementTierDefinition>();
		for(int i = 0; i < other.m_tiers.Count; i++)
			m_tiers.Add(other.m_tiers[i]);
	}
}
