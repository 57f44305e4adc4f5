/*
 * Runs a looping fountain of 100 yellow glow particles drawn with additive blending. Emitt creates
 * a wave, and Update moves it and emits a new one once every particle has finished. Draw renders
 * the wave itself until all particles are past their rising phase; from then on RenderFlag is true
 * and the overlay draws it through DoDraw instead. The particle texture is assigned at emission,
 * so LoadContent must run before Start.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Widgets;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;

namespace Aztec.Core.Particles
{
    public class GlowParticles : Widget
    {
        private Texture2D textureParticle;
        private Texture2D textureBlank;

        private List<ParticleGlow> items = new List<ParticleGlow>();
        private bool enabled = false;
        private bool renderFlag = false;

        public bool RenderFlag { get { return renderFlag; } }

        public GlowParticles(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // With manual loading, LoadContent loads textures only when CanLoadContent is true.
            ManualLoading = true;
        }

        public void Start()
        {
            Emitt();

            Visible = true;
        }

        public void Stop()
        {
            Visible = false;
            enabled = false;
            // Releasing drops each particle's texture reference before the list is cleared.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].Release();
            }
            items.Clear();
        }

        protected void Emitt()
        {
            // Each new wave is drawn by this widget again until its particles rise.
            renderFlag = false;
            for (int i = 0; i < 100; i++)
            {
                var item = new ParticleGlow();
                item.Texture = this.textureParticle;
                item.Start();
                items.Add(item);
                enabled = true;
            }
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                textureBlank = content.Load<Texture2D>("Core/Textures/blank");
                this.textureParticle = content.Load<Texture2D>("Core/Textures/particleshpere");
            }
        }

        public override void UnLoadContent()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Release();
            }
            textureParticle = null;

            textureBlank = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                int stateCount = 0;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Enabled)
                    {
                        items[i].Update(gameTime);
                    }

                    // States 1 and 2 are counted; a finished particle reports -1.
                    if (items[i].ParticleState > 0)
                    {
                        stateCount++;
                    }
                }

                // All particles, including finished ones not yet removed, must be past state 0; an
                // empty list never sets the flag.
                if (stateCount > 0 && stateCount == items.Count)
                {
                    renderFlag = true;
                }

                // Iterates backwards so RemoveAt does not shift items still to be visited.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (!items[i].Enabled)
                    {
                        items[i].Release();
                        items.RemoveAt(i);
                    }
                }

                // When the whole wave has finished, a new wave starts and RenderFlag goes back to
                // false.
                if (items.Count == 0)
                {
                    Emitt();
                }
            }

            base.Update(gameTime);
        }

        
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!renderFlag)
            {
                DoDraw(spriteBatch);
            }
        }

        public void DoDraw(SpriteBatch spriteBatch)
        {
            // Additive blending makes overlapping glows brighten each other.
            RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
            try
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Draw(spriteBatch);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
