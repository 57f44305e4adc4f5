using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// Shared blink clock of the blinking buttons: one period per second,
    /// StatePosition rises 0..1 in the first half (State true) and falls back in the second.
    /// </summary>
    public class BlinkState : IBlinkState
    {
        private double time;

        public bool Enabled { get; set; }
        public bool State { get { return time < 0.5; } }
        public float StatePosition { get { return (float)(time < 0.5 ? time * 2 : 2 - time * 2); } }

        public void Update(GameTime gameTime)
        {
            // The clock wraps every second whether or not Enabled is set. At 0.25 s and at 0.75 s,
            // StatePosition is 0.5.
            time = (time + gameTime.ElapsedGameTime.TotalSeconds) % 1.0;
        }
    }
}
