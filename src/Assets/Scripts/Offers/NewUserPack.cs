using UnityEngine;

using MelriLor.Core;

public class NewUserPack : TimedOffer
{
  public NewUserPack(string productId, string comparisonId,long availabilityTime):base(productId, comparisonId, availabilityTime, TimedOfferType.NewUserPack)
  {
	  
  }
  
  protected override bool CheckOfferCondition()
  {
    //Check if the user has finished at least 7 normal matches
	TrackingStorage storage = AppManager.TrackingManager.Storage;
    
    int normalMatchesFought = storage.GetInt("a:nmf", 0);
	return (normalMatchesFought >= 7);
  }
}
