using System.Linq;

namespace RENNONEX.UI
{
    public enum SlotGameBarButton
    {
        Start,
        Collect,
        MoreInfo,
        Gamble,
        Autostart,
        Stop,
        BetInc,
        BetDec,
        Paytable
    }
    /// <summary>
    /// Lacks MoreInfo, so from Gamble on every value is one lower than in SlotGameBarButton (Gamble
    /// is 2 here, 3 there).
    /// </summary>
    public enum SlotGameBarButton2
    {
        Start,
        Collect,
        Gamble,
        Autostart,
        Stop,
        BetInc,
        BetDec,
        Paytable,
        /// <summary>
        /// Show start skip button (during animation)
        /// </summary>
        StartSkip,
        /// <summary>
        /// Return from paytable to game
        /// </summary>
        ReturnToGame,
        /// <summary>
        /// Next paytable page
        /// </summary>
        NextPage
    }
    /// <summary>
    /// Values are positional, so inserting a member renumbers all that follow it; for example,
    /// FontScore is 16.
    /// </summary>
    public enum SlotGameBarSheetType
    {
        GameBar,
        BetWidget,
        BetWidgetHot,
        CreditsWidget,
        Button,
        ButtonHot,
        ButtonPressed,
        ButtonInfo,
        ButtonInfoHot,
        FreeGames,
        /// <summary>
        /// Autostart On
        /// </summary>
        bcAutoStart,
        /// <summary>
        /// Autostart Off
        /// </summary>
        bcAutoStartOff,
        /// <summary>
        /// bcGamble
        /// </summary>
        bcGamble,
        /// <summary>
        /// bcStart
        /// </summary>
        bcStart,
        /// <summary>
        /// bcTakeWin
        /// </summary>
        bcTakeWin,
        /// <summary>
        /// bcStartSkip
        /// </summary>
        bcStartSkip,
        FontScore,
        FontCredits,
        GameBarShadow,
        ProgressBar,
        ButtonReturnToGame,
        ButtonReturnToGameHot,
        ButtonNextPage,
        ButtonNextPageHot
    }
}
