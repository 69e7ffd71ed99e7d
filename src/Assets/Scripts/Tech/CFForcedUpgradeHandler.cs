/*
 * Supplies the text and link for the force-upgrade prompt. Title, Body and Button are translated
 * from the language database when it exists, and otherwise fall back to the base values. URL
 * always returns the fixed ForceUpgradeLink constant.
 */
using UnityEngine;
using MelriLor.FenbeLio.AppIntegration;

public class CFForcedUpgradeHandler : ForceUpgradeHandler
{
  /// <summary>
  /// As a public const, its value is compiled into any assembly that references it.
  /// </summary>
  public const string ForceUpgradeLink = "https://upgrade-links.example/services/links/play/cf";
  
  public override string Title
  {
    get 
    {       
      LanguageDatabase ldb = AppManager.DatabaseManager.LanguageDatabase;
      if (ldb != null)
        return ldb.Translate("FORCE_UPGRADE_TITLE"); 
      
      return base.Title;
    }
  }
  
  
  public override string Body
  {
    get 
    {       
      LanguageDatabase ldb = AppManager.DatabaseManager.LanguageDatabase;
      if (ldb != null)
        return ldb.Translate("FORCE_UPGRADE_BODY"); 
      
      return base.Body;
    }
  }  
  
  
  public override string Button
  {
    get 
    {       
      LanguageDatabase ldb = AppManager.DatabaseManager.LanguageDatabase;
      if (ldb != null)
        return ldb.Translate("FORCE_UPGRADE_BUTTON"); 
      
      return base.Button;      
    }
  }    
  
  
  public override string URL
  {
    get { return ForceUpgradeLink; }
  }
}
