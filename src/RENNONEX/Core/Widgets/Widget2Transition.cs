/*
 * Runs one timed transition: Begin sets the direction and the start position, then each Step adds
 * the frame's elapsed time and turns the fraction of TransitionTime that has passed into
 * TransitionPosition. The position rises from 0 to 1, or falls from 1 to 0 for an out transition,
 * and subclasses hook in through the two virtual methods.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// A transition run by Widget2.ExecuteInTransition (TransitionPosition 0 to 1 over TransitionTime)
    /// or ExecuteOutTransition (1 to 0).
    /// </summary>
    public class Widget2Transition
    {
        private TimeSpan elapsed;

        internal bool Out;

        public int TransitionDirection { get; set; }
        public float TransitionPosition { get; private set; }
        public TimeSpan TransitionTime { get; set; }

        internal void Begin(bool outTransition)
        {
            Out = outTransition;
            elapsed = TimeSpan.Zero;
            TransitionPosition = Out ? 1f : 0f;
            DoInitTransition();
        }

        /// <summary>
        /// Advances the transition; true when it has ended.
        /// </summary>
        internal bool Step(GameTime gameTime)
        {
            elapsed += gameTime.ElapsedGameTime;
            // Example: with TransitionTime 400 ms and 100 ms elapsed, p is 0.25. A zero or
            // negative TransitionTime ends the transition on the first Step.
            float p = TransitionTime > TimeSpan.Zero ? Math.Min(1f, (float)(elapsed.TotalMilliseconds / TransitionTime.TotalMilliseconds)) : 1f;
            TransitionPosition = Out ? 1f - p : p;
            DoUpdateTransition(gameTime);
            return p >= 1f;
        }

        protected virtual void DoInitTransition()
        {
        }

        protected virtual void DoUpdateTransition(GameTime gameTime)
        {
        }
    }
}
