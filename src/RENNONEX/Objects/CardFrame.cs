/*
 * Lists six card frame kinds, numbered 0 to 5 in declaration order.
 */
namespace RENNONEX.Objects
{
    public enum CardFrame
    {
        DeckRot,
        DeckBlau,
        Kreuz,
        Pick,
        Herz,
        Karo
    }
}
