/*
 * Card kinds start at 2, so Kreuz is 2 and Karo is 5.
 */
namespace RENNONEX.Objects
{
    public enum CardType
    {
        Kreuz=2,
        Pick,
        Herz,
        Karo
    }
}
