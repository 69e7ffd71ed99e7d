// Namespaces that scripts of the team and match screens import (with `using`) but that hold no type of
// the project any more: the types that once lived in them now stand in the global namespace. They are
// declared here, empty, so that those `using` directives resolve.

// client/Assets/Scripts/MatchEngine and MatchFlow (the field, the darkinators, the play buttons)
namespace Dorvilia
{
}

// Assets/Scripts/Match/PlaySelectionSubManager.cs
namespace Valteren
{
}

// Assets/Scripts/Match/PlaySelectionSubManager.cs
namespace Highlights
{
}

// Assets/Scripts/UI/Popup/UiEvoPopupManager.cs
namespace pooh
{
}

// AppScripts/AppUtils/UiTeamManagement.cs
namespace AppAPITypes
{
}

// AppScripts/AppUtils/UiTeamManagement.cs
namespace AppUtils.Bundles
{
}

// AppScripts/AppUtils/UiTeamManagement.cs (and the HUD scripts)
namespace CF.UI
{
}

// _CFScripts/SharedPlay/Panda_Prototype/MatchAthleteSkill.cs
namespace PandaPrototype
{
}

// Assets/Scripts/UIScreens/Dialogs/Popups/PlayDetails/UiPlayDetailsPopupManager.cs
namespace UI
{
}

// Bowling_iOS/Scripts/Services/Helpers/Requests/ChangeNameRequest.cs
namespace MelriLor.Playtomic
{
}

// Scripts/UI/Legend/UiLegendAthleteSkillPopulator.cs
namespace MelriLor.Athlete
{
}
