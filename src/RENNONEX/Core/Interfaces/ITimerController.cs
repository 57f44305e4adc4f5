using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// Timers are addressed only by name. Behaviour for an unknown or duplicate name is left to
    /// implementations.
    /// </summary>
    public interface ITimerController
    {
        /// <summary>
        /// Adds the timer.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="duration">The duration.</param>
        void AddTimer(string name,TimeSpan duration);
        /// <summary>
        /// Removes the timer.
        /// </summary>
        /// <param name="name">The name.</param>
        void RemoveTimer(string name);
        /// <summary>
        /// Starts the timer.
        /// </summary>
        /// <param name="name">The name.</param>
        void StartTimer(string name);
        /// <summary>
        /// Starts the timer.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="time">The time.</param>
        void StartTimer(string name,TimeSpan time);
        /// <summary>
        /// Stops the timer.
        /// </summary>
        /// <param name="name">The name.</param>
        void StopTimer(string name);
        /// <summary>
        /// Checks the timer state.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        bool CheckTimerState(string name);
        /// <summary>
        /// Distinct from CheckTimerState. This interface does not say how the two results differ.
        /// </summary>
        bool CheckTimer(string name);
        /// <summary>
        /// Resets the timer state.
        /// </summary>
        /// <param name="name">The name.</param>
        void ResetTimerState(string name);
        /// <summary>
        /// Pairs with ResetTimerState, and takes no duration, unlike the StartTimer overload.
        /// </summary>
        void SetTimerState(string name);
        /// <summary>
        /// Timers the time left.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        TimeSpan TimerTimeLeft(string name);
    }
}
