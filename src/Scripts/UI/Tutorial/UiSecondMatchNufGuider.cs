using UnityEngine;

/// <summary>
/// Guides the player of the new user flow to the second match: on the play hub at that step, the
/// finger shows the button that starts it and the other buttons wait.
/// </summary>
public class UiSecondMatchNufGuider : UiNufStepController
{
    // The new user flow step at which the second match is played
    private const int c_secondMatchNufStep = 8;

    private void Start()
    {
        if (AppManager.User == null || AppManager.User.NufStep != c_secondMatchNufStep)
        {
            return;
        }

        ListenToAllowedButton(Finish);
        Activate();
    }
}
