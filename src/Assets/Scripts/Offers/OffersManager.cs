using UnityEngine;

using MelriLor.Core;

public class OffersManager : MonoBehaviour
{
  // stored array of all available timed offers
  private TimedOffer[]      m_timedOffersList;
  
  // stored array of all available one-chance offers    
  private OneChanceOffer[]  m_onceChanceOffersList;        
  
  // id of the offer the UI is currently displaying to the active offer button
  private TimedOffer        m_currentActiveTimedOffer;
  
  // id of the one-chance offer the UI is currently displaying    
  private OneChanceOffer    m_currentOneChanceOffer;            
  
  
  public TimedOffer CurrentActiveTimedOffer
  {
    get {return m_currentActiveTimedOffer;}
  }
  
  public OneChanceOffer CurrentOneChanceOffer
  {
      get {return m_currentOneChanceOffer;}
  }  
  
  
  public void Initialise()
  {
    m_timedOffersList = new TimedOffer[2];
    m_timedOffersList[0] = new NewUserPack("f099e14d7ef34fc490f9e4a7e5f6abe9", "d556672c9ef872c19a1547b0f852f710",259200L);
    m_timedOffersList[1] = new NonSpenderUpSellPack("5e3724925de8403f999b4e7b02ee6a94", "a65e1f826b891c745e29cc0d80ab41d3",86400L);
    
    m_onceChanceOffersList     = new OneChanceOffer[3];    
    m_onceChanceOffersList[0]  = new AthleteRecruiterOffer("8a05ff47e0684d4fb6fc7e1f9a6d1c8a", "7c72f63bb3c012fec9e72d770fb571e6",AthleteRarity.FiveStar);
    m_onceChanceOffersList[1]  = new AthleteRecruiterOffer("0e8b8ab966e344569c8daed68d13c946", "d556672c9ef872c19a1547b0f852f710",AthleteRarity.FourStar);
    m_onceChanceOffersList[2]  = new AthleteRecruiterOffer("8b91390c19c44dc89eab8fe07ace0e49", "a65e1f826b891c745e29cc0d80ab41d3",AthleteRarity.ThreeStar);
    
    m_currentActiveTimedOffer = null;        
  }
  
  
#region Event Callbacks

  public void OnEnteringStoreScene()
  { 
    FindAndSetCurrentTimedActiveOffer();
  }
  
  public void PostMatchUpdate()
  {
    FindAndSetCurrentTimedActiveOffer();
  }  
  
  public void OnUiRecruitmentManagerStarts()
  {
    FindAndSetCurrentOneChanceOffer();
  }  
                  
  public void OnCurrentTimedActiveOfferPurchased()
  {
    if (m_currentActiveTimedOffer != null)
    {
      m_currentActiveTimedOffer.OnTimedOfferPurchased();
      m_currentActiveTimedOffer = null;
    }
  }
  
  public void OnCurrentOnceChanceOfferPurchased()
  {
    if (m_currentOneChanceOffer != null)
    {
      m_currentOneChanceOffer.OnOneChanceOfferPurchased();
      m_currentOneChanceOffer = null;
    }
  }
  
  public void OnCurrentOnceChanceOfferMissed()
  {
    if (m_currentOneChanceOffer != null)
    {
      m_currentOneChanceOffer.OnOneChanceOfferMissed();
      m_currentOneChanceOffer = null;
    }
  }  
#endregion
  
  //works through the timed offer array and find the best current one to display
  private void FindAndSetCurrentTimedActiveOffer()
  {
    for(int i = 0; i < m_timedOffersList.Length;i++)
    {
      m_timedOffersList[i].UpdateTimedOfferState();
      
      if (m_timedOffersList[i].IsInState(TimedOfferState.NotOffered) || m_timedOffersList[i].IsInState(TimedOfferState.Active))
      {         
        m_currentActiveTimedOffer = m_timedOffersList[i].IsInState(TimedOfferState.Active) ? m_timedOffersList[i] : null;
        return;
      }
    }
    
    m_currentActiveTimedOffer = null; 
  }
  
  
  //works through the one chance offer array and find the best current one to display
  private void FindAndSetCurrentOneChanceOffer()
  {
    for(int i = 0; i < m_onceChanceOffersList.Length;i++)
    {
      if (m_onceChanceOffersList[i].IsInState(OneChanceOfferState.NotOffered) && m_onceChanceOffersList[i].IsConditionSatisfied()) 
      {
        m_currentOneChanceOffer = m_onceChanceOffersList[i];
        return;
      }
    }
    
    m_currentOneChanceOffer = null;   
  }
    
}
