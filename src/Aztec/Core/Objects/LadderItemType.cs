/*
 * Tells a number item on the ladder apart from a playoff item.
 */
namespace Aztec.Core.Objects
{
    enum LadderItemType
    {
        Number,
        Playoff
    }
}
