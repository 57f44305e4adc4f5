/*
 * Spawns and animates firework bursts. StartWin launches a first burst. After that, Update
 * advances every particle, removes the dead ones and starts a new burst whenever the burst timer
 * runs out; each burst restarts that timer. Bursts overlap because older particles are kept until
 * their own life ends. Stop and UnLoadContent throw all particles away.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;

namespace Aztec.Core.Particles
{
    /// <summary>
    /// Firework bursts of the big-win animation: from StartWin until Stop a burst of coloured stars
    /// explodes at a random place above the reels every 500-900 ms.
    /// </summary>
    public class ParticleFireWorks : Widget
    {
        /// <summary>
        /// Each burst picks one of these colours for all of its stars.
        /// </summary>
        private static readonly Color[] colors = { Color.Gold, Color.OrangeRed, Color.DeepSkyBlue, Color.LimeGreen, Color.Violet, Color.White };

        private Texture2D texture;
        private List<Particle> items = new List<Particle>();
        private SimpleTimer burst = new SimpleTimer();
        /// <summary>
        /// Separate from Visible; while it is false, Update skips the particles and Draw draws
        /// nothing.
        /// </summary>
        private bool enabled;

        public ParticleFireWorks(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            ManualLoading = true;
            // Hidden until StartWin.
            Visible = false;
        }

        public void StartWin()
        {
            // Particles left from an earlier run are dropped.
            items.Clear();
            Burst();
            enabled = true;
            Visible = true;
        }

        public void Stop()
        {
            enabled = false;
            Visible = false;
            items.Clear();
        }

        protected void Burst()
        {
            Vector2 center = new Vector2(CasinoRNG.GetNumberRange(300, 1620), CasinoRNG.GetNumberRange(120, 520));
            Color color = colors[CasinoRNG.GetNumber(0, colors.Length)];
            // 48 stars at even angles, 7.5 degrees apart, each with its own speed between 3 and 7
            // pixels per 1/60 s.
            for (int i = 0; i < 48; i++)
            {
                float angle = MathHelper.TwoPi * i / 48;
                float speed = CasinoRNG.GetNumberRange(30, 70) / 10f;
                Particle p = new Particle();
                // The texture is taken at this point, so stars from a burst made before
                // LoadContent carry none and are never drawn.
                p.Texture = texture;
                p.BirthColor = color;
                p.DeathColor = Color.Lerp(color, Color.White, 0.5f);
                p.BirthScale = CasinoRNG.GetNumberRange(80, 150) / 100f;
                p.DeathScale = p.BirthScale * 0.3f;
                // Negative gravity makes Particle add 0.8 to Y every 1/60 s, a steady downward
                // drift.
                p.Gravity = -0.8f;
                p.Speed = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                p.Position = center;
                p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(900, 1400));
                p.StartAt(TimeSpan.Zero);
                items.Add(p);
            }
            // Timer for the next burst; Update calls Burst again when it expires.
            burst.Start(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(500, 900)));
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>("Core/Textures/particlefirework");
            }
        }

        public override void UnLoadContent()
        {
            items.Clear();
            texture = null;
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // Iterates backwards so that RemoveAt does not skip the next particle.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    items[i].Update(gameTime);
                    if (!items[i].Enabled)
                        items.RemoveAt(i);
                }

                burst.Update(gameTime);
                if (!burst.Enabled)
                    Burst();
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!enabled || texture == null)
                return;

            // Additive blending makes overlapping stars brighter.
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
            try
            {
                for (int i = 0; i < items.Count; i++)
                    items[i].Draw(spriteBatch, 1f);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
