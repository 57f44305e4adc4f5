/*
 * Lists the ladder states, with None as the zero default.
 */
namespace RENNONEX.Core.Objects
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
