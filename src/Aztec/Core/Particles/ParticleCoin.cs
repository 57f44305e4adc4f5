/*
 * Moves one animated coin along a fixed path. Start randomizes scale, rotation, drift and rise
 * height, then enters state 0. Each Update advances a vertical offset through state 0 (rise, 1000
 * ms), state 1 (return, 700 ms) and state 2 (fall, 500 ms), after which the coin disables itself
 * with state -1. The offset is kept in velocity and added to the fixed start position when
 * drawing. Animation must be set before Start, and Release discards it.
 */
using System;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Graphics;
using Aztec.Objects;

namespace Aztec.Core.Particles
{
    public class ParticleCoin
    {
        private Vector2 position = Vector2.Zero;
        private Vector2 velocity = Vector2.Zero;

        /// <summary>
        /// -1 means not started or finished; the owner treats any state above 0 as past the rise.
        /// </summary>
        private int _state = -1;
        private TimeBasedAnimation ani_speed_y = new TimeBasedAnimation();
        private TimeBasedAnimation ani_speed_x = new TimeBasedAnimation();

        private bool enabled = false;
        private float speed_x;
        private float speed_y;
        /// <summary>
        /// Counted in updates, not time: 0 to 30 updates pass before the coin moves.
        /// </summary>
        private int delay = 0;
        public SymbolMovieAnimation Animation;

        public int ParticleState
        {
            get
            {
                return _state;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        public void Start()
        {
            Animation.Enabled = true;
            Animation.Scale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(40, 70);
            Animation.animationIndex = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 15);
            // Starts near x 610 to 670 (580, plus up to 20 either way, plus 50) at y 1000.
            position = new Vector2(580 + RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(-20, 20), 1000) + new Vector2(50, 0);
            velocity.Y = -10f;
            speed_x = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(-50, 50) / 10f;
            // Height of the rise, 600 to 680 pixels; for example, 6400 gives 640.
            speed_y = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(6000, 6800) / 10f;
            // The sign of the rotation follows the direction of the horizontal drift.
            if (speed_x < 0)
            {
                Animation.Rotation = MathHelper.ToRadians(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(-180, 0));
            }
            else
            {
                Animation.Rotation = MathHelper.ToRadians(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 180));
            }

            _state = 0;
            ani_speed_y.Start(TimeSpan.FromMilliseconds(1000), 1);

            delay = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 30);

            enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                if (delay > 0)
                {
                    delay--;
                    return;
                }

                Animation.Update(gameTime);

                // The horizontal offset grows by speed_x each update, so the coin drifts at a
                // steady rate until state 1 speeds it up.
                velocity.X += speed_x;

                if (_state == 1)
                {
                    Animation.Scale += 0.008f;

                    // In state 1, drifts faster than 1 per update grow 0.03 faster each update,
                    // while slower ones keep their rate.
                    if (speed_x < -1)
                    {
                        speed_x -= 0.03f;
                    }
                    else if (speed_x > 1)
                    {
                        speed_x += 0.03f;
                    }
                }

                switch (_state)
                {
                    case 0:
                        ani_speed_y.Update(gameTime);
                        // Eases the offset from about -1 toward -1 - speed_y. If Position were 1,
                        // t = 0.5/0.6 - 1 = -0.167, so with speed_y 640 the offset would be about
                        // -638.
                        velocity.Y = (float)CubicEaseOut(0.5f * ani_speed_y.Position, -1, -speed_y, 0.6f);
                        if (!ani_speed_y.Enabled)
                        {
                            _state = 1;
                            ani_speed_y.Start(TimeSpan.FromMilliseconds(700), 1);
                            break;
                        }
                        break;
                    case 1:
                        ani_speed_y.Update(gameTime);
                        if (ani_speed_y.Enabled)
                        {
                            // Eases back from -speed_y at Position 0 to 0 at Position 1, bringing
                            // the coin down to its start height.
                            velocity.Y = (float)CubicEaseIn(0.7f * ani_speed_y.Position, -speed_y, speed_y, 0.7f);
                        }
                        if (!ani_speed_y.Enabled)
                        {
                            _state = 2;
                            ani_speed_y.Start(TimeSpan.FromMilliseconds(500), 1);
                            break;
                        }
                        break;
                    case 2:
                        ani_speed_y.Update(gameTime);
                        // Drops 60 pixels further each update until the 500 ms timer ends.
                        velocity.Y += 60;
                        if (!ani_speed_y.Enabled)
                        {
                            enabled = false;
                            _state = -1;
                            break;
                        }
                        break;
                }
            }
        }

        public void Draw(SpriteBatch batch)
        {
            if (enabled)
            {
                // velocity holds the accumulated offset, so the drawn point is the start position
                // plus that offset.
                Animation.Draw(batch, position + velocity, Color.White, false);
            }
        }

        public void Release()
        {
            enabled = false;
            Animation.ReleaseContent();
            Animation = null;
        }

        protected static double CubicEaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return c * (t * t * t + 1) + b;
        }

        protected static double CubicEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t * t + b;
        }

        protected static double CubicEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return CubicEaseOut(t * 2, b, c / 2, d);
            }
            return CubicEaseIn(t * 2 - d, b + c / 2, c / 2, d);
        }
    }
}
