/*
 * Defines navigator and slide directions and widget lifecycle states; Widget2State is internal,
 * WidgetState public, and both run TransitionOn, Active, TransitionOff, Hidden with TransitionOn
 * as zero.
 */
namespace RENNONEX.Core.Widgets
{
    public enum NavigatorDirection
    {
        Left,
        Right
    }
    public enum SlideDirection
    {
        SlideVertical,
        SlideHorizontal
    }

    public enum Widget2SlideDirection
    {
        Horizontal,
        Vertical
    }
    enum Widget2State
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
    /// <summary>
    /// States of WidgetBase class
    /// </summary>
    public enum WidgetState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }

}
