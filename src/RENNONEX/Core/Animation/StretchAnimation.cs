using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    /// <summary>
    /// Stretches a rectangle around its centre by Factor * Position (e.g. a pressed button).
    /// </summary>
    public class StretchAnimation : TimeBasedAnimation
    {
        private Vector2 factor;

        public void Start(Vector2 factor, TimeSpan duration, int direction)
        {
            this.factor = factor;
            Start(duration, direction);
        }

        public Rectangle StretchedRect(Rectangle rect)
        {
            // Inflate grows each side by dx: a 100-wide rect with factor.X 0.2 at Position 1 gets
            // dx 10 and becomes 120 wide.
            int dx = (int)Math.Round(rect.Width * factor.X * Position / 2);
            int dy = (int)Math.Round(rect.Height * factor.Y * Position / 2);
            rect.Inflate(dx, dy);
            return rect;
        }
    }
}
