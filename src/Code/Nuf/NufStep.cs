/// <summary>
/// The steps of the new user flow (tutorial), in order. The user's NufStep is the step reached;
/// -1 once the flow is finished (after the last step). Title, hub, match and team screens check it
/// to send the player on and to start the tutorial scripts of a step.
/// </summary>
public enum NufStep
{
    PressAacPlayAgain = 0,
    PressLastChance = 1,
    PressAacMatchLevel2 = 2,
    PressCongratulationsModeOpen = 3,
    PressAacMatchLevel3 = 4,
    PressCongratulationsTeamOpen = 5,
    PressCongratulationsEditPlayers = 6,
    PressCongratulationsPlayers = 7,
    UnlockRemainderOfTheGame = 12,
}
