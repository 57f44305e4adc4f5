/*
 * Tracks a card round as Normal, Won or Lost, Normal being zero.
 */
namespace RENNONEX.Objects
{
    public enum CardGameState
    {
        Normal,
        Won,
        Lost
    }
}
