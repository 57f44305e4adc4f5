/*
 * Manages star particles of three kinds: slow glitter spawned above the top edge (Add), flows
 * inside given ranges (AddRandomFlow), and bursts around a touch point (AddTouch). Start spawns 30
 * glitter stars; with AutoEmit on, Update adds 30 more after 500 ms and then every 2500 ms. Update
 * removes finished non-looping particles, and Draw renders them either inside the caller's batch
 * or in its own. Stop, also called after the out transition, clears everything.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Animation;

namespace Aztec.Core.Particles
{
    public class GlitterRainParticleEffects
        : Widget
    {
        private bool enabled;
        private Texture2D textureParticle;

        /// <summary>
        /// Holds the last color passed to Add; AddTouchParticle overwrites it with white.
        /// </summary>
        private Color color;

        private List<Particle> items = new List<Particle>();

        /// <summary>
        /// When true, Draw opens and closes its own sprite batch; when false, the caller must
        /// already have called Begin.
        /// </summary>
        public bool BatchDraw = false;

        /// <summary>
        /// Used as a countdown: when it stops running, a new wave of glitter is added.
        /// </summary>
        private TimeBasedAnimation emitter = new TimeBasedAnimation();
        public int MaxEmitter = 60;
        public bool AutoEmit = true;

        public GlitterRainParticleEffects(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public void Add(Color color)
        {
            this.color = color;

            Particle star = new Particle();
            star.Texture = textureParticle;
            star.BirthColor = color;
            star.DeathColor = color;
            star.BirthScale = CasinoRNG.GetNumberRange(60, 100) / 100f;
            star.DeathScale = star.BirthScale;
            star.Gravity = -3f;
            star.StartRotation = MathHelper.ToRadians(CasinoRNG.GetNumberRange(-30, 30));
            star.DeathRotation = star.StartRotation;
            star.Speed = new Vector2(CasinoRNG.GetNumberRange(-1, 1), CasinoRNG.GetNumberRange(0, 1));
            star.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(4000, 9000));
            star.Loop = false;
            // Spawns between x 0 and 800 and between 10 and 500 pixels above y 0. It then waits up
            // to 400 ms and lives 4 to 9 seconds.
            star.Position = new Vector2(CasinoRNG.GetNumberRange(0, 800), CasinoRNG.GetNumberRange(-500, -10));
            star.StartAt(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(0, 400)));
            items.Add(star);
        }

        public void AddRandomFlow(Color color, int x1, int y1, int x2, int y2)
        {
            Particle p = new Particle();
            p.Texture = textureParticle;
            p.BirthColor = color;
            // Flow particles fade from the given color to white and shrink to half their birth
            // scale, for example from 0.8 to 0.4.
            p.DeathColor = Color.White;
            p.BirthScale = CasinoRNG.GetNumberRange(40, 90) / 100f;
            p.DeathScale = p.BirthScale * 0.5f;
            // Gravity of 1.0 to 3.0, positive, unlike the negative values used by glitter and
            // touch particles.
            p.Gravity = CasinoRNG.GetNumberRange(10, 30) / 10f;
            p.Speed = new Vector2(CasinoRNG.GetNumberRange(-10, 10) / 10f, 0);
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(800, 1800));
            // Position is picked within the x1..x2 and y1..y2 ranges.
            p.Position = new Vector2(CasinoRNG.GetNumberRange(x1, x2), CasinoRNG.GetNumberRange(y1, y2));
            p.StartAt(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(0, 600)));
            items.Add(p);
        }

        protected void AddTouchParticle(Vector2 pos)
        {
            color = Color.White;

            Particle p = new Particle();
            p.Texture = textureParticle;
            p.BirthColor = color;
            p.DeathColor = color;
            p.BirthScale = CasinoRNG.GetNumberRange(90, 100) / 100f;
            p.DeathScale = p.BirthScale;
            p.Gravity = -1.5f;
            p.Speed = new Vector2(0, CasinoRNG.GetNumberRange(0, 1));
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(500, 1000));
            p.Loop = false;
            // Scatters each touch particle up to 30 pixels left or right, and from 40 pixels above
            // to 30 pixels below the touch point; it starts at once.
            p.Position = pos + new Vector2(CasinoRNG.GetNumberRange(-30, 30), CasinoRNG.GetNumberRange(-40, 30));
            p.StartAt(TimeSpan.Zero);
            items.Add(p);
        }

        protected void AddTouch(Vector2 pos)
        {
            // One touch makes 14 particles, while StartTouch2 adds only 2.
            for (int i = 0; i < 14; i++)
            {
                AddTouchParticle(pos);
            }
        }

        protected void AddParticles()
        {
            for (int i = 0; i < 30; i++)
            {
                Add(Color.White);
            }
        }

        public void Start()
        {
            AddParticles();
            emitter.Start(TimeSpan.FromMilliseconds(500), 1);
            // This is true here, because AddParticles always adds 30 particles.
            enabled = items.Count > 0;
        }

        public void StartTouch(Vector2 pos)
        {
            AddTouch(pos);
            enabled = true;

            // Touch starts make the widget visible; Start leaves Visible as it is.
            Visible = true;
        }

        public void StartTouch2(Vector2 pos)
        {
            AddTouchParticle(pos);
            AddTouchParticle(pos);
            enabled = true;

            Visible = true;
        }

        public void Stop()
        {
            enabled = false;
            items.Clear();
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            textureParticle = content.Load<Texture2D>("Core/Textures/particlestar");
            base.LoadContent(content);
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                List<Particle> remove = new List<Particle>();
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Update(gameTime);
                    // Looping particles stay in the list even when disabled.
                    if (!items[i].Enabled && !items[i].Loop)
                    {
                        remove.Add(items[i]);
                    }
                }
                for (int i = 0; i < remove.Count; i++)
                {
                    items.Remove(remove[i]);
                }

                if (AutoEmit)
                {
                    // The emitter is restarted each time it runs out, so once started this branch
                    // keeps the rain going indefinitely.
                    if (emitter.Enabled)
                    {
                        emitter.Update(gameTime);
                        if (!emitter.Enabled)
                        {
                            AddParticles();
                            emitter.Start(TimeSpan.FromMilliseconds(2500), 1);
                        }
                    }
                    else
                    {
                        // Reached only when the emitter was never started, as after StartTouch
                        // without Start; the effect then switches itself off once the last
                        // particle is gone. With AutoEmit false, enabled stays true even for an
                        // empty list.
                        enabled = items.Count > 0;
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch batch)
        {
            if (enabled)
            {
                if (BatchDraw)
                {
                    RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch);
                }
                try
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        // transitionPosition is the inherited transition value, passed on to each
                        // particle's Draw.
                        items[i].Draw(batch, transitionPosition);
                    }
                }
                finally
                {
                    if (BatchDraw)
                    {
                        batch.End();
                    }
                }
            }
        }

        public void DrawEx(SpriteBatch batch, DepthStencilState state)
        {
            if (enabled)
            {
                // Always uses its own immediate, additive batch with the caller's depth-stencil
                // state, so the particles can be clipped by a stencil written earlier.
                RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, BlendState.Additive, null,
                    state, null);
                try
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i].Draw(batch, transitionPosition);
                    }
                }
                finally
                {
                    batch.End();
                }
            }
        }

        protected override void DoAfterOutTransition()
        {
            Stop();

            base.DoAfterOutTransition();
        }
    }
}
