/*
 * A one-chance offer tied to one athlete rarity. CheckOfferCondition passes only when NufStep is
 * -1 and FindBestOneTimeOffer picks a drafted athlete of that rarity; the pick is kept for
 * athleteInstance until Deinitialize clears it. Candidates below ThreeStar are skipped. Candidates
 * are also skipped if they have more dupes than copies in the draft (for ThreeStar, or any rarity
 * when NoUpsellForDupes is set), or if they need no more dupes to evolve. The rest are scored, and
 * the highest score wins.
 */
using UnityEngine;
using MelriLor.Core;
using System.Collections.Generic;

public class AthleteRecruiterOffer : OneChanceOffer 
{
  private AthleteRarity   m_targetAthleteRarity;
  private AthleteInstance m_athleteInstance;
  
  /// <summary>
  /// The base receives "aro_" joined with the rarity's enum name as its third argument.
  /// </summary>
  public AthleteRecruiterOffer(string id, string comparisonId, AthleteRarity athleteRarity) : base(id,comparisonId,"aro_"+athleteRarity) 
  {
	  m_targetAthleteRarity = athleteRarity;
    m_athleteInstance = null;
  }
  
  public AthleteRarity athleteRarity
  {
    get {return m_targetAthleteRarity;}
  }
  
  public AthleteInstance athleteInstance
  {
    get {return m_athleteInstance;}
  }
  
  protected override  void Deinitialize()
  {
    m_athleteInstance = null;
  }
  
  protected override bool CheckOfferCondition()
  {
    // Any NufStep other than -1 blocks the offer.
    if (AppManager.User.NufStep != -1)
    {
      return false;
    }
    
    AthleteInstance athleteInstance = FindBestOneTimeOffer(m_targetAthleteRarity);
    if (athleteInstance == null)
    {
      return false;
      
    }
    
    // Stored only on success; a failed check leaves any earlier athlete in place.
    m_athleteInstance = athleteInstance;

    return true;
  }
  
  private AthleteInstance FindBestOneTimeOffer(AthleteRarity whichRarity)
  {
    Log.Debug("----------------------------\nFindBestOneTimeOffer " + whichRarity);
    
    // Starting at 0 means a candidate needs a positive score to be chosen.
    int           bestScore = 0;
    int           bestIdx   = -1;
    bool          bOmitDupes            = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().NoUpsellForDupes;
    List<AthleteRecruitData> recruits   = AppManager.RecruitmentManager.DraftedAthletes;
    
    for (int i = 0; i < recruits.Count; ++i)
    {
      AthleteInstance athInstance = recruits[i].Athlete;
      if (athInstance.Definition.Rarity != whichRarity)
        continue;
      
      int         rarity  = (int)athInstance.Definition.Rarity;
      int         score   = 0;
      
      // two star - never show for 1-time offers
      if (rarity < (int)AthleteRarity.ThreeStar)         
        continue;
      
      // for 3-star offers (and 4 star, providing NoUpsellForDupes is on), 
      // don't show if this guy has dupes
      if ((rarity == (int)AthleteRarity.ThreeStar || bOmitDupes) && 
        athInstance.NumDupes > GetTotalDupesInCurrentGacha(athInstance))
      {
        Log.Debug(" * " + athInstance.Definition.FullName + 
          " rejected, NumDupes = " + athInstance.NumDupes + 
          ", dupes in gacha = " + GetTotalDupesInCurrentGacha(athInstance));
        continue;
      }
      
      // for everyone else, find how many dupes he needs to max
      int dupesToMax = GetDupesRequiredForMaxEvo(athInstance);
      if (dupesToMax <= 0)
      {
        Log.Debug(" * " + athInstance.Definition.FullName + 
          " rejected, NumDupes = " + athInstance.NumDupes + 
          ", dupesToMax = " + dupesToMax);
        continue;
      }
      
      // Rate star has 20 x 100 points
      // each dupe still required to evo costs 100 points
      // level adds its own value
      score = (int)athInstance.Definition.Rarity * 20 * 100 - dupesToMax * 100 + athInstance.Level;
      Log.Debug(" * " + athInstance.Definition.FullName + 
        " dupesToMax = " + dupesToMax  + ", level = " + athInstance.Level + 
        "\n      -> " + score);
      
      // set as best candidate if meets conditions
      if (score > bestScore)
      {
        bestScore = score;
        bestIdx   = i;
      }
    }
    
    if (bestIdx >= 0)
    {
      AthleteInstance ath = recruits[bestIdx].Athlete;
      Log.Debug(" ***** Returning " + ath.Definition.FullName + "\n---------------------------");
      return ath;
    }
    else
    {
      Log.Debug(" ***** Returning NONE\n---------------------------");
      return null;
    }
  }
  
  private int GetDupesRequiredForMaxEvo(AthleteInstance athInstance)
  {
    int rarity      = (int)athInstance.Definition.Rarity;
    int dupesNeeded = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().NumDupesRequiredForEvo(rarity);
    
    // Zero or negative once the athlete has reached or passed the required dupe count, which
    // FindBestOneTimeOffer rejects.
    return dupesNeeded - athInstance.NumDupes;
  }
  
  private int GetTotalDupesInCurrentGacha(AthleteInstance athInstance)
  {
    List<AthleteRecruitData> recruits = AppManager.RecruitmentManager.DraftedAthletes;
    int total = 0;
    for (int i = 0; i < recruits.Count; ++i)
    {
      // Counts drafted entries whose Athlete equals this instance, i.e. how often it appears in
      // the current draft.
      if (recruits[i].Athlete == athInstance)
        total++;
    }
    return total;
  }  
  
  protected override void SetStateTo(int stateVal)
  {
    // Ignores stateVal and always sets m_state to 0.
    m_state = 0;
  }   
}
