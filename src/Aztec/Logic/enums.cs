/*
 * Defines SlotSymbol with explicit values 0 to 19, so each symbol keeps its number whatever the
 * member order.
 */
namespace Aztec.Logic
{
    public enum SlotSymbol
    {
        Mystery=0,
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
        Bk = 15,
        Teaser = 16,
        /// <summary>
        /// Scatter is 17, a separate value from Scatter1 and Scatter2 at 12 and 13.
        /// </summary>
        Scatter=17,
        Mystery1=18,
        Mystery2=19
    }
}
