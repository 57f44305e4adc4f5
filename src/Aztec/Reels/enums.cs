/*
 * Defines slot machine reel states, Ready as zero, and the internal win-line element kinds.
 */
namespace Aztec.Reels
{
    public enum SlotMachineState
    {
        Ready,
        Starting,
        Spinning,
        Finished,
        Animation,
        WinlineIntroStart,
        WinlineIntro,
    }

    internal enum WinLineElement
    {
        wleNormal,
        wleLeftShort,
        wleRightShort,
        wleLeftLong,
        wleRightLong
    }
}
