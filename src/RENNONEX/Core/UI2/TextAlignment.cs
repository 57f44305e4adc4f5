namespace RENNONEX.Core.UI2
{
    /// <summary>
    /// Description for TextAlignment.
    /// </summary>
    public enum TextAlignment
    {
        /// <summary>
        /// taLeft is 0, so an unset alignment is left.
        /// </summary>
        taLeft,
        taCenter,
        taRight
    }
}
