using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    /// <summary>
    /// Runs Position from 0 to 1 (direction 1) or from 1 to 0 (direction -1) over Duration.
    /// Enabled while running; at the end Position stays at the end value. Stop() halts and resets Position to 0.
    /// </summary>
    public class TimeBasedAnimation
    {
        private TimeSpan elapsed;

        public TimeSpan Duration { get; private set; }
        public int Direction { get; private set; } = 1;
        public bool Enabled { get; private set; }
        public float Position { get; private set; }

        public void Start(TimeSpan duration, int direction)
        {
            Duration = duration;
            Direction = direction;
            elapsed = TimeSpan.Zero;
            // Position begins at the start of the run, which is 1 when running backwards.
            Position = direction < 0 ? 1 : 0;
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
            Position = 0;
        }

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;
            elapsed += gameTime.ElapsedGameTime;
            // A zero Duration finishes on the first Update. With 150 ms of 600 ms elapsed, f is
            // 0.25, and Position is 0.75 when Direction is -1.
            float f = Duration > TimeSpan.Zero ? (float)Math.Min(1.0, elapsed.TotalMilliseconds / Duration.TotalMilliseconds) : 1f;
            Position = Direction < 0 ? 1 - f : f;
            // Enabled drops only after the full Duration, leaving Position at 1 or 0.
            if (f >= 1)
                Enabled = false;
        }
    }
}
