/*
 * Holds display enums for animation playback, feature dialogs, slot animations and win text
 * levels.
 */
namespace Aztec.Objects
{
    public enum AnimationType
    {
        RunOnce,
        Loop
    }

    public enum DialogBoxType
    {
        FeatureStart,
        FeatureRetrigger,
        FeatureEnd
    }


    public enum FeatureDlgElement
    {
        Light,
        Dialog
    }

    /// <summary>
    /// Values are set out of declaration order, so Retrigger is 3 though listed first; int casts go
    /// by value, not position.
    /// </summary>
    public enum FeatureDlgType
    {
        Retrigger=3,
        Win=1,
        End = 2
    }

    /// <summary>
    /// Names 1 to 14 share numbers with SlotSymbol, but 0 and 15 to 18 differ, and None is -1.
    /// </summary>
    public enum SlotAnimationType
    {
        None = -1,
        Scatter = 0,
        Wild = 1,
        Diamond = 2,
        Ring = 3,
        Bar = 4,
        Statue = 5,
        Ace = 6,
        King = 7,
        Queen = 8,
        Jack = 9,
        Ten = 10,
        Nine = 11,
        Scatter1 = 12,
        Scatter2 = 13,
        Coins = 14,
        Wild1 = 15,
        Wild2 = 16,
        Mystery1 = 17,
        Mystery2 = 18
    }


    public enum WinTextType
    {
        BigWin,
        SuperBigWin,
        MegaBigWin
    }
}
