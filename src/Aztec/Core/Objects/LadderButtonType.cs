/*
 * Names the two ladder buttons, gamble and collect, as an internal enum.
 */
namespace Aztec.Core.Objects
{
    enum LadderButtonType
    {
        Gamble,
        Collect
    }
}
