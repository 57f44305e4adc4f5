/*
 * Enumerates the game screen's states, with Normal as the zero default; values are implicit, so
 * inserting a member renumbers every later one.
 */
namespace Aztec.GameScreens
{
    public enum GameState
    {
        Normal,
        Choose,
        GambleCards,
        GameStarted,
        Collect,
        PayTable,
        GambleCardsLoading,
        PayTableLoading,
        Exiting,
        FeatureStartAnimation,
        FeatureStart,
        FeatureEnd,
        FeatureRetrigger,
        FeatureEndWait,
        OutOfCredits,
        RefillStarted,
        Refilling,
        Menu,
        MenuLoading
    }
}
