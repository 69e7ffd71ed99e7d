// Namespaces of the game data that scripts import (with `using`) but that hold no type of the project
// any more: the databases, definitions and settings now stand in the global namespace (MatchParams is
// in CF.GameSettings). They are declared here, empty, so that those `using` directives resolve.

// Assets/Scripts/MatchFlowManager.cs, Assets/Scripts/UI/Campus (the campus upgrade popups)
namespace CF.Db
{
}

// Assets/Scripts/Match/PlaySelectionSubManager.cs
namespace CF.Database
{
}

// Assets/ScriptsGame/DailyBracket/DailyBracketManager.cs
namespace CF.Configuration
{
}

// Assets/Scripts/MatchFlowManager.cs (the auto-play's AI)
namespace CF.AI.DarkAI
{
}

// DataManager/Models/AthleteInstance.cs and Range.cs
namespace CoinFootball
{
}

namespace CoinFootball.Core
{
}

namespace CoinFootball.UI
{
}
