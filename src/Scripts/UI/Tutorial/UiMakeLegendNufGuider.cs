using UnityEngine;

/// <summary>
/// Guides the player of the new user flow to making a first legend: on the play hub at that step,
/// the finger shows the way to the team screen and the other buttons wait.
/// </summary>
public class UiMakeLegendNufGuider : UiNufStepController
{
    // The new user flow step at which the player makes a legend
    private const int c_makeLegendNufStep = 9;

    private void Start()
    {
        if (AppManager.User == null || AppManager.User.NufStep != c_makeLegendNufStep)
        {
            return;
        }

        ListenToAllowedButton(Finish);
        Activate();
    }
}
