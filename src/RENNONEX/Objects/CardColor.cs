/*
 * Names the two card colours, Rot as zero and Schwarz as one.
 */
namespace RENNONEX.Objects
{
    public enum CardColor
    {
        Rot,
        Schwarz
    }
}
