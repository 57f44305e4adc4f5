/*
 * One-shot countdown driven by the game loop: Start sets the duration and clears the elapsed time,
 * Update adds each frame's elapsed game time while Enabled, and the timer switches itself off once
 * the total reaches the duration.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Timer
{
    /// <summary>
    /// One-shot timer: Enabled from Start(time) until Update has seen the time pass.
    /// </summary>
    public class SimpleTimer
    {
        private TimeSpan time;
        private TimeSpan elapsed;

        public bool Enabled { get; private set; }

        public void Start(TimeSpan time)
        {
            this.time = time;
            elapsed = TimeSpan.Zero;
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;
            elapsed += gameTime.ElapsedGameTime;
            // Because of >= a zero duration ends on the first Update; any overshoot past the
            // duration is not kept.
            if (elapsed >= time)
                Enabled = false;
        }
    }
}
