/*
 * Shows bursts of star particles over an area offset from EmitterPosition. Start arms a duration
 * timer and emits 24 stars; while that duration runs, Update emits another 24 every 50 ms. Stars
 * are removed once disabled, and stars already created keep animating after the duration ends.
 * LoadContent must run before Start so the stars receive the texture.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Timer;

namespace Aztec.Core.Particles
{
    public class DialogParticleEffects
        : Widget
    {
        private Texture2D texture;
        private List<Particle> items = new List<Particle>();
        /// <summary>
        /// Finished stars are collected here during the update pass and removed afterwards, because
        /// removing from items inside the loop would skip elements.
        /// </summary>
        private List<Particle> deleteList = new List<Particle>();

        private bool enabled = false;
        /// <summary>
        /// Top-left of the burst area; each star lands 15 to 664 pixels right and 15 to 310 pixels
        /// down from it.
        /// </summary>
        public Vector2 EmitterPosition;

        private SimpleTimer duration = new SimpleTimer();
        private SimpleTimer emitter = new SimpleTimer();

        public DialogParticleEffects(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            texture = content.Load<Texture2D>("Core/Textures/particlestar");
        }

        public override void UnLoadContent()
        {
            items.Clear();
            texture = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Draw(spriteBatch,1);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Update(gameTime);
                    if (!items[i].Enabled)
                    {
                        deleteList.Add(items[i]);
                    }
                }
                for (int i = 0; i < deleteList.Count; i++)
                {
                    items.Remove(deleteList[i]);
                }
                deleteList.Clear();

                duration.Update(gameTime);
                // Once the duration timer stops, no new bursts start, but enabled stays true so
                // the remaining stars finish.
                if (duration.Enabled)
                {
                    emitter.Update(gameTime);
                    if (!emitter.Enabled)
                    {
                        // The emitter timer is restarted before emitting, so bursts follow each
                        // other every 50 ms.
                        emitter.Start(TimeSpan.FromMilliseconds(50));

                        Emitt();
                    }
                }
            }
        }

        public void Start(TimeSpan duration)
        {
            this.duration.Start(duration);
            emitter.Start(TimeSpan.FromMilliseconds(50));
            Emitt();
            enabled = true;
        }

        protected void Emitt()
        {
            for (int i = 0; i < 24; i++)
            {
                var star = new Particle();
                star.Texture = texture;
                star.BirthColor = Color.White;
                star.DeathColor = Color.White;
                // Scale runs from 0.6 to 1.0 and stays constant over the star's life; for example,
                // 73 gives 0.73.
                star.BirthScale = CasinoRNG.GetNumberRange(60, 100) / 100f;
                star.DeathScale = star.BirthScale;
                star.Position = EmitterPosition + new Vector2(CasinoRNG.GetNumberRange(15, 664), CasinoRNG.GetNumberRange(15, 310));
                star.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(150, 250));
                // Each star waits 10 to 70 ms before appearing and then lives 150 to 250 ms.
                star.StartAt(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(10, 70)));
                items.Add(star);
            }
        }
    }
}
