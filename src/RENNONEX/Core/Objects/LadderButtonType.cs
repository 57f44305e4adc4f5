/*
 * Names the two ladder buttons, gamble and collect, as an internal enum.
 */
namespace RENNONEX.Core.Objects
{
    enum LadderButtonType
    {
        Gamble,
        Collect
    }
}
