/*
 * Records which colour button is picked, with None as zero.
 */
namespace RENNONEX.Objects
{
    public enum SelectedButton
    {
        None,
        Rot,
        Schwarz
    }
}
