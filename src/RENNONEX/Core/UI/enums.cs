/*
 * Defines simple button states and left, center or right text alignment.
 */
namespace RENNONEX.Core.UI
{
    public enum SimpleButtonState
    {
        Normal,
        Down,
        Pressed,
        Disabled
    }
    public enum TextAlignment
    {
        taLeft,
        taCenter,
        taRight
    }
}
