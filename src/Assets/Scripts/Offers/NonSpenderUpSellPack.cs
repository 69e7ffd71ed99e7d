using UnityEngine;

using System;
using MelriLor.Core;

public class NonSpenderUpSellPack : TimedOffer
{
  public NonSpenderUpSellPack(string productId, string comparisonId,long availabilityTime) : base(productId, comparisonId, availabilityTime, TimedOfferType.NonSpenderUpsellPack)
  {
	  
  }
  
  protected override bool CheckOfferCondition()
  {
    //Check if the user has made any purchases
	TrackingStorage storage = AppManager.TrackingManager.Storage;
    int totalPurchases = storage.GetInt("a:pc", 0);
    
    if (totalPurchases > 0)
    {
      return false;
    }
    
    
    //Check if the user is at least 7 days since he started
    long userStartedDate  = CFUtilities.GetUserStartedDateAsEpochTime();
	long nowInEpochTime   = CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow);
    
    if ((nowInEpochTime - userStartedDate) <= 604800L)
    {
      return false;
    }    
    
    
	return true;
    
  }
}
