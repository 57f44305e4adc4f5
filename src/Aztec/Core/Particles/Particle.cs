/*
 * Moves and fades one sprite over its life. StartAt arms the particle, Update first spends the
 * delay and then advances age and position, and Draw blends colour, scale and rotation by the
 * fraction of life passed. Update must run every frame for the delay and the life to pass.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aztec.Core.Particles
{
    /// <summary>
    /// A single particle: waits the delay given to StartAt, then lives LifeTime, blending colour, scale
    /// and rotation from birth to death and moving by Speed plus -Gravity on Y (pixels per 1/60 s).
    /// Enabled from StartAt until its life is over; a Loop particle starts again from where it was born.
    /// </summary>
    public class Particle
    {
        public Texture2D Texture;
        public Color BirthColor = Color.White;
        public Color DeathColor = Color.White;
        public float BirthScale = 1f;
        public float DeathScale = 1f;
        public float StartRotation;
        public float DeathRotation;
        public float Gravity;
        public Vector2 Speed;
        public Vector2 Position;
        public TimeSpan LifeTime = TimeSpan.FromSeconds(1);
        public bool Loop;

        private TimeSpan delay;
        private TimeSpan age;
        private Vector2 birthPosition;
        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
        }

        private float Life
        {
            // Fraction of life passed, from 0 to 1; a zero or negative LifeTime counts as fully
            // spent.
            get { return LifeTime > TimeSpan.Zero ? (float)Math.Min(1.0, age.TotalMilliseconds / LifeTime.TotalMilliseconds) : 1f; }
        }

        public void StartAt(TimeSpan delay)
        {
            this.delay = delay;
            age = TimeSpan.Zero;
            // The position at StartAt is where a Loop particle returns to.
            birthPosition = Position;
            enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            TimeSpan elapsed = gameTime.ElapsedGameTime;
            if (delay > TimeSpan.Zero)
            {
                delay -= elapsed;
                if (delay >= TimeSpan.Zero)
                    return;
                // The part of the frame beyond the delay still counts as life: with 10 ms of delay
                // left and a 16 ms frame, the particle ages 6 ms.
                elapsed = -delay;
                delay = TimeSpan.Zero;
            }

            age += elapsed;
            // Speed is per 1/60 s, so a 60 fps frame moves by exactly Speed. Gravity is a constant
            // drift, not an acceleration.
            Position += (Speed - new Vector2(0, Gravity)) * (float)(elapsed.TotalSeconds * 60);

            if (age >= LifeTime)
            {
                if (Loop)
                {
                    age = TimeSpan.Zero;
                    // Any age beyond LifeTime is dropped on restart.
                    Position = birthPosition;
                }
                else
                {
                    enabled = false;
                }
            }
        }

        public void Draw(SpriteBatch batch, float alpha)
        {
            if (!enabled || delay > TimeSpan.Zero || Texture == null)
                return;

            float t = Life;
            // The sine fades the particle in and out with its peak at half life. The 0.05 floor
            // keeps a new particle faintly visible (about 0.16), and at full life the factor is 0.
            Color color = Color.Lerp(BirthColor, DeathColor, t) * (alpha * (float)Math.Sin(Math.PI * Math.Max(t, 0.05f)));
            // Rotation and scale act around the centre of the texture.
            batch.Draw(Texture, Position, null, color,
                MathHelper.Lerp(StartRotation, DeathRotation, t),
                new Vector2(Texture.Width / 2f, Texture.Height / 2f),
                MathHelper.Lerp(BirthScale, DeathScale, t), SpriteEffects.None, 0);
        }
    }
}
