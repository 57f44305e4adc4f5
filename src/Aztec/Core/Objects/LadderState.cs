/*
 * Lists the ladder states, with None as the zero default.
 */
namespace Aztec.Core.Objects
{
    enum LadderState
    {
        None,
        Switch,
        Playoff,
        GameOver,
        Collect,
        TopWin
    }
}
