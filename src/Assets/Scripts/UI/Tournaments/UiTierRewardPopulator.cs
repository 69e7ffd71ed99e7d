/*
 * Fills one tournament tier's reward row. It shows three currency amounts with digit grouping and
 * the tier's rank range, and hides the athlete card.
 */
using UnityEngine;
using MelriLor.UI;
using MelriLor;
using UnityEngine.UI;

public class UiTierRewardPopulator : UiPopulator
{
	public GameObject AthleteCard;
	public UiAthleteCardPopulator AthleteCardPopulator;
	
	public Text PremiumCurrencyAmount;
	public Text SoftCurrencyAmount;
	public Text TrainingPointsAmount;
	public Text RankRangeText;
	public override void Populate<T>(T content)
	{
		// The cast uses 'as', so content that is not a TournamentTier is passed on as null.
		Populate(content as TournamentTier);
	}
	
	public void Populate(TournamentTier tier)
	{
		TournamentReward reward = tier.Reward;
		
		// N0 groups digits for the current culture with no decimals, for example 12500 becomes
		// "12,500" in en-US.
		PremiumCurrencyAmount.text = string.Format("{0:N0}", reward.PremiumCurrency);
		SoftCurrencyAmount.text = string.Format("{0:N0}", reward.SoftCurrency);
		TrainingPointsAmount.text = string.Format("{0:N0}", reward.TrainingPoints);
                    
		// For example, ranks 11 and 50 give "#11 - #50".
		RankRangeText.text = string.Format("#{0} - #{1}", tier.MinRank, tier.MaxRank);
		
		AthleteCard.Hide();
	}
	
	void PopulateBestCard()
	{
	}
}
