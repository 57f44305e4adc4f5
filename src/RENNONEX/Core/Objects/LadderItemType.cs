/*
 * Tells a number item on the ladder apart from a playoff item.
 */
namespace RENNONEX.Core.Objects
{
    enum LadderItemType
    {
        Number,
        Playoff
    }
}
