// The namespace CF.Game that ChatManager imports (with `using`) holds no type of the project any more:
// the game types it once held stand in the global namespace. It is declared here, empty, so that the
// `using` directive resolves.
namespace CF.Game
{
}
