namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// This interface fixes neither the range of StatePosition nor how State relates to Enabled.
    /// </summary>
    public interface IBlinkState
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IBlinkState"/> is enabled.
        /// </summary>
        /// <value>
        ///     <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        bool Enabled { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance has state.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has state; otherwise, <c>false</c>.
        /// </value>
        bool State { get; }
        /// <summary>
        /// Gets the state position.
        /// </summary>
        /// <value>
        /// The state position.
        /// </value>
        float StatePosition { get; }
    }
}
