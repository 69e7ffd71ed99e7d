using CF.Online;
using UnityEngine;

/// <summary>
/// The tutorial step after the first training upgrade bought on the campus screen: the new user
/// flow moves on to its next step and the finger points the player to the way out of the popup.
/// </summary>
public class UiPurchaseTrainingUpgradeContinuedNufStep : UiNufStepController
{
    /// <summary>Called by the campus training popup when the tutorial's upgrade was bought.</summary>
    public void UpgradePurchased()
    {
        AdvanceNufRequest request = new AdvanceNufRequest();
        AppManager.Instance.StartCoroutine(request.Run(true));

        ListenToAllowedButton(OnContinuePressed);
        Activate();
    }

    private void OnContinuePressed()
    {
        Finish();
    }
}
