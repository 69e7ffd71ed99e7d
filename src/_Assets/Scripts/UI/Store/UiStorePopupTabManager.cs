using UnityEngine;

/// <summary>
/// The store popup's tabs (products, offers, VIP, daily gift). While a tab claims something at the
/// server, it locks the popup's input, so the user cannot switch tabs or close it halfway.
/// </summary>
public class UiStorePopupTabManager : UITabsManager
{
    /// <summary>Lets the user use the popup's tabs and buttons, or not.</summary>
    public void EnableInputInteraction(bool enable)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = gameObject.AddComponent<CanvasGroup>();
        }

        group.interactable = enable;
        group.blocksRaycasts = enable;
    }
}
